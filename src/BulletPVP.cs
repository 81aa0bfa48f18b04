using System.Collections;
using UnityEngine;

/// <summary>
/// Класс реализации пули для оффлайн и онлайн режима
/// </summary>
public class BulletPVP : BaseBulletPVP
{
    /// <summary>
    /// Ссылка на Rigidbody
    /// </summary>
    protected Rigidbody rigBody;


    protected Vector3 currentVelocity;

    /// <summary>
    /// Противники для взаимодействия
    /// </summary>
    public LayerMask EnemyHitLayer;

    /// <summary>
    /// Скорость полета
    /// </summary>
    public float speed = 6f;

    /// <summary>
    /// Количество соударений со стеной
    /// </summary>
    public int countContactWithWalls = 1;

    /// <summary>
    /// Начальное значение скорости пули
    /// </summary>
    private float startBulletSpeed;

    /// <summary>
    /// Инициализация
    /// </summary>
    private void Start()
    {
        rigBody = GetComponent<Rigidbody>();

        // The bullet flies along its local +X axis (transform.right), not along forward.
        currentVelocity = transform.right * speed;
        rigBody.velocity = currentVelocity;
    }

    /// <summary>
    /// Метод обработки события Update
    /// </summary>
    public void Update()
    {
        // Start speed is captured on the first Update, after Start has set the velocity. With the
        // default speed it is 6.
        if (startBulletSpeed == 0)
        {
            startBulletSpeed = rigBody.velocity.magnitude;
        }

        // Below 70% of the start speed (4.2 for a start speed of 6), the bullet is pushed back to
        // full speed and keeps its direction.
        if (rigBody.velocity.magnitude < startBulletSpeed*0.7)
        {
            // восстанавливаем скорость
            rigBody.velocity = rigBody.velocity.normalized * startBulletSpeed;
        }
    }

    /// <summary>
    /// Метод синхронизации при разлетании (только Online)
    /// </summary>
    public void SyncUpdate(float distance)
    {
        StartCoroutine(Sync(distance));
    }

    /// <summary>
    /// Корутина синхронизации при разлетании (только Online)
    /// </summary>
    IEnumerator Sync(float distance)
    {
        // Waits one frame so that Start has assigned rigBody and Update has captured
        // startBulletSpeed.
        yield return null;

        // The bullet flies at start speed plus speed/2 until the doubled distance is used up. For
        // example, distance 0.5 with speed 6 gives 3 extra units per second for about 0.33 s.
        distance *=2;
        float deltaSpeed = speed / 2f;
        while (distance > 0)
        {
            rigBody.velocity = rigBody.velocity.normalized * (startBulletSpeed + deltaSpeed);
            distance -= deltaSpeed * Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        // The extra speed then decays each step by a factor of (1 - dt·speed/4), about 3% at speed
        // 6 with a 0.02 s step, until it is 1 or less.
        while (deltaSpeed > 1)
        {
            deltaSpeed -= deltaSpeed * Time.fixedDeltaTime * speed / 4f;
            rigBody.velocity = rigBody.velocity.normalized * (startBulletSpeed + deltaSpeed);
            yield return new WaitForFixedUpdate();
        }

        rigBody.velocity = rigBody.velocity.normalized * startBulletSpeed;

    }

    /// <summary>
    /// Метод обработки события соударения
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        // A tank takes damage and the bullet is removed. BaseTank is the fallback when the tank
        // has no BaseTankPVP component.
        if (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Hero")
        {
            BaseTankPVP other = collision.gameObject.GetComponent<BaseTankPVP>();

            if (other != null )
            {
                other.TakeDamage(damage,this);
            }
            else
            {
                collision.gameObject.GetComponent<BaseTank>().TakeDamage(damage,null);
            }

            Destroy(gameObject);
        }
        else if (collision.gameObject.tag == "Barrel")
        {
            Destroy(gameObject);
        }
        else
        {
            // Every other contact spends a bounce. With the default of 1, the bullet bounces once
            // and is destroyed on its second wall contact.
            countContactWithWalls -= 1;
            if (countContactWithWalls < 0)
            {
                Destroy(gameObject);
            }
            else
            {
                // The stored velocity is reflected, so the bounce direction depends only on it and
                // the contact normal.
                currentVelocity = Vector3.Reflect(currentVelocity, collision.contacts[0].normal);
                rigBody.velocity = currentVelocity;
            }
            // The wall effect is shown both on a bounce and when the bullet is removed.
            AddEffectShotWall();
        }
    }
}

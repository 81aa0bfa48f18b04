using UnityEngine;

/// <summary>
/// Класс поведения базовой пули в игровом PVP режиме
/// </summary>
public class BaseBulletPVP : MonoBehaviour
{
    /// <summary>
    /// Урон от пули
    /// </summary>
    public int damage = 1;

    /// <summary>
    /// Смещение поворота вью пули
    /// </summary>
    public Transform rotateView;

    /// <summary>
    /// Флаг наличия радиального урона
    /// </summary>
    public bool isExplosionDamage;

    /// <summary>
    /// Префаб трейла, если пуля относится к герою
    /// </summary>
    public GameObject trailHero;

    /// <summary>
    /// Префаб трейла, если пуля относится к противнику
    /// </summary>
    public GameObject trailEnemy;

    /// <summary>
    /// Предыдущая позиция пули
    /// </summary>
    private Vector3 prevPosition;

    /// <summary>
    /// Обработка события Awake
    /// </summary>
    private void Awake()
    {
        prevPosition = transform.position;
    }

    /// <summary>
    /// Метод установки слоя, с которым не будет взаимодействовать пуля
    /// </summary>
    public virtual void SetLayerIgnore(string layer, bool isHero)
    {
        // Hero and enemy bullets never collide with each other. This is a global layer-pair
        // setting, so it applies to every bullet in the scene.
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("BulletHero"), LayerMask.NameToLayer("BulletEnemy"), true);
        if (isHero)
        {
            gameObject.layer = LayerMask.NameToLayer("BulletHero");
        }
        else
        {
            gameObject.layer = LayerMask.NameToLayer("BulletEnemy");
        }


        // The shooter's layer is ignored as well, so a shell cannot hit the tank that fired it.
        // This is also global for the layer pair.
        Physics.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer(layer), true);


        // Only one of the two trails is active, chosen by side.
        trailHero.SetActive(isHero);
        trailEnemy.SetActive(!isHero);
    }

    /// <summary>
    /// Метод вызывается из BaseTankPVP после спавна пули
    /// </summary>
    public virtual void Shoot(Vector3 position)
    {
        // для переопределения в наследниках
    }

    /// <summary>
    /// Обработка события FixedUpdate
    /// </summary>
    private void FixedUpdate()
    {
        RotateBullet();
    }

    /// <summary>
    /// Метод поворота пули (для случаев со сменой направления) и смещения вью
    /// </summary>
    public void RotateBullet()
    {
        // Facing comes from the movement since the last physics step, so the bullet turns along
        // its path after a bounce. When it has not moved, its rotation is kept.
        Vector3 vec = transform.position - prevPosition;
        if (vec != Vector3.zero)
        {
            transform.localRotation = Quaternion.LookRotation(vec);
        }
        prevPosition = transform.position;
    }

    /// <summary>
    /// Метод формирует эффект попадания от попадания в стену
    /// </summary>
    public void AddEffectShotWall()
    {
        // Does nothing when there is no GameManager instance or no effect prefab.
        if (GameManager.instance && GameManager.instance.prefabEffectNormalDamage)
        {
            GameObject obj = Instantiate(GameManager.instance.prefabEffectNormalDamage, transform.position, Quaternion.identity);
            Destroy(obj, 2);
        }
    }
}

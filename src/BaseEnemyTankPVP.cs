using UnityEngine;

/// <summary>
/// Класс реализации базового вражеского танка
/// </summary>
public class BaseEnemyTankPVP : BaseTankPVP
{
    /// <summary>
    /// Маска для противников и пуль
    /// </summary>
    public LayerMask maskWithoutEnemy;

    /// <summary>
    /// Позиция после последней смены направления
    /// </summary>
    private Vector3 startPosAfterChangeMove;

    /// <summary>
    /// Дистанция, после которой меняется направление
    /// </summary>
    private float distanceForChangeDirection;

    /// <summary>
    /// Задержка перед сменой направления
    /// </summary>
    public float delayMoveDuration;

    /// <summary>
    /// Ссылка на танк героя
    /// </summary>
    private HeroTankPVP target;

    /// <summary>
    /// Ссылка на полоску здоровья
    /// </summary>
    public GameObject hpBar;

    /// <summary>
    /// Минимальная дистанция для смены направления
    /// </summary>
    public float minMoveDistanceForChangeDirection = 2f;

    /// <summary>
    /// Максимальная дистанция для смены направления
    /// </summary>
    public float maxMoveDistanceForChangeDirection = 3f;

    /// <summary>
    /// Инициализация
    /// </summary>
    protected override void StartInit()
    {
        // Takes the first HeroTankPVP in the scene. While it is null, Update skips aiming
        // entirely.
        target=FindObjectOfType<HeroTankPVP>();
        base.StartInit();
    }

    /// <summary>
    /// Обработка события FixedUpdate
    /// </summary>
    private void FixedUpdate()
    {
        UpdateTankPosition();
    }

    /// <summary>
    /// Обработка события Update
    /// </summary>
    private void Update()
    {
        // Keeps the reload timers counting down. Without this the bot could fire only once per
        // bullet slot.
        base.Update();
        Move();
        // The HP bar follows the tank in x and z only and keeps its own height.
        hpBar.transform.position = new Vector3(gameObject.transform.position.x,hpBar.transform.position.y,gameObject.transform.position.z);
        if (target != null)
        {
            // Fires only when a ray reaches the hero. Otherwise the tower just turns toward it.
            if (IsAccessShoot())
            {
                CalculateAngleTower(Camera.main.WorldToScreenPoint(target.transform.position), true, false);
            }
            else
            {
                CalculateAngleTower(Camera.main.WorldToScreenPoint(target.transform.position), false, false);
            }
        }
    }

    protected virtual bool IsAccessShoot()
    {
        if (target != null)
        {

            RaycastHit hit;
            // Both rays lie in the horizontal plane (y is zeroed) and reach 100 units. The second
            // ray is cast only when the first does not reach the hero, so a first ray stopped by a
            // wall does not hide it.
            Vector3 direction = new Vector3(target.checkHit1.position.x - spawnerBulletTransform.position.x, 0, target.checkHit1.position.z - spawnerBulletTransform.position.z);
            Vector3 direction2 = new Vector3(target.checkHit2.position.x - spawnerBulletTransform.position.x, 0, target.checkHit2.position.z - spawnerBulletTransform.position.z);
            bool isHit = Physics.Raycast(spawnerBulletTransform.position, direction, out hit, 100, maskWithoutEnemy) && hit.transform.tag == "Hero";
            bool isHit2 = !isHit && Physics.Raycast(spawnerBulletTransform.position, direction2, out hit, 100, maskWithoutEnemy);
            if (isHit || isHit2)
            {
                // hit holds the result of whichever ray was cast last.
                if (hit.transform.tag == "Hero")
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Метод передвижения врагов
    /// </summary>
    private void Move()
    {
        //выходим если движение не активно
        if (isSleepMove)
        {
            return;
        }

        // A zero or negative moveForce turns wandering off.
        if (moveForce <= 0)
        {
         return;
        }

        // A new direction is chosen when the tank is below 60% of moveForce (for example at spawn
        // or when blocked) or has driven past the random distance. isSleepMove stops the tank and
        // prevents another Invoke until ChangeDirection runs.
        if (rigBody.velocity.magnitude < moveForce * 0.6 || Vector3.Distance(startPosAfterChangeMove,transform.position)>distanceForChangeDirection)
        {
                isSleepMove = true;
                Invoke("ChangeDirection", delayMoveDuration);
        }
    }

    /// <summary>
    /// Метод изменения направления враждебного танка
    /// </summary>
    void ChangeDirection()
    {
        //активируем движение
        isSleepMove = false;

        startPosAfterChangeMove = transform.position;

        // With the defaults this is between 2 and 3 units.
        distanceForChangeDirection = Random.Range(minMoveDistanceForChangeDirection, maxMoveDistanceForChangeDirection);

        // Each component lies in [-1, 1]; the drive is normalized, so the tank moves at moveForce
        // whatever the draw's length.
        Vector2 direction = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));

        //проверка на стену
        RaycastHit hit;
        // The probe starts one step ahead along MoveTo's drive, (-y, 0, x) of the draw, and looks 3
        // units further. On a wall the direction is redrawn once, and the new draw is not checked.
        if (Physics.Raycast(transform.position + new Vector3(-direction.y, 0, direction.x), new Vector3(-direction.y, 0, direction.x), out hit, 3))
        {
            if (hit.transform.tag == "Wall")
            {
                direction = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
            }
        }

        MoveTo(direction.normalized);
    }

}

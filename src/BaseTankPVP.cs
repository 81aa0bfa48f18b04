using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Класс реализации базового танка для онлайн PVP
/// </summary>
public class BaseTankPVP : Photon.MonoBehaviour, ExplosionListener
{
    /// <summary>
    /// Ссылка на Rigidbody
    /// </summary>
    protected Rigidbody rigBody;

    /// <summary>
    /// Флаг героя
    /// </summary>
    public bool isHero;

    /// <summary>
    /// Ссылка на башню танка
    /// </summary>
    public GameObject tankTowerObject;

    /// <summary>
    /// Ссылка на префаб пули
    /// </summary>
    public BaseBulletPVP bulletPrefab;

    /// <summary>
    /// Ссылка на трансформ позиции спавна пули
    /// </summary>
    public Transform spawnerBulletTransform;

    /// <summary>
    /// Флаг наличия готовности моментального выстрела
    /// </summary>
    public bool needStartReloading;

    /// <summary>
    /// Времена для перезарядки пуль
    /// </summary>
    protected float[] reloadingTimes;

    /// <summary>
    /// Угол поворота танка
    /// </summary>
    private float angleTower;

    /// <summary>
    /// Максимальное значение здоровья
    /// </summary>
    protected int maxCountHealth;

    /// <summary>
    /// Добавочный угол для поворота объекта башни
    /// </summary>
    public float addedAngle = 0;

    /// <summary>
    /// Ссылка на систему частиц анимации выстрела
    /// </summary>
    public ParticleSystem shotAnimationParticle;

    /// <summary>
    /// Позиция для смещенения башни при ударе
    /// </summary>
    private Vector3 startPositionTowerObject;

    /// <summary>
    /// Угол начала смещеня башни при ударе
    /// </summary>
    public float startAngleTowerObject;

    /// <summary>
    /// Флаг включения/отключения передвижений врага
    /// </summary>
    protected bool isSleepMove;

    /// <summary>
    /// Ссылка на источник звука
    /// </summary>
    protected AudioSource audioSource;

    /// <summary>
    /// Ссылка на AudioClip выстрела
    /// </summary>
    public AudioClip shootSound;

    /// <summary>
    /// Ссылка на AudioClip попадания
    /// </summary>
    public AudioClip hitSound;

    /// <summary>
    /// Ссылка на AudioClip взрыва
    /// </summary>
    public AudioClip explosionSound;

    /// <summary>
    /// Ссылка на меню уровня
    /// </summary>
    protected InGameMenuPVP inGameMenu;

    /// <summary>
    /// Ссылка на UI Image полоски здоровья
    /// </summary>
    public Image healthBar;

    /// <summary>
    /// Максимальная скорость передвижения
    /// </summary>
    public float moveForce = 5f;

    /// <summary>
    /// Вектор движения
    /// </summary>
    protected Vector3 moveVec = Vector3.zero;

    /// <summary>
    /// Количество независимых пуль
    /// </summary>
    public int countBulletsIndependent=1;

    /// <summary>
    /// Длительность перезарядки пули
    /// </summary>
    public float reloadDuration = 1f;


    /// <summary>
    /// Количество жизней
    /// </summary>
    public int countHealth=3;

    /// <summary>
    /// Флаг инвертированного управления танком
    /// </summary>
    [HideInInspector]
    public bool invertedControl;

    /// <summary>
    /// Метод обработки события Start
    /// </summary>
    private void Start()
    {
        StartInit();
    }

    /// <summary>
    /// Метод инициализации
    /// </summary>
    protected virtual void StartInit()
    {
        inGameMenu= FindObjectOfType<InGameMenuPVP>();

        audioSource=GetComponent<AudioSource>();

        // Health bar fill is countHealth / maxCountHealth, measured from the starting health.
        maxCountHealth = countHealth;

        //для башни
        if (tankTowerObject)
        {
            // This is the rest position the tower kicks back from and returns to.
            startPositionTowerObject = tankTowerObject.transform.localPosition;
        }

        //для стрельбы 
        reloadingTimes = new float[countBulletsIndependent];
        // There is one timer per independent bullet. With needStartReloading every slot starts a
        // full reloadDuration before it can fire; otherwise the tank can fire immediately. With
        // zero slots the tank never fires.
        for (int i = 0; i < countBulletsIndependent; i++)
        {
            if (needStartReloading)
                reloadingTimes[i] = reloadDuration;
            else
                reloadingTimes[i] = 0;
        }
        //получаем ссылку на обьект Rigidbody
        rigBody = GetComponent<Rigidbody>();

        //начальный угол башни
        if (tankTowerObject)
        {
            // The stored angle excludes addedAngle, which UpdateTowerRotation adds back.
            angleTower = tankTowerObject.transform.eulerAngles.y - addedAngle;
        }
    }


    /// <summary>
    /// Метод обновления позиции танка
    /// </summary>
    protected void UpdateTankPosition()
    {
        //выходим если движение не активно
        if (isSleepMove)
        {
            // A sleeping tank is held still on every physics step.
            rigBody.velocity = Vector3.zero;
            return;
        }

        // выставляем velocity для RigidBody
        rigBody.velocity = moveVec * moveForce;

        // поворот в направлении движения
        if (moveVec != Vector3.zero)
        {
            // Heading is measured from +Z with a +90 offset and normalized to [-180, 180). For
            // example, moveVec (1,0,0) gives 90 + 90 = 180, which becomes -180.
            float angle = normalizeAngle(Mathf.Atan2(moveVec.x, moveVec.z) * Mathf.Rad2Deg + 90);
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the turn rate is at
            // most 350 degrees per second.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.Euler(0, angle, 0), 350 * Time.deltaTime);
        }
    }

    /// <summary>
    /// Метод обновления поворота башни
    /// </summary>
    protected void UpdateTowerRotation()
    {
        //вращение башни
        if (tankTowerObject)
        {
            // Only the y angle is driven; x and z are kept.
            tankTowerObject.transform.eulerAngles = new Vector3(tankTowerObject.transform.eulerAngles.x, angleTower + addedAngle, tankTowerObject.transform.eulerAngles.z);
        }
    }


    /// <summary>
    /// Метод расчета угла поворота башни с кручением танка
    /// </summary>
    /// <param name="touchPos">Позиция касания</param>
    /// <param name="needShoot">Необходмость выстрела</param>
    public void CalculateAngleTower(Vector2 touchPos, bool needShoot, bool isHero)
    {
        //формирование вектора направления выстрела
        Vector2 heroPos = Camera.main.WorldToScreenPoint
          (transform.position);
        // The direction is measured in screen pixels from the tank's on-screen position to the
        // touch point.
        Vector2 dir = touchPos - heroPos;

        if (invertedControl)
        {
            // Inverted control flips the direction by 180 degrees. In normal mode, dir (1,0) gives
            // -90 and dir (0,1) gives -180.
            angleTower = -Mathf.Atan2(-dir.y, -dir.x) * Mathf.Rad2Deg - 90;
        }
        else
        {
            angleTower = -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
        }
        UpdateTowerRotation();

        // IsAccessShoot(true) consumes a reload slot, so needShoot must be checked first. The
        // short-circuit keeps aiming-only calls from spending a slot.
        if (needShoot && IsAccessShoot(true))
        {
            // The shooter's own layer is passed so the bullet ignores it.
            AddBullet(touchPos, LayerMask.LayerToName(gameObject.layer), isHero);
        }
    }

    /// <summary>
    /// Метод определяет возможность производства выстрела
    /// </summary>
    private bool IsAccessShoot(bool needSetReloadTime)
    {
        // Takes the first ready slot and restarts its timer. Returns false while every slot is
        // still reloading.
        for (int i = 0; i < countBulletsIndependent; i++)
        {
            if (reloadingTimes[i] <= 0)
            {
                if (needSetReloadTime)
                {
                    reloadingTimes[i] = reloadDuration;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Метод передачи управления в класс
    /// </summary>
    /// <param name="ax">Вектор для event AxisMove</param>
    public void MoveTo(Vector2 ax)
    {
        if (invertedControl)
        {
            // Maps stick axes to the world. For example, ax (1,0) gives moveVec (0,0,1), or
            // (0,0,-1) when inverted.
            moveVec = new Vector3(ax.y, 0, -ax.x);
        }
        else
        {
            moveVec = new Vector3(-ax.y, 0, ax.x);
        }
    }

    /// <summary>
    /// Метод обновления времен перезарядки пули
    /// </summary>
    private void RefreshReloadingTimes()
    {
        // The array is null until StartInit has run.
        if (reloadingTimes != null)
        {
            for (int i = 0; i < countBulletsIndependent; i++)
            {
                // Timers are clamped at zero, so a ready slot stays ready.
                reloadingTimes[i] = Mathf.Max(reloadingTimes[i] - Time.deltaTime, 0);
            }
        }
    }


    /// <summary>
    /// Метод обработки события Update
    /// </summary>
    virtual protected void Update()
    {
        RefreshReloadingTimes();
        UpdateTowerRotation();
    }

    /// <summary>
    /// Метод, вызываемый когда пуля попадёт в танк
    /// </summary>
    public void TakeDamage(int damage, BaseBulletPVP bullet)
    {
        // Damage is applied only on the owner's copy, which then sends the result to the other
        // client by RPC. A tank already at 0 is dead, so later hits in the same step are ignored.
        if (countHealth <= 0 || !photonView.isMine)
            return;

        if (photonView.isMine)
        {
            countHealth -= damage;

            GameObject deadEffect = null;

            if (GameManagerPVP.instance)
            {
                // The death effect takes priority over the explosion and normal hit effects.
                if (countHealth <= 0)
                    deadEffect = GameManagerPVP.instance.prefabEffectDead;
                else if (bullet && bullet.isExplosionDamage)
                    deadEffect = GameManagerPVP.instance.prefabEffectExplosionDamage;
                else
                    deadEffect = GameManagerPVP.instance.prefabEffectNormalDamage;
            }


            // For example, 2 of 3 health gives a fill of 0.667.
            healthBar.fillAmount = (float)countHealth / maxCountHealth;
            // In a match against the bot, nothing is sent over the network.
            if (!PhotonNetworkManager.instance.vsBot)
                photonView.RPC("UpdateHpBar", PhotonTargets.Others, healthBar.fillAmount);
            // смерть
            if (countHealth <= 0)
            {
                //если герои
                if (isHero)
                {
                    inGameMenu.Death();
                }

                // удаляем танк
                if (isHero)
                {
                    // The parent object is destroyed, so the tank must sit under its root object.
                    Destroy(transform.parent.gameObject);
                }
                else
                {
                    // When the opponent dies, every remaining BulletPVP is removed before the win
                    // is shown.
                    foreach (BulletPVP item in FindObjectsOfType<BulletPVP>())
                    {
                        Destroy(item.gameObject);
                    }

                    Destroy(transform.parent.gameObject);
                    inGameMenu.Win();
                }

                // Destroy is deferred to the end of the frame, so photonView can still send this
                // RPC.
                if (!PhotonNetworkManager.instance.vsBot)
                    photonView.RPC("SendPlayerDeath", PhotonTargets.Others);

            }
            else
            {
                if (SoundManager.instance)
                {
                    SoundManager.instance.PlaySound(hitSound, 0.6f);
                }
            }

            if (deadEffect)
            {
                GameObject effectObj = Instantiate(deadEffect, transform.position, deadEffect.transform.rotation);

                // The effect keeps the prefab's own height rather than the tank's.
                effectObj.transform.position = new Vector3(effectObj.transform.position.x,deadEffect.transform.position.y, effectObj.transform.position.z);

                if (SoundManager.instance)
                {
                    SoundManager.instance.PlaySound(explosionSound, 1f);
                }
                Destroy(effectObj, 2);
            }
        }
    }


    /// <summary>
    /// Метод нормализации угла
    /// </summary>
    /// <param name="value">Угол поворота</param>
    public float normalizeAngle(float value)
    {
        while (value < -180) value += 360;
        while (value >= 180) value -= 360;

        // The result is in [-180, 180). For example, 270 becomes -90 and -190 becomes 170.
        return value;
    }

    /// <summary>
    /// Метод добавления пули
    /// </summary>
    public virtual void AddBullet(Vector3 position, string layer, bool isHero)
    {
        // Only the owner spawns the bullet, and it is a local Instantiate, not a network object.
        if (photonView.isMine)
        {
            //пули
            BaseBulletPVP bullet = Instantiate(bulletPrefab, spawnerBulletTransform.position, spawnerBulletTransform.rotation);
            // Layers and trails must be set before Shoot.
            bullet.SetLayerIgnore(layer, isHero);
            bullet.Shoot(position);

            PlayShotAnimation();
        }
    }

    /// <summary>
    /// Метод нанесения радиального урона
    /// </summary>
    public void ExplosionDamage(int damage)
    {
        // No bullet is passed, so the normal hit effect is used unless the tank dies.
        TakeDamage(damage, null);
    }

    /// <summary>
    /// Метод анимации выстрела
    /// </summary>
    public void PlayShotAnimation()
    {

        TowerKickBack();

        if (shotAnimationParticle)
        {
            shotAnimationParticle.Play();
        }

        if (SoundManager.instance)
        {
            SoundManager.instance.PlaySound(shootSound, 1f);
        }
    }

    /// <summary>
    /// Метод анимации окдидывания танка от выстрела 
    /// </summary>
    public void TowerKickBack()
    {
        // The kickback is 0.3 units along the tower's local heading, offset by
        // startAngleTowerObject.
        float angle = (tankTowerObject.transform.localEulerAngles.y - 90 + startAngleTowerObject) * Mathf.Deg2Rad;
        Vector3 vec = new Vector3(Mathf.Sin(angle) * 0.3f, 0, Mathf.Cos(angle) * 0.3f);
        // The tower moves out over 0.07 s and back over 0.07 s.
        StartCoroutine(TowerKickBack(startPositionTowerObject, startPositionTowerObject + vec, 0.07f));
    }

    /// <summary>
    /// Корутина анимации окдидывания танка от выстрела 
    /// </summary>
    private IEnumerator TowerKickBack(Vector3 pos1,Vector3 pos2,float time)
    {
        float timer = 0;
        while (timer<1)
        {
            tankTowerObject.transform.localPosition = Vector3.Lerp(pos1, pos2, timer);

            // timer runs from 0 to 1 over time seconds.
            timer += Time.deltaTime / time;
            yield return null;
        }
        timer = 0;

        while (timer < 1)
        {
            tankTowerObject.transform.localPosition = Vector3.Lerp(pos2, pos1, timer);

            timer += Time.deltaTime / time;
            yield return null;
        }
    }
}

/*
 * Drives a tank's hull, turret, firing and health. Subclasses supply intent: MoveTo or moveVec
 * sets the travel direction, and CalculateAngleTower or SetAngleTower sets the turret heading.
 * UpdateTankPosition, which subclasses call from FixedUpdate, turns moveVec into velocity, while
 * Update counts down the reload timers and reapplies the turret heading every frame. Shoot claims
 * an idle reload slot and passes the target to the virtual AddBullet. TakeDamage reports hits and
 * deaths to GameManager and SoundManager when they exist, and destroys the tank at zero health.
 */
using UnityEngine;
using System.Collections;
using System;

public class BaseTank : MonoBehaviour, ExplosionListener {
	public float moveForce = 5f;
	protected Rigidbody rigBody;
	protected Vector3 moveVec = Vector3.zero;
	public GameObject tankTowerObject;
	public int countBulletsIndependent = 1;
	public BaseBullet bulletPrefab;
	public Transform spawnerBulletTransform;
	public bool needStartReloading;
	/// <summary>
	/// One countdown per independent barrel; a value of 0 means that barrel may fire.
	/// </summary>
	protected float[] reloadingTimes;
	public float reloadDuration = 1f;
	/// <summary>
	/// Turret heading in world degrees, before addedAngle is added.
	/// </summary>
	private float angleTower;
	public int countHealth = 3;
	protected int maxCountHealth;
	public float addedAngle;
	public bool isHero;
	public ParticleSystem shotAnimationParticle;
	private Vector3 startPositionTowerObject;
	public float startAngleTowerObject;
	protected bool isSleepMove;
	public AudioClip shootSound;
	public AudioClip hitSound;
	public AudioClip explosionSound;
	protected bool noTakingDamage;

	void Start()
	{
		StartInit();
	}

	protected virtual void StartInit()
	{
		// Enemies register with GameManager here; DecreaseEnemyTanks in TakeDamage is the matching
		// call.
		if (!isHero) {
			if (GameManager.instance)
				GameManager.instance.IncreaseEnemyTanks(this);
		}
        // Full health, the divisor for the hero's health-bar percentage.
        maxCountHealth = countHealth;
		if (tankTowerObject)
        {
            startPositionTowerObject = tankTowerObject.transform.localPosition;
        }

		reloadingTimes = new float[countBulletsIndependent];
		for (int i = 0; i < countBulletsIndependent; i++) {
			if (needStartReloading) {
				reloadingTimes [i] = reloadDuration;
				// Enemies get up to ±30% jitter on their first reload, so with reloadDuration 1
				// the first shot waits 0.7 to 1.3 s.
				if (!isHero)
					reloadingTimes [i] += UnityEngine.Random.Range (-(0.3f * reloadDuration), 0.3f * reloadDuration);
			} else {
				reloadingTimes [i] = 0;
			}
		}
		rigBody = GetComponent<Rigidbody>();
		if (tankTowerObject) {
			// Subtracting addedAngle from the current yaw lets the first UpdateTowerRotation keep
			// the turret where the scene placed it.
			angleTower = tankTowerObject.transform.eulerAngles.y - addedAngle;
		}
	}

	protected void UpdateTankPosition()
	{
		if (isSleepMove) {
			rigBody.velocity = Vector3.zero;
			return;
		}

		// moveVec is not normalized, so its length scales the speed.
		rigBody.velocity = moveVec * moveForce;

		if (moveVec != Vector3.zero) {
			// The hull faces the direction of moveVec plus 90 degrees. For example, moveVec
			// (0,0,1) gives atan2(0,1) = 0, so the yaw is 90. It turns at most 350 degrees per
			// second.
			var angle = normalizeAngle(Mathf.Atan2(moveVec.x, moveVec.z)*Mathf.Rad2Deg+90);
			transform.rotation = Quaternion.RotateTowards (transform.rotation, Quaternion.Euler (0, angle, 0), 350 * Time.deltaTime);
		}
	}

	protected void UpdateTowerRotation()
	{
		if (tankTowerObject) {
			// Setting the world yaw every frame keeps the turret on its heading while the hull
			// turns under it.
			tankTowerObject.transform.eulerAngles = new Vector3(tankTowerObject.transform.eulerAngles.x, angleTower + addedAngle, tankTowerObject.transform.eulerAngles.z);
		}
	}

	public void CalculateAngleTower(Vector2 touchPos, bool needShoot)
	{
		Vector2 tankPos = Camera.main.WorldToScreenPoint(transform.position);
		Vector2 dir = touchPos - tankPos;

		// Turns the screen direction into an angle. A point straight to the right of the tank
		// gives -0-90 = -90; a point straight above it gives -90-90 = -180.
		angleTower =  -Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90;
		UpdateTowerRotation();
		if (needShoot)
			Shoot(touchPos);
	}

	public void SetAngleTower(Vector2 direction)
	{
		angleTower =  -Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
		UpdateTowerRotation();
	}

	/// <summary>
	/// touchPos reaches AddBullet as a Vector3 with z set to 0.
	/// </summary>
	public void Shoot(Vector2 touchPos)
	{
		if (IsAccessShoot(true))
		{
			AddBullet (touchPos);
		}
	}

	private bool IsAccessShoot(bool needSetReloadTime)
	{
		// Takes the first idle barrel. With 2 barrels and reloadDuration 1, two shots can go out
		// back to back, and a third waits until one timer reaches 0.
		for (int i = 0; i < countBulletsIndependent; i++) {
			if (reloadingTimes [i] <= 0) {
				if (needSetReloadTime)
					reloadingTimes [i] = reloadDuration;
				return true;
			}
		}
		return false;
	}

	public void MoveTo(Vector2 ax)
	{
        // Maps 2D input onto the ground plane: ax (1,0) gives moveVec (0,0,1).
        moveVec = new Vector3(-ax.y, 0, ax.x);
	}

	void RefreshReloadingTimes ()
	{
		if (reloadingTimes != null) {
			for (int i = 0; i < countBulletsIndependent; i++) {
				// Clamped at 0, so an idle barrel stays ready instead of going negative.
				reloadingTimes [i] = Mathf.Max (reloadingTimes [i] - Time.deltaTime, 0);
			}
		}
	}

	protected virtual void Update()
    {
        RefreshReloadingTimes();
		UpdateTowerRotation();
	}

	public void TakeDamage(int damage, BaseBullet bullet)
	{
        // A tank already at 0 is dead (Destroy waits for the frame's end), so later hits in the
        // same frame are ignored.
        if (countHealth <= 0 || noTakingDamage)
            return;
        countHealth -= damage;

        GameObject effectPrefab = null;

        
        if (GameManager.instance) {
            if (countHealth <= 0)
            {
                effectPrefab = GameManager.instance.prefabEffectDead;
            }
            else if (bullet && bullet.isExplosionDamage)
            {
                effectPrefab = GameManager.instance.prefabEffectExplosionDamage;
            }
            else
            {
                effectPrefab = GameManager.instance.prefabEffectNormalDamage;
            }
        }

		if (isHero && GameManager.instance)
			GameManager.instance.RefreshHealthBar((float)countHealth/maxCountHealth * 100);

        if (countHealth <= 0)
		{
			if (isHero)
			{
				if(GameManager.instance)
					GameManager.instance.StartShowGameOver();
			}
			else
			{
				if(GameManager.instance)
					GameManager.instance.DecreaseEnemyTanks(this);
			}
            if (GameManager.instance)
				GameManager.instance.AddStickmanRagdoll(transform.position);
			if (SoundManager.instance)
				SoundManager.instance.PlaySound(explosionSound, 1);
            Destroy(gameObject);
		}
        else
        {
            if (SoundManager.instance)
				SoundManager.instance.PlaySound(hitSound, 0.6f);
        }

		if (effectPrefab)
        {
			GameObject effect = Instantiate(effectPrefab, transform.position, effectPrefab.transform.rotation);
			// Keeps the tank's x and z but uses the prefab's own height.
			effect.transform.position = new Vector3 (effect.transform.position.x, effectPrefab.transform.position.y, effect.transform.position.z);
			if (SoundManager.instance)
				SoundManager.instance.PlaySound(GameManager.instance.explode, 1f);
			Destroy(effect, 2f);
		}
	}

    private float normalizeAngle(float value)
    {
        // Wraps the angle into [-180, 180); for example, 270 becomes -90.
        while (value < -180)
        {
            value += 360;
        }

        while (value >= 180)
        {
            value -= 360;
        }

        return value;
    }

	public virtual void AddBullet(Vector3 position)
	{
		BaseBullet bullet = Instantiate (bulletPrefab, spawnerBulletTransform.position, spawnerBulletTransform.rotation);
		bullet.SetLayer (isHero);
		bullet.Shoot(position);
		PlayShotAnimation ();
	}

	public void ExplosionDamage(int damage)
	{
		// With a null bullet, a tank that survives shows the normal-damage effect, not the
		// explosion one.
		TakeDamage(damage, null);
	}

	public void PlayShotAnimation()
	{
		TowerKickBack ();
		if (shotAnimationParticle)
			shotAnimationParticle.Play ();
		if (SoundManager.instance)
			SoundManager.instance.PlaySound(shootSound, 1);
	}

	public void TowerKickBack()
	{
		// The kick direction comes from the turret's local yaw offset by startAngleTowerObject;
		// the push is 0.3 units.
		float rad = (tankTowerObject.transform.localEulerAngles.y - 90 + startAngleTowerObject)*Mathf.Deg2Rad;
		Vector3 towerKickBack = new Vector3 (Mathf.Sin(rad)*0.3f, 0, Mathf.Cos(rad)*0.3f);
		// Both legs start from the stored rest position, so repeated shots don't make the turret
		// drift.
		StartCoroutine(TowerKickBack(startPositionTowerObject, startPositionTowerObject + towerKickBack, 0.07f));
	}

	IEnumerator TowerKickBack(Vector3 pos1, Vector3 pos2, float time)
	{
		// i grows by deltaTime/0.07 each frame, so the turret moves out over about 0.07 s and back
		// over the same time.
		for (float i = 0; i < 1f; i += Time.deltaTime/time) {
			tankTowerObject.transform.localPosition = Vector3.Lerp (pos1, pos2, i);
			yield return null;
		}
		for (float i = 0; i < 1f; i += Time.deltaTime/time) {
			tankTowerObject.transform.localPosition = Vector3.Lerp (pos2, pos1, i);
			yield return null;
		}
	}
}

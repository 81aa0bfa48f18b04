/*
 * Player tank that reads keyboard axes and mouse clicks when touch control is off, registers
 * itself as GameManager.hero, and picks one of five bullet behaviours by typeBullet. A level
 * option can double its health, and curved bullet types reload more slowly.
 */
using UnityEngine;

public class HeroTank : BaseTank {

	public TypeBullets typeBullet;

	public BaseBullet bulletPrefabTriple;
	public BaseBullet bulletPrefabCurve;
	public BaseBullet bulletPrefabMineCurve;
	public BaseBullet bulletPrefabPower;
	public Transform checkHit1;
	public Transform checkHit2;
	public Transform transformAim1;
	public Transform transformAim2;

	void Awake()
	{
		// Set in Awake, which runs before any Start, so other objects can read it during their
		// setup.
		GameManager.hero = this;
	}

	protected override void StartInit()
	{
		// The base runs first, so any starting reload it sets uses the unscaled duration, and
		// maxCountHealth is already copied before it is doubled.
		base.StartInit();
		if (typeBullet == TypeBullets.Curve || typeBullet == TypeBullets.MineCurve)
			reloadDuration *= 1.4f;
		if (LevelProgressManager.instance && LevelProgressManager.instance.isDoubleHealth) {
			maxCountHealth *= 2;
			countHealth *= 2;
		}
	}

	void FixedUpdate()
	{
		if (!OthersManager.IsTouchControl()) {
			// Same axis mapping as MoveTo: Horizontal drives z and Vertical drives -x.
			moveVec = new Vector3 (-Input.GetAxis ("Vertical"), 0, Input.GetAxis ("Horizontal"));
		}
		UpdateTankPosition ();
	}

	void Update()
	{
		if (!OthersManager.IsTouchControl()) {
			if (Input.GetMouseButtonDown(0)) {
				CalculateAngleTower (Input.mousePosition, true);
			}
		}
		base.Update ();
	}

	public override void AddBullet(Vector3 position)
	{
		if (typeBullet == TypeBullets.OneBounce) {
			base.AddBullet (position);
		} else if (typeBullet == TypeBullets.Triple) {
			float angleVariance = 5f;
			Vector3 angles = spawnerBulletTransform.eulerAngles;
			for (int i = 0; i < 3; i++) {
				// The offsets i-1 subtract -5, 0 and +5 degrees from the yaw, giving three bullets
				// but only one shot animation.
				Quaternion rotate = Quaternion.Euler (angles.x, angles.y - angleVariance * (i - 1), angles.z);
				BaseBullet bullet = Instantiate (bulletPrefabTriple, spawnerBulletTransform.position, rotate);
				bullet.SetLayer (isHero);
				bullet.Shoot (position);
			}
			PlayShotAnimation ();
		} else if (typeBullet == TypeBullets.Curve) {
			// Curved shots need a point on the ground, so the screen position is projected onto
			// it.
			position = ConvertToWorldPosition (position);
			BaseBullet bullet = Instantiate (bulletPrefabCurve, spawnerBulletTransform.position, spawnerBulletTransform.rotation);
			bullet.SetLayer (isHero);
			bullet.Shoot (position);
			PlayShotAnimation ();
		} else if (typeBullet == TypeBullets.MineCurve) {
			position = ConvertToWorldPosition (position);
			BaseBullet bullet = Instantiate (bulletPrefabMineCurve, spawnerBulletTransform.position, spawnerBulletTransform.rotation);
			bullet.SetLayer (isHero);
			bullet.Shoot (position);
			PlayShotAnimation ();
		} else if (typeBullet == TypeBullets.Power) {
			BaseBullet bullet = Instantiate (bulletPrefabPower, spawnerBulletTransform.position, spawnerBulletTransform.rotation);
			bullet.SetLayer (isHero);
			bullet.Shoot (position);
			PlayShotAnimation ();
		}
	}

	public Vector3 ConvertToWorldPosition(Vector2 screenPosition)
	{
		Ray ray = Camera.main.ScreenPointToRay (screenPosition);
		// The ground is taken as the plane y = 0 through the origin.
		Plane plane = new Plane (Vector3.up, Vector3.zero);
		float distance;
		plane.Raycast (ray, out distance);
		return ray.GetPoint (distance);
	}

	public void Disabled()
	{
		// From then on, UpdateTankPosition zeroes the velocity on every physics step.
		isSleepMove = true;
	}

	public void NoTakingDamage()
	{
		noTakingDamage = true;
	}

	public enum TypeBullets
	{
		OneBounce,
		Triple,
		Curve,
		MineCurve,
		Power
	}
}

/*
 * Enemy variant that fires a three-bullet fan at yaw offsets +angleVariance, 0 and -angleVariance
 * (for example +5, 0 and -5 degrees), each shot with its own animation.
 */
using UnityEngine;

public class EnemyTank3 : BaseEnemyTank {

	public float angleVariance = 5f;

	public override void AddBullet(Vector3 position)
	{
		Vector3 angles = spawnerBulletTransform.eulerAngles;
		for (int i = 0; i < 3; i++) {
			Quaternion rotate = Quaternion.Euler(angles.x, angles.y - angleVariance*(i-1), angles.z);
			BaseBullet bullet = Instantiate (bulletPrefab, spawnerBulletTransform.position, rotate);
			bullet.SetLayer (isHero);
			bullet.Shoot(position);
			PlayShotAnimation ();
		}
	}
}

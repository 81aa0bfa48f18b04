/*
 * Enemy variant that always reports it may fire and aims each bullet at the registered hero's
 * position, ignoring the point it is given.
 */
using UnityEngine;

public class EnemyTank2 : BaseEnemyTank {
	
	protected override bool IsAccessShoot()
	{
		return true;
	}

	public override void AddBullet(Vector3 position)
	{
		BaseBullet bullet = Instantiate (bulletPrefab, spawnerBulletTransform.position, spawnerBulletTransform.rotation);
		bullet.SetLayer (isHero);
		bullet.Shoot(GameManager.hero.transform.position);
		PlayShotAnimation ();
	}
}

/*
 * Enemy with two muzzles that fire in turn. isSpawner1 flips before each shot, so the first shot
 * leaves spawnerBulletTransform with the first animation, the next leaves spawnerBulletTransform2
 * with the second, and so on.
 */
using UnityEngine;

public class Turel : BaseEnemyTank {

	public Transform spawnerBulletTransform2;
	public ParticleSystem shotAnimationParticle2;
	bool isSpawner1 = true;

	public override void AddBullet(Vector3 position)
	{
		isSpawner1 = !isSpawner1;
		Transform spawner = spawnerBulletTransform;
		if (isSpawner1) {
			spawner = spawnerBulletTransform2;
			PlayShotAnimation2 ();
		} else {
			PlayShotAnimation ();
		}
		BaseBullet bullet = Instantiate (bulletPrefab, spawner.position, spawner.rotation);
		bullet.SetLayer (isHero);
		bullet.Shoot (position);
	}

	public void PlayShotAnimation2()
	{
		TowerKickBack ();
		if (shotAnimationParticle2)
			shotAnimationParticle2.Play ();
		if (SoundManager.instance)
			SoundManager.instance.PlaySound(shootSound, 1);
	}
}

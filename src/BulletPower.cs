/*
 * Piercing bullet. It damages tanks without stopping, and after every contact it resumes its
 * stored velocity. Only Wall-tagged contacts count down countContactWithWalls, and it is destroyed
 * with an effect once that count drops below zero.
 */
using UnityEngine;

public class BulletPower : Bullet
{
	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Hero")
		{
			BaseTank tank = collision.gameObject.GetComponent<BaseTank>();
			tank.TakeDamage(damage, this);

			rigBody.velocity = currentVelocity;
		}
		else
		{
			if (collision.gameObject.tag == "Wall")
			{
				countContactWithWalls--;
			}
			
			if (countContactWithWalls < 0)
			{
				AddEffectShotWall();
				Destroy(gameObject);
			}
			else
			{
				rigBody.velocity = currentVelocity;
			}
		}
	}
}

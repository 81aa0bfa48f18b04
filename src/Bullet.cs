/*
 * Straight bullet that flies along its local X axis, keeps its speed up, and bounces off other
 * surfaces a limited number of times. Start sets the launch velocity and Update restores lost
 * speed. OnCollisionEnter damages tanks, stops at barrels, or reflects the stored velocity.
 */
using UnityEngine;

public class Bullet : BaseBullet
{
    public float speed = 6f;
	public int countContactWithWalls = 1;
    private float startBulletSpeed;

	protected Rigidbody rigBody;
	protected Vector3 currentVelocity;

	private void Start()
	{
		rigBody = GetComponent<Rigidbody>();
		currentVelocity = transform.right * speed;
		rigBody.velocity = currentVelocity;
	}

    public void Update()
    {
        if (startBulletSpeed == 0)
        {
            startBulletSpeed = rigBody.velocity.magnitude;
        }
		
        // The speed is read on the first Update. Below 70% of it, for example under 4.2 with a
        // speed of 6, the full speed is restored and the direction kept.
        if (rigBody.velocity.magnitude < startBulletSpeed * 0.7f)
        {
            rigBody.velocity = rigBody.velocity.normalized * startBulletSpeed;
        }
    }

	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Hero")
		{
			BaseTank tank = collision.gameObject.GetComponent<BaseTank>();
			if (tank != null)
			{
				tank.TakeDamage(damage, this);
			}
			else
			{
				// Objects without BaseTank are taken to carry BaseTankPVP, and are given no bullet
				// source.
				collision.gameObject.GetComponent<BaseTankPVP>().TakeDamage(damage, null);
			}

			Destroy(gameObject);
		}
		else if (collision.gameObject.tag == "Barrel")
		{
			Destroy(gameObject);
		}
		else
		{
			countContactWithWalls--;
			// With the default of 1, the first other contact bounces the bullet and the second
			// destroys it. The impact effect plays either way.
			if (countContactWithWalls < 0)
			{
				Destroy(gameObject);
			}
			else
			{
				currentVelocity = Vector3.Reflect(currentVelocity, collision.contacts[0].normal);
				rigBody.velocity = currentVelocity;
			}

			AddEffectShotWall();
		}
	}
}

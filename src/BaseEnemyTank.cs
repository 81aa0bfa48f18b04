/*
 * Drives an enemy tank. Each physics step moves it, and each frame it aims its turret at the hero.
 * Movement runs in bursts. Move stops the tank when it slows down or has travelled far enough,
 * then waits delayMoveDuration before ChangeDirection picks a new random heading and a new travel
 * distance. The isSleepMove flag, shared with the base class, holds the tank still during that
 * wait.
 */
using UnityEngine;

public class BaseEnemyTank : BaseTank
{
	public LayerMask maskWithoutEnemy;

	public float minMoveDistanceForChangeDirection = 2.0f;
	public float maxMoveDistanceForChangeDirection = 3.0f;
	Vector3 startPosAfterChangeMove;
	float distanceForChangeDirection;

	public float delayMoveDuration;

	protected override void StartInit()
	{
		base.StartInit();
	}

	void FixedUpdate()
	{
		UpdateTankPosition();
	}

	void Update()
	{
		base.Update();

		Move();

		if (GameManager.hero)
		{
			if (IsAccessShoot())
			{
				// The turret always follows the hero's screen position, and the flag passes on
				// whether IsAccessShoot found a clear line.
				CalculateAngleTower(Camera.main.WorldToScreenPoint(GameManager.hero.transform.position), true);
			}
			else
			{
				CalculateAngleTower(Camera.main.WorldToScreenPoint(GameManager.hero.transform.position), false);
			}
		}
	}

	protected virtual bool IsAccessShoot()
	{
		if (GameManager.hero)
		{
			RaycastHit hit;

			// Both rays are flattened to the ground plane. The second is cast when the first does
			// not reach the hero, so a wall in front of checkHit1 alone does not hide it.
			Vector3 dir1 = new Vector3(GameManager.hero.checkHit1.position.x - spawnerBulletTransform.position.x, 0, GameManager.hero.checkHit1.position.z - spawnerBulletTransform.position.z);
			Vector3 dir2 = new Vector3(GameManager.hero.checkHit2.position.x - spawnerBulletTransform.position.x, 0, GameManager.hero.checkHit2.position.z - spawnerBulletTransform.position.z);
			// Since && binds tighter than ||, a first-ray hit on the hero short-circuits.
			// Otherwise hit holds the second ray's result, which the inner tag check tests.
			if (Physics.Raycast(spawnerBulletTransform.position, dir1, out hit, 100.0f, maskWithoutEnemy) && hit.transform.tag == "Hero" || Physics.Raycast(spawnerBulletTransform.position, dir2, out hit, 100.0f, maskWithoutEnemy))
			{
				if (hit.transform.tag == "Hero")
				{
					return true;
				}
			}
		}

		return false;
	}

	void Move()
	{
        if (isSleepMove)
        {
            return;
        }

		if (moveForce <= 0)
		{
			return;
		}

		// The tank stops when its speed drops below 60% of moveForce (with moveForce 5, below 3)
		// or it has gone past the chosen distance. A tank standing still meets the speed test.
		if ((rigBody.velocity.magnitude < moveForce * 0.6) || (Vector3.Distance(startPosAfterChangeMove, transform.position) > distanceForChangeDirection))
		{
            // Setting the flag first means only one ChangeDirection call is queued per stop.
            isSleepMove = true;
			Invoke("ChangeDirection", delayMoveDuration);
		}
	}

	void ChangeDirection()
	{
		isSleepMove = false;

		startPosAfterChangeMove = transform.position;
		distanceForChangeDirection = Random.Range(minMoveDistanceForChangeDirection, maxMoveDistanceForChangeDirection);

		// Each component is drawn on its own from -1 to 1.
		MoveTo(new Vector2(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f)));
	}
}

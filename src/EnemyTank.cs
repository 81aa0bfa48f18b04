/*
 * Enemy tank that wanders in random directions and shoots at the hero when a ray from its muzzle
 * reaches it. Update steers the tank and re-aims the turret at the hero's screen position every
 * frame, firing only with line of sight. FixedUpdate applies the chosen direction.
 */
using UnityEngine;

public class EnemyTank : BaseTank {
	HeroTank target;
	public LayerMask maskWithoutEnemy;
	public float minMoveDistanceForChangeDirection = 2f;
	public float maxMoveDistanceForChangeDirection = 3f;
	Vector3 startPosAfterChangeMove;
	float distanceForChangeDirection;

	protected override void StartInit()
	{
		// Found before base.StartInit runs. Without a hero, the tank still wanders but never aims.
		target = FindObjectOfType<HeroTank>();
		base.StartInit();
	}

	void FixedUpdate()
	{
		UpdateTankPosition ();
	}

	void Update()
	{
		base.Update ();
		Move();
		if (target) {
			if (IsAccessShoot ()) {
				CalculateAngleTower (Camera.main.WorldToScreenPoint (target.transform.position), true);
			} else {
				CalculateAngleTower (Camera.main.WorldToScreenPoint (target.transform.position), false);
			}
		}
	}

	bool IsAccessShoot()
	{
		if (target) {
			RaycastHit hit;
			// Casts toward two hero points flattened to the ground plane, so a partly covered hero
			// can still be seen; the second ray is cast when the first does not reach the hero.
			if (Physics.Raycast (spawnerBulletTransform.position, new Vector3 (target.checkHit1.position.x - spawnerBulletTransform.position.x, 0, target.checkHit1.position.z - spawnerBulletTransform.position.z), out hit, 100f, maskWithoutEnemy) && hit.transform.tag == "Hero"
				|| Physics.Raycast (spawnerBulletTransform.position, new Vector3 (target.checkHit2.position.x - spawnerBulletTransform.position.x, 0, target.checkHit2.position.z - spawnerBulletTransform.position.z), out hit, 100f, maskWithoutEnemy))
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
		// Picks a new heading when speed falls below 60% of moveForce, as when the tank is stuck
		// or has just started, or after it has covered the random leg distance.
		if (rigBody.velocity.magnitude < moveForce*0.6 || Vector3.Distance (startPosAfterChangeMove, transform.position) > distanceForChangeDirection) {
			ChangeDirection ();
		}
	}

	void ChangeDirection()
	{
		startPosAfterChangeMove = transform.position;
		distanceForChangeDirection = UnityEngine.Random.Range (minMoveDistanceForChangeDirection, maxMoveDistanceForChangeDirection);
		// The components are random in [-1,1] and not normalized, so a short vector such as
		// (0.5,0.2) gives a speed under 0.6·moveForce and soon forces another change.
		MoveTo (new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)));
	}
}

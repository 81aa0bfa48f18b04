/*
 * Arcing shell. Shoot fixes a landing point and a flight time, and MoveToPosition carries the
 * shell along a sine arc toward that point. Touching a tank or the Ground ends the flight in
 * EndMoveToPosition. It spawns the optional explosion on the shell's layer, then removes the
 * shell.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletCurve : BaseBullet
{
    public float speed = 6f;
    public float maxHeight = 4f;
    public GameObject explosionPrefab;

    private Vector3 finishPosition;

	public override void SetLayer(bool isHero)
	{
		if (isHero)
		{
			gameObject.layer = LayerMask.NameToLayer("BulletHeroCurve");
			trailHero.SetActive(true);
			trailEnemy.SetActive(false);
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("BulletEnemyCurve");
			trailHero.SetActive(false);
			trailEnemy.SetActive(true);
		}
	}

	public override void Shoot(Vector3 position)
	{
		finishPosition = position;
		float dist = Vector3.Distance(transform.position, finishPosition);
		float minDist = 2f;
		// Targets nearer than 2 units are pushed out to 2 along the same horizontal bearing,
		// keeping the target's height.
		if (dist < minDist)
		{
			dist = minDist;
			Vector3 dir = finishPosition - transform.position;
			float angle = Mathf.Atan2(dir.z, dir.x);
			finishPosition = new Vector3(transform.position.x + Mathf.Cos(angle) * dist, finishPosition.y, transform.position.z + Mathf.Sin(angle) * dist);
		}

		float timeSpentForMove = dist / speed;
		// Flight time is distance over speed, held between 0.6 and 2 seconds. At speed 6, 9 units
		// take 1.5 s, 3 units take 0.6 s and 15 units take 2 s.
		if (timeSpentForMove < 0.6f)
		{
			timeSpentForMove = 0.6f;
		}
		if (timeSpentForMove > 2f)
		{
			timeSpentForMove = 2f;
		}
		StartCoroutine(MoveToPosition(transform, finishPosition, timeSpentForMove));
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
				collision.gameObject.GetComponent<BaseTankPVP>().TakeDamage(damage, null);
			}
			EndMoveToPosition();
		}
		else if (collision.gameObject.tag == "Ground")
		{
			EndMoveToPosition();
		}
	}

	public IEnumerator MoveToPosition(Transform transform, Vector3 position, float timeToMove)
	{
		Vector3 currentPosition = transform.position;
		float t = 0f;

		while (t < 1.5f)
		{
			t += Time.deltaTime / timeToMove;
			Vector3 nextPos;

			if (t < 1)
			{
				nextPos = Vector3.Lerp(currentPosition, position, t);
			}
			else
			{
				// Past t = 1 the shell keeps going beyond the landing point in the same direction,
				// by up to half the original distance at t = 1.5.
				nextPos = Vector3.Lerp(position, position - currentPosition + position, (t - 1));
			}
			// The lift peaks at t = 0.5, is zero at t = 1, and then turns negative, reaching
			// maxHeight below the line at t = 1.5.
			nextPos.y = nextPos.y + Mathf.Sin(t * Mathf.PI) * maxHeight;
			transform.position = nextPos;
			yield return null;
		}
	}

	public virtual void EndMoveToPosition()
	{
		if (explosionPrefab)
		{
			GameObject explosion = Instantiate(explosionPrefab);
			explosion.transform.parent = null;
			explosion.transform.rotation = Quaternion.identity;
			explosion.transform.position = new Vector3(transform.position.x, explosion.transform.position.y, transform.position.z);
			explosion.layer = gameObject.layer;
		}

		Destroy(gameObject);
		// Destroy takes effect at the end of the frame, so the effect still appears at the shell's
		// position.
		AddEffectShotWall();
	}
}

/*
 * Homing bullet that expires after lifeDuration seconds and is destroyed by any collision,
 * damaging a tank if it hits one. Each frame it slides toward its target at speed units per
 * second, keeping its height, or looks for a target again. FindTarget only picks GameManager.hero,
 * and only for bullets off the BulletHero layer, so hero bullets stay where they are until they
 * expire.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BulletTarget : BaseBullet
{
    public float speed = 4f;
    public float maxHeight = 4f;
	public float forwardLenght = 2f;

    private Transform target;
	private Vector3 finishPosition;
	public float lifeDuration = 5f;

	private void Start()
	{
		target = null;
		Destroy(gameObject, lifeDuration);
	}

	void Update()
	{
		if (target)
		{
			Vector3 nextPos = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
			nextPos.y = transform.position.y;
			transform.position = nextPos;
		}
		else
		{
			FindTarget();
		}
	}

	private void FindTarget()
	{
		if (gameObject.layer == LayerMask.NameToLayer("BulletHero"))
		{
		}
		else
		{
			if (GameManager.hero)
			{
				target = GameManager.hero.transform;
			}
		}
	}

	public override void Shoot(Vector3 position)
	{
		FindTarget();
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Enemy" || collision.gameObject.tag == "Hero")
		{
			BaseTank tank = collision.gameObject.GetComponent<BaseTank>();
			tank.TakeDamage(damage, this);
			Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public IEnumerator MoveToPosition(Transform transform, Vector3 position, float timeToMove)
	{
		Vector3 currentPos = transform.position;
		float t = 0f;

		while (t < 1f)
		{
			t += Time.deltaTime / timeToMove;
			transform.position = Vector3.Lerp(currentPos, position, t);
			yield return null;
		}
		if (GameManager.hero)
		{
			// Shoot ignores its position argument and just looks for the hero again.
			Shoot(GameManager.hero.transform.position);
		}
    }
}

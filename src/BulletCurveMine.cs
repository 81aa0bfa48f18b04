/*
 * Arcing shell that leaves a mine instead of an explosion. When the flight ends, it places the
 * mine prefab at its own x and z, keeping the prefab's height. If the prefab has a Mine component,
 * the mine gets the shell's layer and a timer of delayBoom seconds. The base explosion and impact
 * effect are skipped.
 */
using UnityEngine;

public class BulletCurveMine : BulletCurve
{
    public GameObject minePrefab;
    public float delayBoom = 5f;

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

	public override void EndMoveToPosition()
	{
		GameObject mine = Instantiate(minePrefab);
		mine.transform.parent = null;
		mine.transform.rotation = Quaternion.identity;
		mine.transform.position = new Vector3(transform.position.x, mine.transform.position.y, transform.position.z);
		Destroy(gameObject);

		Mine mineBullet = mine.GetComponent<Mine>();
		if (mineBullet)
		{
			mineBullet.gameObject.layer = gameObject.layer;
			mineBullet.StartTimerBoom(delayBoom);
		}
	}
}

/*
 * Shared bullet behaviour. Each physics step, RotateBullet turns the bullet toward the way it
 * moved since the previous step. SetLayer picks the hero or enemy collision layer and the matching
 * trail. AddEffectShotWall spawns the GameManager impact effect for two seconds. Shoot does
 * nothing here; subclasses that need a target point override it.
 */
using UnityEngine;

public class BaseBullet : MonoBehaviour
{
	public int damage = 1;
	public Transform rotateView;
	public bool isExplosionDamage;
	public GameObject trailHero;
	public GameObject trailEnemy;
	private Vector3 prevPosition;

	private void Awake()
	{
		prevPosition = transform.position;
	}

	public virtual void SetLayer(bool isHero)
	{
		if (isHero)
		{
			gameObject.layer = LayerMask.NameToLayer("BulletHero");
			trailHero.SetActive(true);
			trailEnemy.SetActive(false);
		}
		else
		{
			gameObject.layer = LayerMask.NameToLayer("BulletEnemy");
			trailHero.SetActive(false);
			trailEnemy.SetActive(true);
		}
	}

	public virtual void Shoot(Vector3 position)
	{

	}

	private void FixedUpdate()
	{
		RotateBullet();
	}

	public void RotateBullet()
	{
		Vector3 dir = transform.position - prevPosition;
		// With no movement the previous rotation stays, since LookRotation needs a non-zero
		// direction.
		if (dir != Vector3.zero)
		{
			transform.localRotation = Quaternion.LookRotation(dir);
		}
		prevPosition = transform.position;
	}

	public void AddEffectShotWall()
	{
		if (GameManager.instance && GameManager.instance.prefabEffectNormalDamage)
		{
			GameObject effectShot = Instantiate(GameManager.instance.prefabEffectNormalDamage, transform.position, Quaternion.identity);
			Destroy(effectShot, 2f);
		}
	}
}

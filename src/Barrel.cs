using UnityEngine;

public class Barrel : MonoBehaviour, ExplosionListener
{
	public GameObject explosionPrefab;
	private bool isExploded;

	private void Start()
	{

	}

	/// <summary>
	/// A bullet hit and an explosion both end in Boom, so a barrel can also be set off by another
	/// explosion.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "Bullet")
		{
			Boom();
		}
	}

	//==================================================
	//	ExplosionListener
	//==================================================
	public void ExplosionDamage(int damage)
	{
		Boom();
	}

	private void Boom()
	{
		// A second hit before the destroy at the frame's end sets off no second explosion.
		if (isExploded)
			return;
		isExploded = true;
		// The explosion is placed at the barrel's position with no rotation, and the barrel is
		// destroyed in the same call.
		Instantiate(explosionPrefab, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}
}

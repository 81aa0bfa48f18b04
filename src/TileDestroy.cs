/*
 * Breakable tile with 2 health, damaged by colliding bullets and by explosions. A hit it survives
 * frees about one in five child pieces to fall under physics. A lethal hit disables the tile's
 * collider, frees every piece, and destroys the tile after 4 s. Freed pieces lose their colliders
 * after 2 s.
 */
using UnityEngine;
using System.Collections;

public class TileDestroy : MonoBehaviour, ExplosionListener {
	Collider col;
	int health = 2;
	// Use this for initialization
	void Start () {
		col = GetComponent<Collider>();
	}
	void OnCollisionEnter (Collision coll) {
		if (coll.gameObject.tag == "Bullet") {
			BaseBullet bullet = coll.gameObject.GetComponent<BaseBullet> ();
			if (bullet) {
				SetDamageTile (bullet.damage);
			}
		}
	}

	void SetDamageTile(int damage)
	{
		health -= damage;
		// For example, damage 1 leaves 1 health and chips the tile; the next such hit destroys it.
		if (health <= 0) {
			DestroyTile ();
		} else {
			DestroySomeTiles ();
		}
	}

	void DestroySomeTiles()
	{
		foreach (Transform child in transform)
		{
			if (UnityEngine.Random.Range(0f, 1f) > 0.8f)
			{
				MeshCollider meshCollider = child.GetComponent<MeshCollider>();
				meshCollider.enabled = true;
				Rigidbody rigidbody = child.GetComponent<Rigidbody>();
				// Only pieces that are still kinematic start a timer, so each piece is released
				// and timed once.
				if (rigidbody.isKinematic)
				{
					rigidbody.isKinematic = false;
					StartCoroutine(OffTile(meshCollider, 2f));
				}
			}
		}
	}

	void DestroyTile()
	{
		col.enabled = false;
		foreach(Transform child in transform)
		{
			MeshCollider meshCollider = child.GetComponent<MeshCollider>();
			meshCollider.enabled = true;
			Rigidbody rigidbody = child.GetComponent<Rigidbody>();
			if (rigidbody.isKinematic)
			{
				rigidbody.isKinematic = false;
				StartCoroutine(OffTile(meshCollider, 2f));
			}
		}

		Destroy (gameObject, 4f);
	}

	public void ExplosionDamage(int damage)
	{
		SetDamageTile (damage);
	}

	IEnumerator OffTile(MeshCollider meshCollider, float time)
	{
		for (float i = 0; i < 1f; i += Time.deltaTime/time) {
			yield return null;
		}
		meshCollider.enabled = false;
	}
}

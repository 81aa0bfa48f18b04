using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The explosion prefab's script: once, every ExplosionListener within radius whose layer collides
/// with the explosion's takes damage, so barrels chain, walls break and tanks are hurt.
/// </summary>
public class Explosion : MonoBehaviour
{
	public float radius = 2f;
	public int damage = 1;

	/// <summary>
	/// Start rather than Awake, because BulletCurve places the explosion after instantiating it.
	/// </summary>
	void Start()
	{
		List<ExplosionListener> damaged = new List<ExplosionListener>();
		foreach (Collider col in Physics.OverlapSphere(transform.position, radius))
		{
			// The explosion keeps its shell's side: a layer that does not collide with its own is spared.
			if (Physics.GetIgnoreLayerCollision(gameObject.layer, col.gameObject.layer))
				continue;
			ExplosionListener listener = col.GetComponent<ExplosionListener>();
			if (listener != null && !damaged.Contains(listener))
			{
				damaged.Add(listener);
				listener.ExplosionDamage(damage);
			}
		}
	}
}

/*
 * Throws every child rigidbody the same random unit direction, each with force 300–399, then
 * destroys the object after four seconds.
 */
using UnityEngine;

public class StickmanRagdoll : MonoBehaviour
{
	void Start ()
	{
		Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
		int minForce = 300;
		int maxForce = 400;
		Vector3 randomDirection = new Vector3(Random.Range(-100, 100), Random.Range(-100, 100), Random.Range(-100, 100));
		randomDirection.Normalize();
		foreach (Rigidbody rig in rigidbodies)
		{
			rig.AddForce(randomDirection * Random.Range(minForce, maxForce));
		}
		Destroy(gameObject, 4f);
	}
}

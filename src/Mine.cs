using System.Collections;
using UnityEngine;

/// <summary>
/// A mine left by BulletCurveMine: after its delay it explodes where it lies and is gone.
/// </summary>
public class Mine : MonoBehaviour
{
	public GameObject explosionPrefab;

	public void StartTimerBoom(float delay)
	{
		StartCoroutine(TimerBoom(delay));
	}

	IEnumerator TimerBoom(float delay)
	{
		yield return new WaitForSeconds(delay);
		GameObject explosion = Instantiate(explosionPrefab, transform.position, Quaternion.identity);
		// The explosion keeps the mine's layer, and so the side that laid it.
		explosion.layer = gameObject.layer;
		Destroy(gameObject);
	}
}

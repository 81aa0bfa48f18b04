/*
 * Moves a Hero- or Enemy-tagged body to the linked teleport's x and z, keeping its height. The
 * linked pad sets ignoreTrigger so the arrival does not send the body straight back; the flag
 * clears on the next qualifying entry.
 */
using UnityEngine;

public class Teleport : MonoBehaviour {

	public Teleport linkTeleport;
	public ParticleSystem particleIn;
	public ParticleSystem particleOut;
	public bool ignoreTrigger;

	void Start () {
	
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.tag == "Hero" || col.gameObject.tag == "Enemy") {
			if (!ignoreTrigger) {
				TeleportIn (col);
				if (linkTeleport) {
					linkTeleport.TeleportOut ();
				}
			}
			ignoreTrigger = false;
		}
	}

	public void TeleportIn(Collider col)
	{
		if (linkTeleport) {
			col.gameObject.transform.position = new Vector3(linkTeleport.transform.position.x, col.gameObject.transform.position.y, linkTeleport.transform.position.z);
			particleIn.Clear ();
			particleIn.Play ();
		}
	}

	public void TeleportOut()
	{
		ignoreTrigger = true;
		particleOut.Clear ();
		particleOut.Play ();
	}
}

/*
 * Calls Open on each assigned gate whenever the hero or a bullet enters this trigger, skipping
 * empty slots, again on every entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonForGates : MonoBehaviour {
    public Gate[] gates;	

	void Start () {
		
	}

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Hero" || col.gameObject.tag == "Bullet")
        {
            foreach (Gate g in gates)
            {
                if (g)
                {
                    g.Open();
                }
            }
        }
    }
}

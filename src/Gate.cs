using UnityEngine;

/// <summary>
/// A gate that ButtonForGates opens: the gate and its collider leave the way.
/// </summary>
public class Gate : MonoBehaviour
{
	public void Open()
	{
		gameObject.SetActive(false);
	}
}

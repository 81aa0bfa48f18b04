/*
 * Serializable option set. Its constructor ignores the int and sets defaults: sound and music on,
 * right-handed, PadShootAutoAim, Medium.
 */
using UnityEngine;

[System.Serializable]
public class OthersInfo
{
	public bool isSound;
	public bool isMusic;
    public bool useControlLeftHand;
    public string typeControl;
    public string quality;

	public OthersInfo(int value)
	{
		isSound = true;
		isMusic = true;
        useControlLeftHand = false;
        typeControl = "PadShootAutoAim";
        quality = "Medium";
	}
}

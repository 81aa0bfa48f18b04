using UnityEngine;

/// <summary>
/// The campaign level's menu: pause, and the touch pad of the saved control type, mirrored for the
/// left hand.
/// </summary>
public class MenuInGame : MonoBehaviour
{
	public GameObject pauseMenu;
	public GameObject controlPadTap;
	public GameObject control2PadsNeedShoot;
	public GameObject control2PadsAutoShoot;
	public GameObject controlPadShootAutoAim;

	void Start()
	{
		ShowTypeControl();
		SoundManager.instance.PlayGameBackgroundMusic();
	}

	/// <summary>
	/// Toggles the pause menu; the level's time stops while it shows.
	/// </summary>
	public void ClickPause()
	{
		bool isPause = !pauseMenu.activeSelf;
		pauseMenu.SetActive(isPause);
		Time.timeScale = isPause ? 0 : 1;
	}

	public void ShowTypeControl()
	{
		string typeControl = OthersManager.instance.info.typeControl;
		ShowControl(controlPadTap, typeControl == "PadTap");
		ShowControl(control2PadsNeedShoot, typeControl == "2PadsNeedShoot");
		ShowControl(control2PadsAutoShoot, typeControl == "2PadsAutoShoot");
		ShowControl(controlPadShootAutoAim, typeControl == "PadShootAutoAim");
	}

	void ShowControl(GameObject control, bool isShown)
	{
		control.SetActive(isShown);
		// A negative x scale mirrors the pad for the left hand, as in Settings, so its parts trade
		// sides; each part is mirrored back, so that it works as on the right hand.
		Vector3 scale = new Vector3(OthersManager.instance.info.useControlLeftHand ? -1 : 1, 1, 1);
		control.transform.localScale = scale;
		foreach (Transform part in control.transform)
			part.localScale = scale;
	}
}

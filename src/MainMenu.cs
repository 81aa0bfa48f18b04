using UnityEngine;

/// <summary>
/// The main menu: its panel shows again when the Settings scene on top of it closes.
/// </summary>
public class MainMenu : MonoBehaviour
{
	public GameObject panelMenu;

	void Start()
	{
		SoundManager.instance.PlayMenusBackgroundMusic();
	}

	public void ClickCloseSettings()
	{
		panelMenu.SetActive(true);
	}
}

/*
 * Runs the settings screen. It copies the saved options in OthersManager into the toggles, the
 * mirrored control panels and the tinted control buttons. Each click handler writes one option
 * back and then redraws the view. For quality, Awake turns on the toggle that matches the saved
 * string, and RefreshQuality then applies that Unity quality level and stores it. ClickClose
 * unloads this scene and tells whichever menu is present.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.SceneManagement;

public class Settings : MonoBehaviour
{
	public UnityEngine.UI.Toggle toggle;
	public RectTransform panelControl1;
	public RectTransform panelControl2;
	public RectTransform panelControl3;
	public RectTransform panelControl4;
	public UnityEngine.UI.Image[] imagesButton1;
	public UnityEngine.UI.Image[] imagesButton2;
	public UnityEngine.UI.Image[] imagesButton3;
	public UnityEngine.UI.Image[] imagesButton4;
	public UnityEngine.UI.Text textButton1;
	public UnityEngine.UI.Text textButton2;
	public UnityEngine.UI.Text textButton3;
	public UnityEngine.UI.Text textButton4;
	public UnityEngine.UI.Toggle toggleLow;
	public UnityEngine.UI.Toggle toggleMedium;
	public UnityEngine.UI.Toggle toggleHigh;

	void Awake ()
	{
		RefreshOptionsView();

		toggleLow.isOn = false;
		toggleMedium.isOn = false;
		toggleHigh.isOn = false;

		// If the saved string matches none of the three names, every toggle stays off and
		// RefreshQuality changes nothing.
		if (OthersManager.instance.info.quality.CompareTo("Low") == 0)
		{
			toggleLow.isOn = true;
		}
		else if (OthersManager.instance.info.quality.CompareTo("Medium") == 0)
		{
			toggleMedium.isOn = true;
		}
		else if (OthersManager.instance.info.quality.CompareTo("High") == 0)
		{
			toggleHigh.isOn = true;
		}

		RefreshQuality();

        // ButtonBack is looked up by name across the loaded scenes, so this moves that button
        // wherever it lives.
        GameObject objNavigation = GameObject.Find("ButtonBack");
        if (objNavigation != null)
        {
            objNavigation.transform.localPosition = new Vector3(768, 420, 0);
        }
	}

	public void ClickControlPadTap()
	{
		OthersManager.instance.SetTypeControl("PadTap");
		RefreshOptionsView();
		SoundManager.instance.PlayButton();
	}

	public void ClickControl2PadsNeedShoot()
	{
		OthersManager.instance.SetTypeControl("2PadsNeedShoot");
		RefreshOptionsView();
		SoundManager.instance.PlayButton();
	}

	public void ClickControl2PadsAutoShoot()
	{
		OthersManager.instance.SetTypeControl("2PadsAutoShoot");
		RefreshOptionsView();
		SoundManager.instance.PlayButton();
	}

	public void ClickControlPadShootAutoAim()
	{
		OthersManager.instance.SetTypeControl("PadShootAutoAim");
		RefreshOptionsView();
		SoundManager.instance.PlayButton();
	}

	public void ClickUseLeftHanded()
	{
		// Reads the toggle's current state, so this handler must run after the toggle has changed.
		OthersManager.instance.UseControlLeftHand(toggle.isOn);
		RefreshOptionsView();
	}

	void RefreshOptionsView()
	{
		toggle.isOn = OthersManager.instance.info.useControlLeftHand;

		// right-handed or left-handed
		if (OthersManager.instance.info.useControlLeftHand)
		{
			// A negative x scale mirrors each panel for the left-handed layout.
			panelControl1.localScale = new Vector3(-1, 1, 1);
			panelControl2.localScale = new Vector3(-1, 1, 1);
			panelControl3.localScale = new Vector3(-1, 1, 1);
			panelControl4.localScale = new Vector3(-1, 1, 1);
		}
		else
		{
			panelControl1.localScale = new Vector3(1, 1, 1);
			panelControl2.localScale = new Vector3(1, 1, 1);
			panelControl3.localScale = new Vector3(1, 1, 1);
			panelControl4.localScale = new Vector3(1, 1, 1);
		}

		// All four buttons are dimmed first, and the switch then lights only the chosen one. An
		// unrecognised typeControl leaves all four dimmed.
		SetColorForArray(imagesButton1, textButton1, false);
		SetColorForArray(imagesButton2, textButton2, false);
		SetColorForArray(imagesButton3, textButton3, false);
		SetColorForArray(imagesButton4, textButton4, false);

		switch (OthersManager.instance.info.typeControl)
		{
			case "PadTap":
			SetColorForArray(imagesButton1, textButton1, true);
			break;

			case "2PadsNeedShoot":
			SetColorForArray(imagesButton2, textButton2, true);
			break;

			case "2PadsAutoShoot":
			SetColorForArray(imagesButton3, textButton3, true);
			break;

			case "PadShootAutoAim":
			SetColorForArray(imagesButton4, textButton4, true);
			break;
		}
	}

	void SetColorForArray(UnityEngine.UI.Image[] images, UnityEngine.UI.Text text, bool isActive)
	{
		// Inactive buttons and text get alpha 50/255 (about 0.2). Active ones get full opacity.
		Color color = new Color(1, 1, 1, 50 / 255.0f);

		if (isActive)
		{
			color.a = 1.0f;
		}

		for (int i = 0; i < images.Length; i++)
		{
			images[i].color = color;
		}

		text.color = color;
	}

	/// <summary>
	/// Only clears the three toggles. Applying the level happens in RefreshQuality, which this
	/// screen reaches through Awake or RefreshToggle.
	/// </summary>
	public void ClickToggleQuality()
	{
		toggleLow.isOn = false;
		toggleMedium.isOn = false;
		toggleHigh.isOn = false;

		SoundManager.instance.PlayButton();
	}

	public void RefreshToggle()
	{
		RefreshQuality();
	}

	public void ClickClose()
	{
		// The unload is asynchronous, so the menu callbacks below run while the scene is still
		// being torn down.
		SceneManager.UnloadSceneAsync("Settings");

		MainMenu scriptMainMenu = GameObject.FindObjectOfType<MainMenu>();
        if (scriptMainMenu)
        {
            scriptMainMenu.ClickCloseSettings();
        }

		// Both menu types are checked on their own, so each one found is notified.
		MenuInGame scriptMenuInGame = GameObject.FindObjectOfType<MenuInGame>();
		if (scriptMenuInGame)
		{
			scriptMenuInGame.ClickPause();

			scriptMenuInGame.ShowTypeControl();
		}

        SoundManager.instance.PlayButton();
	}

	void RefreshQuality()
	{
		// The first toggle that is on wins, and its level is applied and saved. With none on,
		// neither the quality nor the saved value changes.
		if (toggleLow.isOn)
		{
			// Low, Medium and High map to quality indices 0, 2 and 4.
			QualitySettings.SetQualityLevel(0);

			OthersManager.instance.SetQualityLevel("Low");
		}
		else if (toggleMedium.isOn)
		{
			QualitySettings.SetQualityLevel(2);

			OthersManager.instance.SetQualityLevel("Medium");
		}
		else if (toggleHigh.isOn)
		{
			QualitySettings.SetQualityLevel(4);

			OthersManager.instance.SetQualityLevel("High");
		}
	}
}

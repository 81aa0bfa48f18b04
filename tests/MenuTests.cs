/*
 * Runs the MainMenu and Level scenes to check the Settings choices, the options saved to
 * OtherInfo.gd, the language chosen from the UI culture, and when music and sounds play. Results
 * are read from OthersManager.instance.info, SoundManager's audio sources, UI components, and the
 * "music" and "sound" lines that the audio stub prints. A second Start on the same Harness keeps
 * its save folder and output, so it acts as a later launch over the saved file.
 */
using System.Globalization;
using System.IO;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Settings, saved options and language, sound.
/// </summary>
public class MenuTests
{
	[Fact]
	public void SettingsShowAndSaveTheChoicesAndCloseBackToTheMainMenu()
	{
		using Harness h = new Harness().Start("MainMenu");
		// The main menu's Settings button hides the menu panel as it opens Settings.
		Harness.Find("PanelMenu").SetActive(false);
		// Settings loads additively, so the main menu stays loaded underneath and can be shown
		// again on close.
		h.Do("load Settings additive", "call Settings ClickControlPadTap");
		Assert.Equal("PadTap", OthersManager.instance.info.typeControl);
		Assert.Equal(1f, Harness.Get<Image>("Button1Icon").color.a);
		Assert.Equal(50 / 255f, Harness.Get<Image>("Button4Back").color.a, 3);
		// The chosen button is fully opaque and the others are dimmed to 50/255, about 0.196.
		Assert.Equal(50 / 255f, Harness.Get<Text>("Button4Text").color.a, 3);

		h.Do("set ToggleLeftHand Toggle.isOn true", "call Settings ClickUseLeftHanded");
		Assert.True(OthersManager.instance.info.useControlLeftHand);
		// The left-handed choice mirrors the pad panel with an x scale of -1.
		Assert.Equal(-1f, Harness.Find("PanelControl3").transform.localScale.x);

		h.Do("call Settings ClickToggleQuality", "set ToggleHigh Toggle.isOn true", "call Settings RefreshToggle");
		// High maps to quality level 4; the stub starts at 2 and Low is 0.
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Assert.Equal("High", OthersManager.instance.info.quality);

		h.Do("call Settings ClickClose", "frames 1");
		Assert.Null(Harness.Find("Settings"));
		Assert.True(Harness.Find("PanelMenu").activeInHierarchy);
		// Exactly three "sound Button" lines across the Settings calls.
		Assert.Equal(3, Harness.Count(h.Output, "sound Button"));
	}

	[Fact]
	public void SettingsApplyTheSavedQualityAndKeepItWhenNoToggleIsOn()
	{
		using Harness h = new Harness().Start("MainMenu", "call OthersManager SetQualityLevel Low", "load Settings additive");
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.True(Harness.Get<Toggle>("ToggleLow").isOn);
		h.Do("call Settings ClickToggleQuality", "call Settings RefreshToggle");
		// With no toggle on, RefreshToggle leaves the quality at Low (level 0).
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Equal("Low", OthersManager.instance.info.quality);
	}

	[Fact]
	public void ClosingSettingsInTheLevelResumesItAndShowsTheChosenPadMirrored()
	{
		using Harness h = new Harness().Start("Level", "call MenuInGame ClickPause", "load Settings additive",
			"call Settings ClickControl2PadsNeedShoot", "set ToggleLeftHand Toggle.isOn true", "call Settings ClickUseLeftHanded");
		Assert.Equal(0f, Time.timeScale);
		h.Do("call Settings ClickClose", "frames 1");
		// Closing Settings in a paused level sets the time scale back to 1 and removes the pause
		// menu.
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Harness.Find("PauseMenu"));
		Assert.Null(Harness.Find("ControlPadShootAutoAim"));
		GameObject pad = Harness.Find("Control2PadsNeedShoot");
		Assert.Equal(-1f, pad.transform.localScale.x);
		// Mirroring puts the move pad at 1920 - 250 = 1670 px.
		Assert.Equal(1670f, Harness.Find("MoveJoystick").transform.position.x, 1);
	}

	[Fact]
	public void OptionsAreWrittenOnFirstStartLoadedOnTheNextAndReset()
	{
		using Harness h = new Harness().Start("MainMenu");
		Assert.True(File.Exists(Path.Combine(h.dataPath, "OtherInfo.gd")));
		// On the first start the file is written and nothing is loaded, so no "load OthersInfo"
		// line appears.
		Assert.DoesNotContain("load OthersInfo", h.Output);
		h.Do("call OthersManager SetTypeControl 2PadsAutoShoot", "call SoundManager MuteMusic");

		h.Start("MainMenu");
		// On the second start the saved options are read back, with music off and sound on.
		Assert.Contains("load OthersInfo\n2. isSound = True\n2. isMusic = False\n", h.Output);
		Assert.Equal("2PadsAutoShoot", OthersManager.instance.info.typeControl);
		Assert.True(SoundManager.instance.bgMusicSource.mute);
		Assert.False(SoundManager.instance.soundSource.mute);

		h.Do("call OthersManager ResetData");
		// ResetData brings back the defaults: auto-aim pad, music on and unmuted.
		Assert.Equal("PadShootAutoAim", OthersManager.instance.info.typeControl);
		Assert.True(OthersManager.instance.info.isMusic);
		Assert.False(SoundManager.instance.bgMusicSource.mute);
	}

	[Fact]
	public void LanguageFollowsTheSystemLanguageOnlyWhereSupported()
	{
		// The culture is restored in finally, so a failed assertion cannot leave "ru" or "de" set
		// for later tests.
		CultureInfo saved = CultureInfo.CurrentUICulture;
		try
		{
			CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
			using (new Harness().Start("MainMenu"))
				Assert.Equal("ru", LanguageManager.Instance.currentLanguage);
			CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
			using (new Harness().Start("MainMenu"))
				Assert.Equal("", LanguageManager.Instance.currentLanguage);
		}
		finally
		{
			CultureInfo.CurrentUICulture = saved;
		}
	}

	[Fact]
	public void GameMusicPlaysOnlyWhileMusicIsOnAndTheGameSoundsAreHeard()
	{
		using Harness h = new Harness().Start("MainMenu", "load Level", "frames 1");
		Assert.Equal(1, Harness.Count(h.Output, "music MenuMusic"));
		Assert.Equal(1, Harness.Count(h.Output, "music GameMusic"));
		Vector3 enemy = Camera.main.WorldToScreenPoint(Harness.Find("EnemyTank").transform.position);
		h.Do("platform WindowsEditor", $"click {enemy.x.ToString(CultureInfo.InvariantCulture)} {enemy.y.ToString(CultureInfo.InvariantCulture)}", "frames 1");
		// A click on the enemy's screen point gives exactly one shot sound.
		Assert.Equal(1, Harness.Count(h.Output, "sound Shot"));

		h.Do("call SoundManager MuteMusic", "load Level", "frames 1");
		Assert.Equal(1, Harness.Count(h.Output, "music GameMusic"));
		// In the stub a muted Play still sets isPlaying and only skips its line, so false here
		// means the music was not left playing.
		Assert.False(SoundManager.instance.bgMusicSource.isPlaying);

		h.Start("Level");
		Assert.Equal(1, Harness.Count(h.Output, "music GameMusic"));
		// A fresh start of Level reads the saved mute, so no new "music GameMusic" line is
		// printed.
		Assert.True(SoundManager.instance.bgMusicSource.mute);
	}

	[Fact]
	public void MenuMusicRestartsOnlyWhenComingBackFromOtherMusic()
	{
		using Harness h = new Harness().Start("MainMenu", "load MainMenu", "frames 1");
		Assert.Equal(1, Harness.Count(h.Output, "music MenuMusic"));
		h.Do("load Level", "frames 1", "load MainMenu", "frames 1");
		// Loading MainMenu again over the menu music prints no new line. Returning from the
		// level's music prints a second one.
		Assert.Equal(2, Harness.Count(h.Output, "music MenuMusic"));
	}
}

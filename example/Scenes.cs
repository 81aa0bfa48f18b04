/*
 * Registers what the engine needs, by name, before any scene loads: layer names, the collision
 * rules for bullet layers, the supported languages, the prefab builder and a builder for each
 * scene. Each scene method creates its objects in code and wires their public fields. It takes
 * prefabs from Prefabs and UI pieces from Build. Boot holds the persistent managers that the other
 * scenes read through static instances.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The project settings and scenes, built in code as the engine would load them.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		// Custom layer names are assigned consecutively from Layers.Hero, one for each entry of
		// Layers.names. Their order must therefore match the layer constants.
		for (int i = 0; i < Layers.names.Length; i++) LayerMask.SetLayerName(Layers.Hero + i, Layers.names[i]);
		LayerMask.SetLayerName(0, "Default");
		LayerMask.SetLayerName(2, "Ignore Raycast");
		LayerMask.SetLayerName(5, "UI");
		// Bullets do not hit their own side, nor each other.
		Physics.IgnoreLayerCollision(Layers.BulletHero, Layers.Hero);
		Physics.IgnoreLayerCollision(Layers.BulletHeroCurve, Layers.Hero);
		Physics.IgnoreLayerCollision(Layers.BulletEnemy, Layers.Enemy);
		Physics.IgnoreLayerCollision(Layers.BulletEnemyCurve, Layers.Enemy);
		// This loop assumes the bullet layers are numbered consecutively from BulletHero to
		// BulletEnemyCurve. Every layer in that range stops colliding with every layer in it,
		// itself included.
		for (int a = Layers.BulletHero; a <= Layers.BulletEnemyCurve; a++)
			for (int b = Layers.BulletHero; b <= Layers.BulletEnemyCurve; b++)
				Physics.IgnoreLayerCollision(a, b);
		LanguageManager.SetSupportedLanguages(new SmartCultureInfo("en", "English"), new SmartCultureInfo("ru", "Russian"));

		// Prefabs.Create fills the static fields that the scene builders read, so it must run
		// before any of them.
		Engine.Build("Prefabs", Prefabs.Create);
		Engine.RegisterScene("Boot", Boot);
		Engine.RegisterScene("MainMenu", MainMenu);
		Engine.RegisterScene("Settings", Settings);
		Engine.RegisterScene("Level", Level);
		Engine.RegisterScene("PvPSceneDesert", PvPSceneDesert);
		Engine.RegisterScene("MenuInGamePVP", MenuInGamePVP);
	}

	/// <summary>The game's first scene: the managers that live through every later scene.</summary>
	static void Boot()
	{
		GameObject sound = Build.Obj("SoundManager", Vector3.zero);
		SoundManager s = sound.Add<SoundManager>();
		s.menusBackgroundMusic = Build.Clip("MenuMusic");
		s.gameBackgroundMusic = Build.Clip("GameMusic");
		s.buttonSound = Build.Clip("Button");
		s.gameOverSound = Build.Clip("GameOver");
		s.winSound = Build.Clip("Win");
		// Two child sources are created: bgMusicSource for music and soundSource for effects.
		s.bgMusicSource = Build.Obj("MusicSource", Vector3.zero, sound.transform).Add<AudioSource>();
		s.soundSource = Build.Obj("SoundSource", Vector3.zero, sound.transform).Add<AudioSource>();
		Build.Obj("OthersManager", Vector3.zero).Add<OthersManager>();
		Build.Obj("LevelProgressManager", Vector3.zero).Add<LevelProgressManager>();
		Build.Obj("PhotonNetworkManager", Vector3.zero).Add<PhotonNetworkManager>();
	}

	static void MainMenu()
	{
		Build.Camera(5);
		GameObject canvas = Build.Canvas();
		GameObject panel = Build.Ui("PanelMenu", 0, 0, 800, 600, canvas.transform);
		Build.Text("Title", 0, 200, panel.transform, "Tanks");
		// MainMenu's Start reads SoundManager.instance without a check, so this scene needs Boot
		// to have loaded first.
		Build.Obj("MainMenu", Vector3.zero).Add<MainMenu>().panelMenu = panel;
	}

	static void Settings()
	{
		GameObject canvas = Build.Canvas("SettingsCanvas");
		GameObject g = Build.Ui("Settings", 0, 0, 1600, 900, canvas.transform);
		Settings settings = g.Add<Settings>();
		settings.toggle = Build.Toggle("ToggleLeftHand", -600, 300, g.transform);
		RectTransform[] panels = new RectTransform[4];
		Image[][] images = new Image[4][];
		Text[] texts = new Text[4];
		for (int i = 0; i < 4; i++)
		{
			// Four panels of 280 by 400 are centred at x -450, -150, 150 and 450. Each has a back
			// image, an icon 60 to the left and a caption 150 below.
			GameObject panel = Build.Ui("PanelControl" + (i + 1), -450 + 300 * i, 0, 280, 400, g.transform);
			panels[i] = (RectTransform)panel.transform;
			images[i] = new[] { Build.Image("Button" + (i + 1) + "Back", 0, 0, panel.transform), Build.Image("Button" + (i + 1) + "Icon", -60, 0, panel.transform) };
			texts[i] = Build.Text("Button" + (i + 1) + "Text", 0, -150, panel.transform);
		}
		settings.panelControl1 = panels[0];
		settings.panelControl2 = panels[1];
		settings.panelControl3 = panels[2];
		settings.panelControl4 = panels[3];
		settings.imagesButton1 = images[0];
		settings.imagesButton2 = images[1];
		settings.imagesButton3 = images[2];
		settings.imagesButton4 = images[3];
		settings.textButton1 = texts[0];
		settings.textButton2 = texts[1];
		settings.textButton3 = texts[2];
		settings.textButton4 = texts[3];
		settings.toggleLow = Build.Toggle("ToggleLow", -200, -300, g.transform);
		settings.toggleMedium = Build.Toggle("ToggleMedium", 0, -300, g.transform);
		settings.toggleHigh = Build.Toggle("ToggleHigh", 200, -300, g.transform);
		Build.Ui("ButtonBack", 0, 0, 100, 100, g.transform);
	}

	static GameObject Menu(string name, Transform parent, string title)
	{
		// Every menu here is an 800 by 600 panel named NAME, with a NAMETitle text 200 above its
		// centre.
		GameObject menu = Build.Ui(name, 0, 0, 800, 600, parent, false);
		Build.Text(name + "Title", 0, 200, menu.transform, title);
		return menu;
	}

	static void Level()
	{
		Camera camera = Build.Camera(8);
		Build.Ground();
		Build.Border();
		HeroTank hero = Prefabs.Hero(Vector3.zero);
		// The follow script moves a rig to the hero; the camera stays 10 units above it.
		GameObject rig = Build.Obj("CameraRig", Vector3.zero);
		// Keeping world position leaves the camera where Build.Camera put it, so the rig carries
		// that offset as it follows.
		camera.transform.SetParent(rig.transform, true);
		rig.Add<CameraFollow>().playerToFollowTransform = hero.transform;
		// Renamed so that Find and State use EnemyTank instead of the name with the (Clone) suffix
		// that Instantiate adds.
		Object.Instantiate(Prefabs.spawnable["EnemyTank"], new Vector3(-8, 0, 12), Quaternion.identity).name = "EnemyTank";

		GameObject canvas = Build.Canvas();
		GameManager manager = Build.Obj("GameManager", Vector3.zero).Add<GameManager>();
		manager.prefabEffectDead = Prefabs.effectDead;
		manager.prefabEffectExplosionDamage = Prefabs.effectExplosionDamage;
		manager.prefabEffectNormalDamage = Prefabs.effectNormalDamage;
		manager.prefabStickmanRagdoll = Prefabs.ragdoll;
		manager.explode = Build.Clip("Explode");
		manager.healthBar = Build.Image("HealthBar", 0, 500, canvas.transform, 400, 40);
		manager.winMenu = Menu("WinMenu", canvas.transform, "Level complete");
		manager.gameOverMenu = Menu("GameOverMenu", canvas.transform, "Game over");
		Build.Obj("PreloadEffects", new Vector3(0, -5, 0)).Add<PreloadAndDestroy>();

		MenuInGame menu = Build.Obj("MenuInGame", Vector3.zero).Add<MenuInGame>();
		menu.pauseMenu = Menu("PauseMenu", canvas.transform, "Pause");
		// Four control layouts share one canvas, and MenuInGame holds each root. Only their attack
		// control differs: a tap button, a shooting joystick, an auto-shooting joystick or an
		// auto-aim area.
		menu.controlPadTap = ControlPad("ControlPadTap", canvas.transform, "AttackButton", false).gameObject;
		menu.controlPadTap.transform.Find("AttackButton").gameObject.Add<AttackButton>();
		menu.control2PadsNeedShoot = ControlPad("Control2PadsNeedShoot", canvas.transform, "AttackJoystick", true).gameObject;
		Joystick<AttackJoystick>(menu.control2PadsNeedShoot, "AttackJoystick");
		menu.control2PadsAutoShoot = ControlPad("Control2PadsAutoShoot", canvas.transform, "AttackJoystickAutoShoot", true).gameObject;
		Joystick<AttackJoystickAutoShoot>(menu.control2PadsAutoShoot, "AttackJoystickAutoShoot");
		menu.controlPadShootAutoAim = ControlPad("ControlPadShootAutoAim", canvas.transform, "AimAttack", false).gameObject;
		// This mask holds bits 0, Enemy and Wall, which mirrors the enemies' mask with Enemy in
		// place of Hero.
		menu.controlPadShootAutoAim.transform.Find("AimAttack").gameObject.Add<AimAttack>().maskEnemyTanksLayer = 1 << 0 | 1 << Layers.Enemy | 1 << Layers.Wall;
	}

	/// <summary>A touch pad: the movement joystick at the lower left and the attack control at the lower right.</summary>
	static Transform ControlPad(string name, Transform canvas, string attackName, bool attackIsJoystick)
	{
		// The pad covers the whole screen, and its two controls sit 710 to either side of centre
		// and 290 below it.
		GameObject pad = Build.Ui(name, 0, 0, Screen.width, Screen.height, canvas);
		Build.Pad("MoveJoystick", -710, -290, pad.transform, out Image knob).Add<MoveJoystick>().centerJoystick = knob;
		if (attackIsJoystick)
			Build.Pad(attackName, 710, -290, pad.transform, out knob);
		else
			Build.Ui(attackName, 710, -290, 200, 200, pad.transform).Add<EventTrigger>();
		return pad.transform;
	}

	static void Joystick<T>(GameObject pad, string name) where T : BaseJoystick
	{
		GameObject g = pad.transform.Find(name).gameObject;
		// Expects a child with the given name that has its own child named Knob. Otherwise Find
		// returns null and this line throws.
		g.Add<T>().centerJoystick = g.transform.Find("Knob").GetComponent<Image>();
	}

	static void PvPSceneDesert()
	{
		Camera camera = Build.Camera(8);
		camera.gameObject.Add<CameraFollow>();
		Build.Ground();
		Build.Border();
		GameManagerPVP manager = Build.Obj("GameManagerPVP", Vector3.zero).Add<GameManagerPVP>();
		manager.playerPrefab = Prefabs.playerTank;
		manager.bot = Prefabs.bot;
		// The two spawn points face each other 12 units apart, at x 6 and -6.
		manager.spawnPoints = new[]
		{
			Build.Obj("SpawnPoint0", new Vector3(6, 0, 0)).Add<SpawnPointPVP>(),
			Build.Obj("SpawnPoint1", new Vector3(-6, 0, 0)).Add<SpawnPointPVP>()
		};
		manager.prefabEffectDead = Prefabs.effectDead;
		manager.prefabEffectExplosionDamage = Prefabs.effectExplosionDamage;
		manager.prefabEffectNormalDamage = Prefabs.effectNormalDamage;
		manager.prefabStickmanRagdoll = Prefabs.ragdoll;
		manager.explode = Build.Clip("Explode");
	}

	static void MenuInGamePVP()
	{
		GameObject canvas = Build.Canvas("CanvasPVP");
		GameObject g = Build.Obj("InGameMenuPVP", Vector3.zero);
		g.Add<PhotonView>();
		InGameMenuPVP menu = g.Add<InGameMenuPVP>();
		GameObject pad = Build.Ui("ControlPadTap", 0, 0, Screen.width, Screen.height, canvas.transform);
		// Same layout as the campaign tap pad, but with the PvP joystick and attack scripts.
		Build.Pad("Joystick", -710, -290, pad.transform, out Image knob).Add<JoystickPVP>().centerJoystick = knob;
		Build.Ui("AttackButton", 710, -290, 200, 200, pad.transform).Add<AttackButtonPVP>();
		menu.controlPadTap = pad;
		menu.startPanel = Menu("StartPanel", canvas.transform, "Find a player");
		menu.pauseMenu = Menu("PauseMenu", canvas.transform, "Pause");
		menu.winMenu = Menu("WinMenu", canvas.transform, "You win");
		menu.requestTextWin = Build.Text("RequestTextWin", 0, -200, menu.winMenu.transform);
		menu.loseMenu = Menu("LoseMenu", canvas.transform, "You lose");
		menu.requestTextLose = Build.Text("RequestTextLose", 0, -200, menu.loseMenu.transform);
		// Both end screens get the same two 100 by 100 squares, 200 either side of centre.
		foreach (GameObject screen in new[] { menu.winMenu, menu.loseMenu })
		{
			Build.Ui("PromoMech", -200, -100, 100, 100, screen.transform);
			Build.Ui("PromoLoony", 200, -100, 100, 100, screen.transform);
		}
	}
}

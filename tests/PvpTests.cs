/*
 * xUnit tests that drive the online tank match through a Harness, which starts a scene and runs
 * text commands: frame steps, pointer presses, method calls, and a simulated remote player's
 * joins, moves, RPCs and leaves. Each test reads the results back from the scene and from the
 * Harness output log. Most tests either start with the MatchAgainstPlayer sequence or connect
 * alone and wait for the bot match. The frame counts assume 50 frames a second: 25 frames at 5
 * units a second moves a tank 2.5 units.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Online PvP, run through the example's command reader.</summary>
public class PvpTests
{
	/// <summary>This client creates the room, the other player joins it and shows their tank at spawn point 1.</summary>
	static readonly string[] MatchAgainstPlayer = { "call PhotonNetworkManager Connect", "frames 10", "remote join", "frames 10", "remote move PlayerTank -6 0 0", "frames 10" };
	/// <summary>
	/// Each of these shots costs the local tank one of its 3 health, as the health tests show; the
	/// last four numbers are an identity rotation.
	/// </summary>
	const string TheirShot = "remote rpc PlayerTank SendPlayersShot 2 0,0,0 -5.2,0.5,0 0,0,0,1";

	/// <summary>
	/// Single throws unless exactly one tank is owned locally, so call it only once both tanks
	/// exist.
	/// </summary>
	static HeroTankPVP Mine() => Object.FindObjectsOfType<HeroTankPVP>().Single(t => t.photonView.isMine);
	static HeroTankPVP Theirs() => Object.FindObjectsOfType<HeroTankPVP>().Single(t => !t.photonView.isMine);
	/// <summary>
	/// GameObject.Find returns only active objects, so this also reports false for objects that
	/// exist but are inactive.
	/// </summary>
	static bool Active(string name) => GameObject.Find(name) != null;

	[Fact]
	public void AloneTheRoomClosesAndTheBotMatchStartsWithTheTanksAtTheirSpawnPoints()
	{
		using Harness h = new Harness().Start("MainMenu", "call PhotonNetworkManager Connect", "frames 450");
		// After 450 frames with nobody joining, the room is still open; by frame 550 it has closed
		// and the bot match has started.
		Assert.True(PhotonNetwork.room.IsOpen);
		Assert.False(Active("GameManagerPVP"));

		h.Do("frames 100");
		Assert.False(PhotonNetwork.room.IsOpen);
		Assert.True(PhotonNetworkManager.instance.vsBot);
		Assert.True(Active("GameManagerPVP") && Active("InGameMenuPVP"));
		Assert.False(Active("MainMenu"));
		// Vector3 == in Unity compares approximately, so a small float drift still passes.
		Assert.True(Harness.Find("HeroTankPVP").transform.position == new Vector3(6, 0, 0));
		Assert.Equal(-6f, Harness.Find("Bot(Clone)").transform.position.x);

		// The first scene loaded again: its new manager goes, the match's manager stays.
		h.Do("load Boot", "frames 1");
		// Reloading Boot must leave exactly one manager, and that manager must still hold the
		// vsBot flag.
		Assert.Single(Object.FindObjectsOfType<PhotonNetworkManager>());
		Assert.True(PhotonNetworkManager.instance.vsBot);
	}

	[Fact]
	public void JoiningTheirRoomSpawnsAtPointOneWithInvertedControlAndTheCameraTurned()
	{
		using Harness h = new Harness().Start("MainMenu", "remote room", "call PhotonNetworkManager Connect", "frames 10");
		HeroTankPVP hero = Harness.Get<HeroTankPVP>("HeroTankPVP");
		Assert.False(PhotonNetwork.isMasterClient);
		Assert.True(hero.transform.position == new Vector3(-6, 0, 0));
		Assert.True(hero.invertedControl);
		Assert.Null(GameObject.Find("Bot(Clone)"));
		// Turned 180 degrees about Y: screen right is now world -Z; it follows at its own height.
		Assert.True(Camera.main.transform.right == new Vector3(0, 0, -1));
		Assert.Equal(10f, Camera.main.transform.position.y, 2);
		Assert.Same(hero, Harness.Get<JoystickPVP>("Joystick").heroTank);
		Assert.Same(hero, Harness.Get<AttackButtonPVP>("AttackButton").heroTank);

		// Dragging right moves the tank right on this turned screen: toward world -Z, 5 units a second.
		h.Do("pointer Joystick down 350 250", "frames 50", "pointer Joystick up 350 250", "frames 10");
		// 50 frames at 5 units a second moves the tank 5 units along -Z, while X stays at -6.
		Assert.Equal(-5f, hero.transform.position.z, 1);
		Assert.Equal(-6f, hero.transform.position.x, 1);

		// A press far right of the tank on screen fires toward world -Z as well.
		h.Do("pointer AttackButton down 1900 540", "frames 10");
		// With the camera turned, a press right of the tank on screen means a shell heading toward
		// world -Z.
		Assert.True(Object.FindObjectOfType<BulletPVP>().transform.position.z < -6);
	}

	[Fact]
	public void TheTankDrivesAndFiresAndTheOtherTankFollowsTheirPoseAndShot()
	{
		using Harness h = new Harness().Start("MainMenu", MatchAgainstPlayer);
		Transform mine = Mine().transform;
		h.Do("pointer Joystick down 350 250", "frames 25", "pointer Joystick up 350 250", "frames 25");
		// Half a second to screen right (world +Z) at 5 units a second, then it stops.
		Assert.Equal(2.5f, mine.position.z, 1);
		Assert.Equal(6f, mine.position.x, 1);

		// A press at the top middle of the screen aims up the screen, which is world -X for the
		// unturned camera.
		h.Do("pointer AttackButton down 960 1000", "frames 5");
		// The trailing space requires 1 as the first RPC argument, followed by more arguments.
		Assert.Contains("sent RPC SendPlayersShot to Others 1 ", h.Output);
		BulletPVP shot = Object.FindObjectOfType<BulletPVP>();
		Assert.True(shot.transform.position.x < 5, "fired up the screen, toward world -X");
		Assert.True(shot.trailHero.activeSelf);

		h.Do("remote move PlayerTank -6 0 3 90", "frames 5");
		Transform theirs = Theirs().transform;
		// After 5 frames the tank is only partway to z = 3, so the remote pose is eased in rather
		// than jumped to; 50 frames later it is there.
		Assert.InRange(theirs.position.z, 0.5f, 2.5f);
		h.Do("frames 50");
		Assert.Equal(3f, theirs.position.z, 2);
		Assert.Equal(90f, theirs.eulerAngles.y, 0);

		// The shot starts near their tank at x -6 and must show the enemy trail, not the hero's.
		h.Do("remote rpc PlayerTank SendPlayersShot 2 0,0,0 -5.2,0.5,3 0,0,0,1", "frames 1");
		Assert.Contains(Object.FindObjectsOfType<BulletPVP>(), b => b.trailEnemy.activeSelf && b.transform.position.x < -4);
	}

	[Fact]
	public void TheirHitsLowerHealthAndTheBarAndTheHerosDeathLoses()
	{
		using Harness h = new Harness().Start("MainMenu", MatchAgainstPlayer);
		Assert.False(PhotonNetworkManager.instance.vsBot);
		Assert.False(Active("Bot(Clone)"));
		HeroTankPVP mine = Mine();

		h.Do(TheirShot, "frames 150");
		// One shot and 150 frames later, health drops from 3 to 2, and the bar and the RPC both
		// carry 2/3, logged as 0.6666667.
		Assert.Equal(2, mine.countHealth);
		Assert.Equal(2 / 3f, mine.healthBar.fillAmount, 3);
		Assert.Contains("sent RPC UpdateHpBar to Others 0.6666667", h.Output);
		h.Do("remote rpc PlayerTank UpdateHpBar 0.5", "frames 1");
		Assert.Equal(0.5f, Theirs().healthBar.fillAmount);

		// At 1 health, two shells in the same step kill it once.
		h.Do(TheirShot, "frames 150", TheirShot, TheirShot, "frames 150");
		Assert.True(Active("LoseMenu"));
		Assert.False(Active("WinMenu"));
		Assert.Equal(1, Harness.Count(h.Output, "sent RPC SendPlayerDeath to Others"));
		// A destroyed Unity object converts to false.
		Assert.False(mine);
	}

	[Fact]
	public void AgainstTheBotNoHpBarIsSentAndTheBotsDeathWins()
	{
		// The bot is held where it spawned, in the hero's line of fire.
		using Harness h = new Harness().Start("MainMenu", "call PhotonNetworkManager Connect", "frames 520", "set EnemyTankPVP BaseEnemyTankPVP.moveForce 0");
		// Four presses 26 frames apart destroy the bot; the hero's health of 2 shows the bot hit
		// it once first.
		for (int i = 0; i < 4; i++) h.Do("pointer AttackButton down 960 1000", "frames 26");
		h.Do("frames 150");
		Assert.False(Active("Bot(Clone)"));
		Assert.True(Active("WinMenu"));
		HeroTankPVP hero = Harness.Get<HeroTankPVP>("HeroTankPVP");
		Assert.Equal(2, hero.countHealth);
		Assert.Equal(2 / 3f, hero.healthBar.fillAmount, 3);
		// In a bot match neither the bar update nor the death is sent over the network.
		Assert.DoesNotContain("UpdateHpBar", h.Output);
		Assert.DoesNotContain("SendPlayerDeath", h.Output);
	}

	[Fact]
	public void TheBotAimsButHoldsFireBehindAWallThenWandersAndFires()
	{
		using Harness h = new Harness().Start("MainMenu", "call PhotonNetworkManager Connect", "frames 510",
			"spawn Wall 0 -1", "spawn Wall 0 0", "spawn Wall 0 1", "frames 100");
		BaseEnemyTankPVP botTank = Harness.Get<BaseEnemyTankPVP>("EnemyTankPVP");
		Transform bot = botTank.transform;
		HeroTankPVP hero = Harness.Get<HeroTankPVP>("HeroTankPVP");
		Assert.Null(Object.FindObjectOfType<BulletPVP>());
		// Its turret, whose front is its -X, is turned to the hero along +X.
		Assert.InRange(botTank.tankTowerObject.transform.eulerAngles.y, 175f, 185f);

		int atSpeed = 0;
		// The loop's step runs after the body, so each velocity check reads the current frame
		// before one more frame is advanced.
		for (int i = 0; i < 400; i++, h.Do("frames 1"))
			if (Mathf.Abs(bot.GetComponent<Rigidbody>().velocity.magnitude - botTank.moveForce) < 0.01f) atSpeed++;
		Assert.True(atSpeed > 200, "it drives at moveForce most of the time, whatever its draw's length: " + atSpeed);
		Assert.True(Vector3.Distance(bot.position, new Vector3(-6, 0, 0)) > 2, "it wanders");
		Assert.True(hero.countHealth < 3, "it fires once it sees the hero");
	}

	[Fact]
	public void TheBotFiresAtAHeroThatAWallHalfHides()
	{
		// Held still, its ray to the hero's first check point meets the wall; the second reaches the hero.
		using Harness h = new Harness().Start("MainMenu", "call PhotonNetworkManager Connect", "frames 520",
			"set EnemyTankPVP BaseEnemyTankPVP.moveForce 0", "spawn Wall 3.5 0.6", "frames 100");
		// A positive playCount on the shot particle shows the bot fired past the wall at x 3.5, z
		// 0.6, in front of the hero at x 6.
		Assert.True(Harness.Get<BaseEnemyTankPVP>("EnemyTankPVP").shotAnimationParticle.playCount > 0);
	}

	[Fact]
	public void TheBotDrawsItsDirectionAgainWhenItsProbeMeetsAWall()
	{
		using Harness h = new Harness().Start("MainMenu", "call PhotonNetworkManager Connect");
		while (!Active("Bot(Clone)")) h.Do("frames 1");
		Rigidbody bot = Harness.Get<BaseEnemyTankPVP>("EnemyTankPVP").GetComponent<Rigidbody>();
		// Its first change draws a distance, then a direction, and a second direction on a wall.
		Random.InitState(3);
		Random.Range(0f, 1f);
		Vector2 first = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f)), second = new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		// Reseeding restores the sequence for the bot, so the test must make no other Random draw
		// before the bot makes its own.
		Random.InitState(3);
		// A drawn (x, y) maps to world (-y, 0, x); the wall goes 2.5 units along the first
		// direction so the probe meets it.
		Vector3 wall = bot.transform.position + new Vector3(-first.y, 0, first.x).normalized * 2.5f;
		// Invariant formatting keeps a dot as the decimal mark for the command reader.
		h.Do(System.FormattableString.Invariant($"spawn Wall {wall.x} {wall.z}"));
		for (int i = 0; i < 100 && bot.velocity == Vector3.zero; i++) h.Do("frames 1");
		// Once the bot moves, it must follow the second draw and not the first.
		Assert.True(new Vector3(-second.y, 0, second.x).normalized == bot.velocity.normalized);
		Assert.True(new Vector3(-first.y, 0, first.x).normalized != bot.velocity.normalized);
	}

	[Fact]
	public void MatchMenuPausesReplaysFindsTheNextPlayerAndTheirLeavingWins()
	{
		using Harness h = new Harness().Start("MainMenu", MatchAgainstPlayer);
		h.Do("call InGameMenuPVP Pause");
		Assert.True(Active("PauseMenu"));
		h.Do("call InGameMenuPVP Pause");
		Assert.False(Active("PauseMenu"));

		// A shot, then their death RPC, gives this client the win.
		h.Do(TheirShot, "frames 150", "remote rpc PlayerTank SendPlayerDeath", "frames 2");
		Assert.True(Active("WinMenu"));
		h.Do("call InGameMenuPVP ReplayRequest");
		Assert.Contains("sent RPC SendReplayRequest to Others 1", h.Output);
		Assert.Equal("Waiting for a response", Harness.Get<UnityEngine.UI.Text>("RequestTextWin").text);
		h.Do("remote rpc InGameMenuPVP SendReplayRequest 2");
		Assert.Equal("Other Player Send Replay Request", Harness.Get<UnityEngine.UI.Text>("RequestTextWin").text);
		// A request after theirs confirms the replay to everyone, which resets health to 3 and the
		// tank to its spawn point.
		h.Do("call InGameMenuPVP ReplayRequest", "frames 2");
		Assert.Contains("sent RPC ConfirmReplayRequest to All", h.Output);
		Assert.False(Active("WinMenu"));
		Assert.Equal(3, Mine().countHealth);
		Assert.True(Mine().transform.position == new Vector3(6, 0, 0));

		// NextPlayer moves to a new room with no tanks until someone joins.
		h.Do("call InGameMenuPVP NextPlayer", "frames 5");
		Assert.Equal("room2", PhotonNetwork.room.Name);
		Assert.Empty(Object.FindObjectsOfType<HeroTankPVP>());
		h.Do("remote join", "frames 10");
		Assert.Equal(2, PhotonNetwork.playerList.Length);
		Assert.True(Mine().transform.position == new Vector3(6, 0, 0));

		// The other player leaving awards the win and disconnects.
		h.Do("remote leave", "frames 3");
		Assert.True(Active("WinMenu"));
		Assert.False(PhotonNetwork.connected);
	}

	[Fact]
	public void DisconnectClearsTheTanksAndReconnectWaitsInANewRoomUntilExit()
	{
		using Harness h = new Harness().Start("MainMenu", MatchAgainstPlayer);
		h.Do("call InGameMenuPVP Disconnect", "frames 2");
		// PeerCreated means the connection is fully dropped.
		Assert.Equal(ClientState.PeerCreated, PhotonNetwork.connectionStateDetailed);
		Assert.Empty(Object.FindObjectsOfType<HeroTankPVP>());

		// A new connection long after the drop does not trip the watchdog.
		h.Do("frames 350", "call InGameMenuPVP Reconnect", "frames 100");
		Assert.Equal(ClientState.Joined, PhotonNetwork.connectionStateDetailed);
		Assert.Equal("room2", PhotonNetwork.room.Name);
		Assert.False(Active("MainMenu"));

		// The search still waits when the player leaves for the main menu.
		h.Do("call InGameMenuPVP ExitToMainMenu", "frames 600");
		Assert.True(Active("MainMenu"));
		Assert.False(Active("GameManagerPVP"));
	}

	[Fact]
	public void WithoutAcksForOverFiveSecondsTheGameExitsToTheMainMenu()
	{
		using Harness h = new Harness().Start("MainMenu", MatchAgainstPlayer);
		// 245 frames is 4.9 seconds, so the game is still running.
		h.Do("network drop", "frames 245");
		Assert.True(Active("InGameMenuPVP"));
		Assert.True(PhotonNetwork.connected);

		// At 260 frames, 5.2 seconds, the game has exited to the menu and disconnected.
		h.Do("frames 15");
		Assert.True(Active("MainMenu"));
		Assert.False(Active("InGameMenuPVP"));
		Assert.False(PhotonNetwork.connected);

		h.Do("call PhotonNetworkManager Connect", "frames 10");
		Assert.True(PhotonNetwork.connected);
		// A later Connect must work, and no exception may appear in the log.
		Assert.DoesNotContain("Exception", h.Output);
	}
}

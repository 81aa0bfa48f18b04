/*
 * Drives the Level scene through the harness's text commands (platform, axis, pointer, click,
 * spawn, set, call, load, frames) and then checks positions, aims, shot counts, health and which
 * objects exist. Each test opens its own Harness in a using block, so each one gets a fresh save
 * folder and its own captured output. Screen points come from Camera.main.WorldToScreenPoint, so
 * clicks land on chosen world spots. Shots are counted through the stub ParticleSystem.playCount
 * and through the "sound" lines on the captured output. With timeScale 1 each frame is 0.02 s, so
 * "frames 50" is one second.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The campaign level, run in the scene Level through the example's commands.</summary>
public class LevelTests
{
	/// <summary>COMMAND X Y at the screen point of a world position.</summary>
	static string At(string command, Vector3 world)
	{
		// InvariantCulture keeps a '.' as the decimal sign whatever the current culture, so a
		// point comes out as, for example, "click 1040.5 220" and the space-separated command
		// stays parseable.
		Vector3 s = Camera.main.WorldToScreenPoint(world);
		return string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", command, s.x, s.y);
	}

	/// <summary>
	/// The stub ParticleSystem counts every Play, so each hero shot adds exactly one here.
	/// </summary>
	static int HeroShots() => Harness.Get<HeroTank>("Hero").shotAnimationParticle.playCount;

	/// <summary>
	/// Only the BulletHero layer counts, so enemy shells in flight do not change the result.
	/// </summary>
	static Bullet[] HeroBullets() => Object.FindObjectsOfType<Bullet>().Where(b => b.gameObject.layer == LayerMask.NameToLayer("BulletHero")).ToArray();

	/// <summary>The turret's front (its local -X) on the ground plane.</summary>
	static Vector3 TurretFront() => -Harness.Get<HeroTank>("Hero").tankTowerObject.transform.right;

	/// <summary>
	/// Plain Euclidean distance, strictly below the tolerance.
	/// </summary>
	static bool Near(Vector3 a, Vector3 b, float tolerance) => Vector3.Distance(a, b) < tolerance;

	[Fact]
	public void ArrowsAndTheMovePadDriveTheHero()
	{
		// Horizontal 1 for 50 frames (1 s) is expected to carry the hero about 5 units along +Z,
		// and the hull's local -X is its front.
		using (Harness h = new Harness().Start("Level", "platform WindowsEditor", "axis Horizontal 1", "frames 50"))
		{
			Transform hero = Harness.Find("Hero").transform;
			Assert.True(Near(hero.position, new Vector3(0, 0, 5), 0.2f), hero.position.ToString());
			Assert.True(Near(-hero.right, Vector3.forward, 0.01f), "the hull's front turns to +Z");
			// Stopped at the east wall, the hull turns into it and then slides along it.
			h.Do("frames 200", "axis Vertical 1", "frames 60");
			// Vertical +1 drives toward -X, so with Horizontal still at 1 the hero ends at x -6
			// while the wall holds it at z 19.5.
			Assert.True(Near(hero.position, new Vector3(-6, 0, 19.5f), 0.2f), hero.position.ToString());
		}
		// A 100 px drag to the right gives the same 5 units along +Z as the full Horizontal axis,
		// so 100 px counts as full deflection.
		using (Harness h = new Harness().Start("Level", "pointer MoveJoystick down 250 250", "pointer MoveJoystick drag 350 250", "frames 50"))
		{
			Transform hero = Harness.Find("Hero").transform;
			Assert.True(Near(hero.position, new Vector3(0, 0, 5), 0.2f), hero.position.ToString());
			Assert.True(Near(-hero.right, Vector3.forward, 0.01f));
			h.Do("pointer MoveJoystick up 350 250", "frames 25");
			Assert.True(Near(hero.position, new Vector3(0, 0, 5), 0.2f), "the release stops the hero");
			// After the release the knob is back at the press point (250, 250), not at the last
			// drag point.
			Assert.Equal(new Vector3(250, 250, 0), Harness.Find("MoveJoystick").transform.Find("Knob").position);
		}
	}

	[Fact]
	public void ClickTurnsTheTurretFiresAndHitsTheEnemy()
	{
		using Harness h = new Harness().Start("Level", "platform WindowsEditor", "spawn TutorialTarget 4 -6", "frames 1");
		// Spawned copies carry the "(Clone)" suffix. toTarget treats the hero as standing at the
		// origin: for (4, 0, -6) it is about (0.555, 0, -0.832).
		BaseTank target = Harness.Get<BaseTank>("TutorialTarget(Clone)");
		Vector3 toTarget = target.transform.position.normalized;
		h.Do(At("click", target.transform.position), "frames 1");
		// Within one frame of the click the turret already faces the target, so the turn is
		// immediate rather than gradual.
		Assert.True(Near(TurretFront(), toTarget, 0.02f), TurretFront().ToString());
		Assert.Contains("sound Shot", h.Output);
		// The recoil pushes the turret back, away from the target.
		h.Do("frames 1");
		// The tower's rest local position is (0, 0.5, 0), so a dot product below -0.05 means the
		// tower moved at least 0.05 units away from the target.
		Vector3 kick = Harness.Get<HeroTank>("Hero").tankTowerObject.transform.localPosition - new Vector3(0, 0.5f, 0);
		Assert.True(Vector3.Dot(kick, toTarget) < -0.05f, kick.ToString());
		h.Do("frames 75");
		// The target starts with 3 health, so one shell costs one point within 75 frames (1.5 s).
		Assert.Equal(2, target.countHealth);
	}

	[Fact]
	public void TheFourTouchControlTypesAimAndFire()
	{
		// PadTap saved before the level starts: a tap on AttackButton aims at the tap and fires.
		using Harness h = new Harness().Start("Level", "call OthersManager SetTypeControl PadTap", "load Level", "frames 1");
		Assert.Null(GameObject.Find("ControlPadShootAutoAim"));
		Vector3 hero = Camera.main.WorldToScreenPoint(Vector3.zero);
		h.Do("pointer AttackButton down 1670 250", "frames 1");
		Assert.Equal(1, HeroShots());
		// Screen +x maps to world +Z and screen +y maps to world -X. With the hero at the screen
		// centre (960, 540), the tap at (1670, 250) gives (290, 0, 710), which normalizes to about
		// (0.378, 0, 0.926).
		Assert.True(Near(TurretFront(), new Vector3(hero.y - 250, 0, 1670 - hero.x).normalized, 0.02f), TurretFront().ToString());

		// 2PadsNeedShoot: a drag aims without firing, a tap fires where it aims.
		h.Do("call OthersManager SetTypeControl 2PadsNeedShoot", "call MenuInGame ShowTypeControl", "frames 25",
			"pointer AttackJoystick down 1670 250", "pointer AttackJoystick drag 1670 350", "pointer AttackJoystick up 1670 350", "frames 1");
		Assert.Null(GameObject.Find("ControlPadTap"));
		// A drag 100 px up aims along -X.
		Assert.True(Near(TurretFront(), new Vector3(-1, 0, 0), 0.02f), TurretFront().ToString());
		// The drag only aims, so the count is still one.
		Assert.Equal(1, HeroShots());
		h.Do("pointer AttackJoystick down 1670 250", "pointer AttackJoystick up 1670 250", "frames 1");
		// Down and up at one point fire without changing the aim, so the turret keeps the -X set
		// by the earlier drag.
		Assert.Equal(2, HeroShots());
		Assert.True(Near(TurretFront(), new Vector3(-1, 0, 0), 0.02f));

		// 2PadsAutoShoot: fires every 0.5 s while held, aiming where it is dragged.
		h.Do("call OthersManager SetTypeControl 2PadsAutoShoot", "call MenuInGame ShowTypeControl", "frames 25",
			"pointer AttackJoystickAutoShoot down 1670 250", "pointer AttackJoystickAutoShoot drag 1770 250", "frames 76",
			"pointer AttackJoystickAutoShoot up 1770 250", "frames 50");
		// The count goes from 2 to 5: three shots during the 76 held frames (1.52 s) at 0.5 s
		// apart, and none in the 50 frames after the release.
		Assert.Equal(5, HeroShots());
		Assert.True(Near(TurretFront(), Vector3.forward, 0.02f), TurretFront().ToString());

		// PadShootAutoAim: aims at the nearest visible enemy and the press fires at it.
		h.Do("call OthersManager SetTypeControl PadShootAutoAim", "call MenuInGame ShowTypeControl", "spawn TutorialTarget 3 -4", "frames 2",
			"pointer AimAttack down 1670 250", "frames 1");
		Assert.Equal(6, HeroShots());
		// The target spawned at x 3, z -4 is 5 units away, so the aim is (3, 0, -4) / 5 = (0.6, 0,
		// -0.8).
		Assert.True(Near(TurretFront(), new Vector3(0.6f, 0, -0.8f), 0.02f), TurretFront().ToString());
	}

	[Fact]
	public void LeftHandedPadsTradeSidesAndWorkAsOnTheRight()
	{
		using Harness h = new Harness().Start("Level", "call OthersManager UseControlLeftHand true", "call OthersManager SetTypeControl 2PadsNeedShoot", "load Level", "frames 1",
			"pointer MoveJoystick down 1670 250", "pointer MoveJoystick drag 1570 250", "frames 20", "pointer MoveJoystick up 1570 250",
			"pointer AttackJoystick down 250 250", "pointer AttackJoystick drag 250 350", "frames 1");
		Transform hero = Harness.Find("Hero").transform;
		// On the left-handed layout the move pad sits on the right. A 100 px drag to the left for
		// 20 frames (0.4 s) moves about 2 units along -Z.
		Assert.True(Near(hero.position, new Vector3(0, 0, -2), 0.2f), "a drag to the left drives left: " + hero.position);
		Assert.True(Near(TurretFront(), new Vector3(-1, 0, 0), 0.02f), "a push up aims up: " + TurretFront());

		// Back to the right hand in the level's own Settings: the pads trade sides again.
		h.Do("pointer AttackJoystick up 250 350", "call MenuInGame ClickPause", "load Settings additive", "set ToggleLeftHand Toggle.isOn false",
			"call Settings ClickUseLeftHanded", "call Settings ClickClose", "frames 1", "pointer MoveJoystick down 250 250", "pointer MoveJoystick drag 350 250", "frames 20");
		// The drag to the right for 20 frames brings the hero from z -2 back by 2 units, to the
		// origin.
		Assert.True(Near(hero.position, Vector3.zero, 0.2f), hero.position.ToString());
		// During a drag the knob follows the pointer, unlike after the release checked above.
		Assert.Equal(new Vector3(350, 250, 0), Harness.Find("MoveJoystick").transform.Find("Knob").position);
	}

	[Fact]
	public void HeroWeaponsFollowTypeBullet()
	{
		// Screen point (960, 0) is 540 px below the centre, which maps to world +X, so the shell
		// heads for the wall at x 12.
		using (Harness h = new Harness().Start("Level", "platform WindowsEditor", "click 960 0", "frames 150"))
		{
			Bullet shell = Assert.Single(HeroBullets());
			Assert.True(shell.GetComponent<Rigidbody>().velocity.x < -5, "OneBounce comes back off the wall at x 12");
			h.Do("frames 250");
			// 250 more frames (5 s) leave no hero bullet in flight.
			Assert.Empty(HeroBullets());
		}
		using (Harness h = new Harness().Start("Level", "platform WindowsEditor", "set Hero HeroTank.typeBullet Triple", "click 960 0", "frames 1"))
		{
			// Bullets fly along their +X: the gun points at +X (yaw 0), the three spread by 5 degrees.
			double[] yaws = HeroBullets().Select(b => System.Math.Round((b.transform.eulerAngles.y + 180) % 360 - 180)).OrderBy(y => y).ToArray();
			// The yaws are folded into -180..180 and rounded: for example 355 becomes (535 % 360)
			// - 180 = -5.
			Assert.Equal(new double[] { -5, 0, 5 }, yaws);
		}
		using (Harness h = new Harness().Start("Level", "platform WindowsEditor", "set Hero HeroTank.typeBullet Curve", "spawn TutorialTarget 6 0", "frames 1"))
		{
			h.Do(At("click", new Vector3(6, 0, 0)), "frames 30");
			// 30 frames (0.6 s) after the click the curved shell is above y 3.
			Assert.True(Harness.Find("BulletCurve(Clone)").transform.position.y > 3, "the shell flies an arc");
			h.Do("frames 40");
			// After 70 frames in all, the explosion lies within 0.6 of the clicked spot, raised to
			// y 0.5.
			Assert.True(Near(Harness.Find("Explosion(Clone)").transform.position, new Vector3(6, 0.5f, 0), 0.6f));
			Assert.True(Harness.Get<BaseTank>("TutorialTarget(Clone)").countHealth < 3);
		}
		using (Harness h = new Harness().Start("Level", "platform WindowsEditor", "set Hero HeroTank.typeBullet MineCurve", "spawn TutorialTarget 6 1.5", "frames 1"))
		{
			h.Do(At("click", new Vector3(6, 0, 0)), "frames 100");
			// The mine lands near the clicked spot while the target stands 1.5 units away along z.
			// After 100 frames it has not harmed the target (health still 3).
			Assert.True(Near(Harness.Find("Mine(Clone)").transform.position, new Vector3(6, 0.1f, 0), 0.6f));
			Assert.Equal(3, Harness.Get<BaseTank>("TutorialTarget(Clone)").countHealth);
			h.Do("frames 230");
			Assert.Null(GameObject.Find("Mine(Clone)"));
			Assert.NotNull(GameObject.Find("Explosion(Clone)"));
			// 230 more frames (4.6 s) remove the mine and leave an explosion, and the target loses
			// one point.
			Assert.Equal(2, Harness.Get<BaseTank>("TutorialTarget(Clone)").countHealth);
		}
		using (Harness h = new Harness().Start("Level", "platform WindowsEditor", "set Hero HeroTank.typeBullet MineCurve", "frames 1"))
		{
			// The hero's own mine spares the hero's side, with the hero driven to 1.8 from it.
			HeroTank hero = Harness.Get<HeroTank>("Hero");
			int health = hero.countHealth;
			// Vertical -1 for 10 frames (0.2 s) drives the hero about 1 unit along +X, which
			// leaves the mine at x 2.8 about 1.8 units ahead.
			h.Do(At("click", new Vector3(2.8f, 0, 0)), "frames 50", "axis Vertical -1", "frames 10", "axis Vertical 0");
			for (int i = 0; i < 400 && !GameObject.Find("Explosion(Clone)"); i++)
			{
				// Health is taken before each frame, so once the explosion appears it holds the
				// value from before the blast frame. The extra frame below then lets any damage
				// land.
				health = hero.countHealth;
				h.Do("frames 1");
			}
			h.Do("frames 1");
			// Both values are rounded to one decimal place before they are compared.
			Assert.Equal(1.8f, Harness.Find("Explosion(Clone)").transform.position.x - hero.transform.position.x, 1);
			Assert.Equal(health, hero.countHealth);
		}
		using (Harness h = new Harness().Start("Level", "platform WindowsEditor", "set Hero HeroTank.typeBullet Power", "spawn TutorialTarget 3 0", "spawn TutorialTarget 6 0", "click 960 0", "frames 100"))
		{
			// The Power shell fired along +X passes the target at x 3 and still hits the one at x
			// 6: each target drops from 3 to 2.
			Assert.All(Object.FindObjectsOfType<TutorialTarget>(), t => Assert.Equal(2, t.countHealth));
			h.Do("frames 50");
			Assert.Empty(HeroBullets());
		}
	}

	[Fact]
	public void EnemiesWanderAndFireAsTheirClassSays()
	{
		using Harness h = new Harness().Start("Level", "set LevelProgressManager LevelProgressManager.isDoubleHealth true", "load Level",
			"spawn EnemyTank1 6 -12", "spawn EnemyTank2 8 14", "spawn EnemyTank3 -8 -14", "spawn Turel 10 -17", "spawn TutorialTarget 10 17", "frames 1");
		// "EnemyTank" is the one the level already places, and the rest are the five spawned
		// copies, so the enemy list counts 6.
		string[] names = { "EnemyTank", "EnemyTank1(Clone)", "EnemyTank2(Clone)", "EnemyTank3(Clone)", "Turel(Clone)", "TutorialTarget(Clone)" };
		BaseTank[] tanks = names.Select(n => Harness.Get<BaseTank>(n)).ToArray();
		Vector3[] start = tanks.Select(t => t.transform.position).ToArray();
		Assert.Equal(6, GameManager.instance.enemies.Count);

		BulletTarget homing = null;
		// The loop waits up to 200 frames (4 s) for the first homing bullet; a missing object
		// tests false.
		for (int i = 0; i < 200 && !homing; i++)
		{
			h.Do("frames 1");
			homing = Object.FindObjectOfType<BulletTarget>();
		}
		Assert.NotNull(homing);
		// The hero drives off; the homing bullet turns after it.
		h.Do("platform WindowsEditor", "axis Vertical -1", "frames 25");
		Vector3 before = homing.transform.position;
		h.Do("frames 1");
		Vector3 step = homing.transform.position - before, toHero = Harness.Find("Hero").transform.position - before;
		// The bullet's one-frame step and the flat direction to the hero must agree to within
		// 0.01.
		Assert.True(Near(step.normalized, new Vector3(toHero.x, 0, toHero.z).normalized, 0.01f), step + " " + toHero);
		h.Do("axis Vertical 0", "frames 150");

		// Only the four tanks are checked; the turret and the target are not.
		for (int i = 0; i < 4; i++) Assert.True(Vector3.Distance(tanks[i].transform.position, start[i]) > 1, names[i] + " wanders");
		int volley = tanks[3].shotAnimationParticle.playCount;
		Assert.True(volley >= 3 && volley % 3 == 0, "EnemyTank3 fires three shells at once: " + volley);
		Turel turel = (Turel)tanks[4];
		int first = turel.shotAnimationParticle.playCount, second = turel.shotAnimationParticle2.playCount;
		// The second barrel never fires more often than the first, and at most one shot behind it.
		Assert.True(second >= 1 && (first == second || first == second + 1), "the barrels alternate: " + first + ", " + second);
	}

	[Fact]
	public void EnemiesFireAtAHeroThatAWallHalfHides()
	{
		// Each ray to the hero's first check point meets a wall; the second reaches the hero.
		using Harness h = new Harness().Start("Level", "spawn Turel -6 0", "spawn EnemyTank 6 0", "set EnemyTank(Clone) EnemyTank.moveForce 0",
			"spawn Wall -2.5 0.6", "spawn Wall 2.5 0.6", "frames 110");
		// The enemies stay put (the tank's moveForce is set to 0) with the walls between them and
		// the hero. In 110 frames (2.2 s) each fires exactly once.
		Assert.All(new[] { "Turel(Clone)", "EnemyTank(Clone)" }, n => Assert.Equal(1, Harness.Get<BaseTank>(n).shotAnimationParticle.playCount));
	}

	[Fact]
	public void TheLastEnemysDeathWinsTheLevel()
	{
		using Harness h = new Harness().Start("Level", "frames 1");
		// Up to 40 rounds of a tap and 25 frames (0.5 s), that is at most 20 s, before the win
		// menu must show.
		for (int i = 0; i < 40 && !GameObject.Find("WinMenu"); i++) h.Do("pointer AimAttack down 1670 250", "frames 25");
		Assert.NotNull(GameObject.Find("WinMenu"));
		Assert.Null(GameObject.Find("EnemyTank"));
		Assert.Empty(GameManager.instance.enemies);
		Assert.Contains("sound Hit", h.Output);
		// Exactly one "sound Win" line.
		Assert.Equal(1, Harness.Count(h.Output, "sound Win"));
		Assert.NotNull(Harness.Find("Hero"));
		Assert.Null(GameObject.Find("GameOverMenu"));
	}

	[Fact]
	public void HeroWithDoubleHealthDiesAndTheGameIsOver()
	{
		using Harness h = new Harness().Start("Level", "set LevelProgressManager LevelProgressManager.isDoubleHealth true", "load Level", "frames 1");
		HeroTank hero = Harness.Get<HeroTank>("Hero");
		// With double health the hero starts at 6.
		Assert.Equal(6, hero.countHealth);
		for (int i = 0; i < 1000 && hero.countHealth == 6; i++) h.Do("frames 1");
		Assert.Equal(5, hero.countHealth);
		// One hit leaves 5 of 6, so the bar reads 0.833 to three decimals.
		Assert.Equal(5 / 6f, Harness.Get<UnityEngine.UI.Image>("HealthBar").fillAmount, 3);
		Assert.NotNull(GameObject.Find("EffectNormalDamage(Clone)"));
		// Up to 2000 frames (40 s) until the hero is destroyed; a destroyed object tests false.
		for (int i = 0; i < 2000 && hero; i++) h.Do("frames 1");
		Assert.False(hero);
		Assert.Equal(0, Harness.Get<UnityEngine.UI.Image>("HealthBar").fillAmount);
		Assert.NotNull(GameObject.Find("EffectDead(Clone)"));
		Assert.True(Near(Harness.Find("StickmanRagdoll(Clone)").transform.position, new Vector3(0, 1, 0), 0.5f));
		// The game-over menu does not appear at death, only within the next 50 frames (1 s).
		Assert.Null(GameObject.Find("GameOverMenu"));
		h.Do("frames 50");
		Assert.NotNull(GameObject.Find("GameOverMenu"));
		Assert.Contains("sound GameOver", h.Output);
	}

	[Fact]
	public void LevelPiecesReactToShotsAndTheHero()
	{
		using Harness h = new Harness().Start("Level", "platform WindowsEditor", "spawn Barrel 6 -6", "spawn Barrel 6 -7.5", "spawn TileDestroy -4 -6",
			"spawn GateButton 3 0", "spawn Teleports 7 0", "spawn TileElement -8 -15", "frames 1");
		Assert.NotNull(GameObject.Find("PreloadEffects"));
		h.Do(At("click", new Vector3(6, 0.5f, -6)), "frames 75");
		Assert.Null(GameObject.Find("Barrel(Clone)"));
		// Clicking one barrel leaves two explosions, so the barrel 1.5 units away goes up as well.
		Assert.Equal(2, Object.FindObjectsOfType<Explosion>().Length);

		Collider tile = Harness.Get<Collider>("TileDestroy(Clone)");
		h.Do(At("click", new Vector3(-4, 0.5f, -6)), "frames 60");
		Assert.True(tile.enabled, "one hit only chips the wall");
		h.Do(At("click", new Vector3(-4, 0.5f, -6)), "frames 60");
		// The second hit disables the tile's collider, and all the child rigidbodies become
		// non-kinematic.
		Assert.False(tile.enabled);
		Assert.All(tile.GetComponentsInChildren<Rigidbody>(), r => Assert.False(r.isKinematic));
		Assert.Null(GameObject.Find("PreloadEffects"));

		h.Do("axis Vertical -1", "frames 30");
		// Driving along +X toward the gate button at x 3 removes the gate within 30 frames (0.6
		// s).
		Assert.Null(GameObject.Find("Gate"));
		h.Do("frames 40", "axis Vertical 0");
		Vector3 hero = Harness.Find("Hero").transform.position;
		// 40 frames later the hero stands past x 7 with z exactly 6.
		Assert.True(hero.x > 7 && System.Math.Abs(hero.z - 6) < 0.01f, "the teleport pair moved the hero: " + hero);
		Assert.Empty(Object.FindObjectsOfType<Explosion>());

		Transform element = Harness.Find("TileElement(Clone)").transform;
		h.Do("call TileElement(Clone) RefreshView");
		TileElement tiles = element.GetComponent<TileElement>();
		string tileName = "Tile" + tiles.currentIndex + "(Clone)";
		// After RefreshView the element has exactly two children: Marker and the tile picked by
		// currentIndex.
		Assert.Equal(new[] { "Marker", tileName }, element.Cast<Transform>().Select(t => t.name));
		h.Do("call TileElement(Clone) RefreshWithIndex");
		// A second refresh replaces the tile rather than adding another one, and the new tile sits
		// at the element's own position.
		Assert.Equal(new[] { "Marker", tileName }, element.Cast<Transform>().Select(t => t.name));
		Assert.Equal(element.position, element.GetChild(1).position);
	}

	[Fact]
	public void TheCameraFollowsTheHero()
	{
		using Harness h = new Harness().Start("Level", "platform WindowsEditor", "axis Horizontal 1", "axis Vertical 1", "frames 50", "axis Horizontal 0", "axis Vertical 0", "frames 50");
		Vector3 hero = Harness.Find("Hero").transform.position;
		Vector3 camera = Camera.main.transform.position;
		// The camera sits 10 units straight above the hero.
		Assert.True(Near(camera, hero + new Vector3(0, 10, 0), 0.05f), camera + " " + hero);
		Vector3 screen = Camera.main.WorldToScreenPoint(hero);
		// The hero shows within 3 px of the screen centre (960, 540).
		Assert.True(Near(new Vector3(screen.x, screen.y, 0), new Vector3(960, 540, 0), 3), screen.ToString());
	}

	[Fact]
	public void PauseStopsTheLevelAndASecondClickResumesIt()
	{
		using Harness h = new Harness().Start("Level", "platform WindowsEditor", "axis Horizontal 1", "frames 25", "call MenuInGame ClickPause");
		// The stub's deltaTime is 0.02 × timeScale, so from here on every frame advances 0 s.
		Assert.Equal(0, Time.timeScale);
		Assert.NotNull(GameObject.Find("PauseMenu"));
		Transform[] moving = { Harness.Find("Hero").transform, Harness.Find("EnemyTank").transform };
		Vector3[] before = moving.Select(t => t.position).ToArray();
		h.Do("frames 100");
		// After 100 paused frames nothing has moved.
		Assert.Equal(before, moving.Select(t => t.position));
		h.Do("call MenuInGame ClickPause", "frames 25");
		Assert.Equal(1, Time.timeScale);
		Assert.Null(GameObject.Find("PauseMenu"));
		// Horizontal is still 1, so 25 frames (0.5 s) after the resume the hero moves more than 2
		// units along +Z.
		Assert.True(moving[0].position.z > before[0].z + 2);
	}

	[Fact]
	public void ATankHitBySeveralShellsInOneFrameDiesOnce()
	{
		using Harness h = new Harness().Start("Level", "platform WindowsEditor", "set Hero HeroTank.typeBullet Triple", "spawn TutorialTarget 3 0",
			"set TutorialTarget(Clone) TutorialTarget.countHealth 2", "frames 1", "click 960 0", "frames 30");
		// The three shells are fired at a target 3 units away with 2 health. It must die once: one
		// ragdoll, one explosion sound, and only the level's own EnemyTank left in the list.
		Assert.Null(GameObject.Find("TutorialTarget(Clone)"));
		Assert.Single(Object.FindObjectsOfType<StickmanRagdoll>());
		Assert.Equal(1, Harness.Count(h.Output, "sound Explosion"));
		Assert.Single(GameManager.instance.enemies);
	}
}

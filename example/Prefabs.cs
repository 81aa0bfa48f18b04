/*
 * Builds the prefabs in code, in an order set by their references to each other. The effects and
 * the explosion come first, because the mine, the curve bullet and the barrel hold the explosion.
 * The mine is built before the mine-laying bullet, and the shells before the tanks that fire them.
 * The PvP bullet is built before the PvP tanks. Results are kept in static fields for the scene
 * builders, and the ones the spawn command can place are entered by name in spawnable. Tank and
 * Hero are public so that a scene can build a tank directly.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs, built in code as plainly as the scripts allow: bullets, effects, tanks and level
/// pieces. `spawn NAME X Z` places the ones listed in `spawnable`.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Maps a name to a prefab for the spawn command. Enemy, EnemyTanks and LevelPieces fill it.
	/// </summary>
	public static readonly Dictionary<string, GameObject> spawnable = new Dictionary<string, GameObject>();
	public static GameObject effectDead, effectExplosionDamage, effectNormalDamage, explosion, mine, playerTank, bot;
	public static StickmanRagdoll ragdoll;
	public static BaseBullet bullet, bulletTriple, bulletCurve, bulletMineCurve, bulletPower, bulletTarget;
	public static BulletPVP bulletPVP;

	/// <summary>
	/// Holds layer bits 0, Hero and Wall but no Enemy bit. Enemy tanks get it as maskWithoutEnemy.
	/// </summary>
	const int MaskWithoutEnemy = 1 << 0 | 1 << Layers.Hero | 1 << Layers.Wall;

	public static void Create()
	{
		// Cleared first so that a second Create does not keep entries from an earlier run.
		spawnable.Clear();
		effectDead = Effect("EffectDead");
		effectExplosionDamage = Effect("EffectExplosionDamage");
		effectNormalDamage = Effect("EffectNormalDamage");

		GameObject e = Build.Obj("Explosion", new Vector3(0, 0.5f, 0));
		e.Add<ParticleSystem>();
		e.Add<Explosion>();
		e.Add<ParticleDestoy>();
		explosion = Build.Prefab(e);

		GameObject m = Build.Obj("Mine", new Vector3(0, 0.1f, 0));
		m.Add<Mine>().explosionPrefab = explosion;
		mine = Build.Prefab(m);

		GameObject r = Build.Obj("StickmanRagdoll", Vector3.zero);
		ragdoll = r.Add<StickmanRagdoll>();
		foreach (string part in new[] { "Body", "Head", "ArmLeft", "ArmRight" })
			Build.Obj(part, Vector3.zero, r.transform).Add<Rigidbody>();
		// The ragdoll prefab is reached through the component kept in ragdoll, so the return value
		// here is not stored.
		Build.Prefab(r);

		bullet = Bullet<Bullet>("Bullet");
		bulletTriple = Bullet<Bullet>("BulletTriple");
		bulletPower = Bullet<BulletPower>("BulletPower");
		((BulletPower)bulletPower).countContactWithWalls = 0;
		bulletTarget = Bullet<BulletTarget>("BulletTarget");
		BulletCurve curve = Bullet<BulletCurve>("BulletCurve");
		curve.explosionPrefab = explosion;
		bulletCurve = curve;
		BulletCurveMine mineCurve = Bullet<BulletCurveMine>("BulletMineCurve");
		mineCurve.minePrefab = mine;
		bulletMineCurve = mineCurve;

		EnemyTanks();
		LevelPieces();
		Pvp();
	}

	static GameObject Effect(string name)
	{
		GameObject g = Build.Obj(name, new Vector3(0, 0.5f, 0));
		g.Add<ParticleSystem>();
		return Build.Prefab(g);
	}

	static GameObject BulletBody(string name, out GameObject trailHero, out GameObject trailEnemy, out Transform view)
	{
		// Every shell body, campaign or PvP, gets the Bullet tag, a rigidbody and a 0.15 radius
		// sphere collider. It also gets three children: the two trails and a View transform, which
		// becomes rotateView.
		GameObject g = Build.Obj(name, Vector3.zero, null, "Bullet");
		g.Add<Rigidbody>();
		g.Add<SphereCollider>().radius = 0.15f;
		trailHero = Build.Obj("TrailHero", Vector3.zero, g.transform);
		trailEnemy = Build.Obj("TrailEnemy", Vector3.zero, g.transform);
		view = Build.Obj("View", Vector3.zero, g.transform).transform;
		return g;
	}

	static T Bullet<T>(string name) where T : BaseBullet
	{
		GameObject g = BulletBody(name, out GameObject trailHero, out GameObject trailEnemy, out Transform view);
		T b = g.Add<T>();
		b.trailHero = trailHero;
		b.trailEnemy = trailEnemy;
		b.rotateView = view;
		// This is true for BulletCurve and any type derived from it, and false for every other
		// shell.
		b.isExplosionDamage = b is BulletCurve;
		Build.Prefab(g);
		return b;
	}

	/// <summary>A campaign tank; its turret's front is its -X, hence addedAngle 180.</summary>
	public static T Tank<T>(string name, Vector3 position, string tag, int layer, BaseBullet shell) where T : BaseTank
	{
		GameObject g = Build.Tank(name, position, tag, layer, out GameObject tower, out Transform spawner);
		T tank = g.Add<T>();
		tank.tankTowerObject = tower;
		tank.spawnerBulletTransform = spawner;
		tank.bulletPrefab = shell;
		tank.addedAngle = 180;
		tank.startAngleTowerObject = 180;
		// The tag alone decides this, so only a tank tagged Hero counts as the hero.
		tank.isHero = tag == "Hero";
		tank.shotAnimationParticle = Build.Particles("ShotParticle", spawner);
		tank.shootSound = Build.Clip("Shot");
		tank.hitSound = Build.Clip("Hit");
		tank.explosionSound = Build.Clip("Explosion");
		return tank;
	}

	public static HeroTank Hero(Vector3 position)
	{
		HeroTank hero = Tank<HeroTank>("Hero", position, "Hero", Layers.Hero, bullet);
		hero.reloadDuration = 0.5f;
		hero.bulletPrefabTriple = bulletTriple;
		hero.bulletPrefabCurve = bulletCurve;
		hero.bulletPrefabMineCurve = bulletMineCurve;
		hero.bulletPrefabPower = bulletPower;
		// The two hit check points sit 0.3 to either side along Z, half a unit up. The two aim
		// points sit 3 units along the turret's local -X, which is its front.
		hero.checkHit1 = Build.Obj("CheckHit1", new Vector3(0, 0.5f, 0.3f), hero.transform).transform;
		hero.checkHit2 = Build.Obj("CheckHit2", new Vector3(0, 0.5f, -0.3f), hero.transform).transform;
		hero.transformAim1 = Build.Obj("Aim1", new Vector3(-3, 0, 0), hero.tankTowerObject.transform).transform;
		hero.transformAim2 = Build.Obj("Aim2", new Vector3(-3, 0, 0), hero.tankTowerObject.transform).transform;
		return hero;
	}

	static T Enemy<T>(string name, BaseBullet shell, float moveForce) where T : BaseTank
	{
		// Enemies are built at the origin with the Enemy tag and layer, and the spawn command
		// places each instance.
		T tank = Tank<T>(name, Vector3.zero, "Enemy", Layers.Enemy, shell);
		tank.moveForce = moveForce;
		// Every tank made by Enemy starts with 2 health and a 2 second reload with
		// needStartReloading set. Only BaseEnemyTank types also get the mask and the move delay.
		tank.countHealth = 2;
		tank.reloadDuration = 2;
		tank.needStartReloading = true;
		if (tank is BaseEnemyTank b)
		{
			b.maskWithoutEnemy = MaskWithoutEnemy;
			b.delayMoveDuration = 0.5f;
		}
		// Registered under its own name, so "spawn EnemyTank2 3 4" places an EnemyTank2 at (3, 0,
		// 4).
		spawnable[name] = Build.Prefab(tank.gameObject);
		return tank;
	}

	static void EnemyTanks()
	{
		Enemy<EnemyTank>("EnemyTank", bullet, 2).maskWithoutEnemy = MaskWithoutEnemy;
		Enemy<EnemyTank1>("EnemyTank1", bullet, 2);
		Enemy<EnemyTank2>("EnemyTank2", bulletTarget, 2);
		Enemy<EnemyTank3>("EnemyTank3", bullet, 2);
		Turel turel = Enemy<Turel>("Turel", bullet, 0);
		// The second spawner sits at (-0.8, 0, 0.3) under the turret, turned 180 degrees about Y
		// so that it faces the opposite way to the first.
		turel.spawnerBulletTransform2 = Build.Obj("Spawner2", new Vector3(-0.8f, 0, 0.3f), turel.tankTowerObject.transform).transform;
		turel.spawnerBulletTransform2.localRotation = Quaternion.Euler(0, 180, 0);
		turel.shotAnimationParticle2 = Build.Particles("ShotParticle2", turel.spawnerBulletTransform2);
		// Built by Tank rather than Enemy, so the target has no shell and keeps its script's own
		// health and reload. Its turret reference is then cleared, so its state line shows
		// tower=none.
		TutorialTarget target = Tank<TutorialTarget>("TutorialTarget", Vector3.zero, "Enemy", Layers.Enemy, null);
		target.tankTowerObject = null;
		spawnable["TutorialTarget"] = Build.Prefab(target.gameObject);
	}

	static void LevelPieces()
	{
		GameObject barrel = Build.Obj("Barrel", Vector3.zero, null, "Barrel");
		Build.Box(barrel, new Vector3(0.8f, 1, 0.8f), new Vector3(0, 0.5f, 0));
		barrel.Add<Barrel>().explosionPrefab = explosion;
		spawnable["Barrel"] = Build.Prefab(barrel);

		GameObject tile = Build.Obj("TileDestroy", Vector3.zero, null, "Wall", Layers.Wall);
		Build.Box(tile, new Vector3(1, 1.5f, 1), new Vector3(0, 0.75f, 0));
		tile.Add<TileDestroy>();
		// Four pieces are stacked 0.4 apart, at heights 0, 0.4, 0.8 and 1.2. Each has a disabled
		// collider and a kinematic rigidbody, so as built they neither collide nor fall.
		for (int i = 0; i < 4; i++)
		{
			GameObject piece = Build.Obj("Piece" + i, new Vector3(0, 0.4f * i, 0), tile.transform);
			MeshCollider mesh = piece.Add<MeshCollider>();
			mesh.size = new Vector3(0.5f, 0.4f, 0.5f);
			mesh.enabled = false;
			piece.Add<Rigidbody>().isKinematic = true;
		}
		spawnable["TileDestroy"] = Build.Prefab(tile);

		spawnable["Wall"] = Build.Prefab(Build.WallAt("Wall", Vector3.zero, new Vector3(1, 1.5f, 1)));

		GameObject teleports = Build.Obj("Teleports", Vector3.zero);
		Teleport a = Teleport("TeleportA", Vector3.zero, teleports.transform);
		Teleport b = Teleport("TeleportB", new Vector3(0, 0, 6), teleports.transform);
		// The two teleports stand 6 units apart along Z and are linked both ways, so each leads to
		// the other.
		a.linkTeleport = b;
		b.linkTeleport = a;
		spawnable["Teleports"] = Build.Prefab(teleports);

		GameObject gates = Build.Obj("GateButton", Vector3.zero);
		GameObject button = Build.Obj("ButtonForGates", Vector3.zero, gates.transform);
		Build.Box(button, new Vector3(1, 0.2f, 1), new Vector3(0, 0.1f, 0)).isTrigger = true;
		// The gate is built at world (0, 0, 4) and reparented keeping that position, so it stands
		// 4 units beyond the trigger button.
		GameObject gate = Build.WallAt("Gate", new Vector3(0, 0, 4), new Vector3(1, 1.5f, 3));
		gate.transform.SetParent(gates.transform, true);
		button.Add<ButtonForGates>().gates = new[] { gate.Add<Gate>() };
		spawnable["GateButton"] = Build.Prefab(gates);

		// These three tiles become prefabs but are not spawnable, so only the TileElement that
		// holds them reaches them.
		GameObject[] tiles = new GameObject[3];
		for (int i = 0; i < tiles.Length; i++)
		{
			tiles[i] = Build.Obj("Tile" + i, Vector3.zero, null, "Wall", Layers.Wall);
			Build.Box(tiles[i], new Vector3(1, 1, 1), new Vector3(0, 0.5f, 0));
			Build.Prefab(tiles[i]);
		}
		GameObject element = Build.Obj("TileElement", Vector3.zero);
		element.Add<TileElement>().tiles = tiles;
		Build.Obj("Marker", Vector3.zero, element.transform);
		spawnable["TileElement"] = Build.Prefab(element);
	}

	static Teleport Teleport(string name, Vector3 position, Transform parent)
	{
		GameObject g = Build.Obj(name, position, parent);
		Build.Box(g, new Vector3(1, 1, 1), new Vector3(0, 0.5f, 0)).isTrigger = true;
		Teleport t = g.Add<Teleport>();
		t.particleIn = Build.Particles("ParticleIn", g.transform);
		t.particleOut = Build.Particles("ParticleOut", g.transform);
		return t;
	}

	/// <summary>A PvP tank under a root, with its hp bar beside it under the same root.</summary>
	static T PvpTank<T>(string rootName, string name, string tag, int layer) where T : BaseTankPVP
	{
		// The root is what becomes the prefab, so instantiating it brings the tank and its hp bar
		// together.
		GameObject root = Build.Obj(rootName, Vector3.zero);
		GameObject g = Build.Tank(name, Vector3.zero, tag, layer, out GameObject tower, out Transform spawner, root.transform);
		// PhotonView and AudioSource are added first, so both already exist on the object when T
		// is added.
		g.Add<PhotonView>();
		g.Add<AudioSource>();
		T tank = g.Add<T>();
		tank.tankTowerObject = tower;
		tank.spawnerBulletTransform = spawner;
		tank.bulletPrefab = bulletPVP;
		tank.addedAngle = 180;
		tank.startAngleTowerObject = 180;
		tank.shotAnimationParticle = Build.Particles("ShotParticle", spawner);
		tank.shootSound = Build.Clip("Shot");
		tank.hitSound = Build.Clip("Hit");
		tank.explosionSound = Build.Clip("Explosion");
		tank.reloadDuration = 0.5f;
		// The bar is a sibling of the tank under the root, 2 units above the root's origin. The
		// tank holds only its fill Image.
		GameObject hpBar = Build.Obj("HpBar", new Vector3(0, 2, 0), root.transform);
		tank.healthBar = Build.Obj("HpFill", Vector3.zero, hpBar.transform).Add<Image>();
		return tank;
	}

	static void Pvp()
	{
		GameObject b = BulletBody("BulletPVP", out GameObject trailHero, out GameObject trailEnemy, out Transform view);
		bulletPVP = b.Add<BulletPVP>();
		bulletPVP.trailHero = trailHero;
		bulletPVP.trailEnemy = trailEnemy;
		bulletPVP.rotateView = view;
		Build.Prefab(b);

		HeroTankPVP hero = PvpTank<HeroTankPVP>("PlayerTank", "HeroTankPVP", "Hero", Layers.Hero);
		hero.isHero = true;
		hero.hpBar = hero.healthBar.transform.parent.gameObject;
		hero.checkHit1 = Build.Obj("CheckHit1", new Vector3(0, 0.5f, 0.3f), hero.transform).transform;
		hero.checkHit2 = Build.Obj("CheckHit2", new Vector3(0, 0.5f, -0.3f), hero.transform).transform;
		hero.transformAim1 = Build.Obj("Aim1", new Vector3(-3, 0, 0), hero.tankTowerObject.transform).transform;
		hero.transformAim2 = Build.Obj("Aim2", new Vector3(-3, 0, 0), hero.tankTowerObject.transform).transform;
		// matChanger is private, so it is set by reflection to a list with one changer. That
		// changer swaps material 0 of the tank's renderer for one named EnemyPaint. If the field
		// is renamed, GetField returns null and SetValue throws.
		var changer = new HeroTankPVP.MaterialChanger { renderer = hero.GetComponent<MeshRenderer>(), newMaterial = new Material("EnemyPaint"), materialIndex = 0 };
		typeof(HeroTankPVP).GetField("matChanger", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.SetValue(hero, new List<HeroTankPVP.MaterialChanger> { changer });
		// The prefab is the PlayerTank root rather than the tank itself. It is also registered in
		// Resources under the name PlayerTank.
		playerTank = Build.Prefab(hero.transform.parent.gameObject);
		Resources.Register("PlayerTank", playerTank);

		BaseEnemyTankPVP enemy = PvpTank<BaseEnemyTankPVP>("Bot", "EnemyTankPVP", "Enemy", Layers.Enemy);
		enemy.hpBar = enemy.healthBar.transform.parent.gameObject;
		enemy.maskWithoutEnemy = MaskWithoutEnemy;
		enemy.moveForce = 2;
		enemy.delayMoveDuration = 0.5f;
		enemy.reloadDuration = 1;
		enemy.needStartReloading = true;
		// As with the player, the bot prefab is the root that holds the tank and its hp bar.
		bot = Build.Prefab(enemy.transform.parent.gameObject);
	}
}

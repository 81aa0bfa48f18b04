/*
 * Builds game objects in code: objects with a transform, tag and layer, box colliders, UI elements
 * with a rect transform, a top-down orthographic camera, the ground, a walled border and tanks
 * with a turret and a gun spawner. Layers gives the physics layer numbers, and names lists them in
 * the same order, so names[i] names layer 8 + i. Obj and Ui set the parent before the local
 * position, so a position given with a parent is an offset from it. Clip caches audio clips by
 * name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Small helpers to build, in code, the objects that the engine would load from scenes and prefabs.
/// </summary>
public static class Layers
{
	public const int Hero = 8, Enemy = 9, BulletHero = 10, BulletEnemy = 11, BulletHeroCurve = 12, BulletEnemyCurve = 13, Wall = 14, Ground = 15;
	public static readonly string[] names = { "Hero", "Enemy", "BulletHero", "BulletEnemy", "BulletHeroCurve", "BulletEnemyCurve", "Wall", "Ground" };
}

public static class Build
{
	public static readonly Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

	public static AudioClip Clip(string name)
	{
		// The first call for a name creates the clip and stores it; later calls with that name
		// return the same instance.
		if (!clips.TryGetValue(name, out AudioClip clip)) clips[name] = clip = new AudioClip(name);
		return clip;
	}

	public static GameObject Obj(string name, Vector3 position, Transform parent = null, string tag = null, int layer = 0)
	{
		GameObject g = new GameObject(name);
		// SetParent with worldPositionStays false means the localPosition below is measured from
		// the parent.
		if (parent != null) g.transform.SetParent(parent, false);
		g.transform.localPosition = position;
		if (tag != null) g.tag = tag;
		g.layer = layer;
		return g;
	}

	/// <summary>
	/// Returning the new component lets helpers chain, as in Ui(...).Add&lt;Image&gt;().
	/// </summary>
	public static T Add<T>(this GameObject g) where T : Component => g.AddComponent<T>();

	public static BoxCollider Box(GameObject g, Vector3 size, Vector3 center)
	{
		BoxCollider box = g.AddComponent<BoxCollider>();
		box.size = size;
		box.center = center;
		return box;
	}

	/// <summary>A UI element at a screen point (or at an offset from its parent).</summary>
	public static GameObject Ui(string name, float x, float y, float width, float height, Transform parent = null, bool active = true)
	{
		GameObject g = new GameObject(name, typeof(RectTransform));
		if (parent != null) g.transform.SetParent(parent, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		((RectTransform)g.transform).sizeDelta = new Vector2(width, height);
		g.layer = 5;
		g.SetActive(active);
		return g;
	}

	public static Image Image(string name, float x, float y, Transform parent, float width = 100, float height = 100) => Ui(name, x, y, width, height, parent).Add<Image>();

	public static Text Text(string name, float x, float y, Transform parent, string text = "")
	{
		// Every text gets a fixed 300 by 60 box.
		Text t = Ui(name, x, y, 300, 60, parent).Add<Text>();
		t.text = text;
		return t;
	}

	public static Toggle Toggle(string name, float x, float y, Transform parent) => Ui(name, x, y, 60, 60, parent).Add<Toggle>();

	/// <summary>A round pad with its knob: the knob is the centerJoystick image.</summary>
	public static GameObject Pad(string name, float x, float y, Transform parent, out Image knob)
	{
		GameObject pad = Ui(name, x, y, 200, 200, parent);
		pad.Add<Image>();
		pad.Add<EventTrigger>();
		// The 80-unit knob sits at the centre of the 200-unit pad.
		knob = Image("Knob", 0, 0, pad.transform, 80, 80);
		return pad;
	}

	/// <summary>
	/// With no parent the local position is the world position, so on a 1920 by 1080 screen the
	/// canvas centre is at (960, 540) and it covers the whole screen.
	/// </summary>
	public static GameObject Canvas(string name = "Canvas") => Ui(name, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height);

	public static ParticleSystem Particles(string name, Transform parent) => Obj(name, Vector3.zero, parent).Add<ParticleSystem>();

	/// <summary>The camera looks down: screen right is world +Z, screen up is world -X.</summary>
	public static Camera Camera(float size)
	{
		// The camera sits 10 units above the origin.
		GameObject g = Obj("Main Camera", new Vector3(0, 10, 0), null, "MainCamera");
		g.transform.rotation = Quaternion.Euler(90, -90, 0);
		Camera camera = g.Add<Camera>();
		camera.orthographicSize = size;
		return camera;
	}

	public static GameObject Ground()
	{
		GameObject g = Obj("Ground", Vector3.zero, null, "Ground", Layers.Ground);
		// The box is 1 unit tall and centred at y = -0.5, so its top face lies at y = 0.
		Box(g, new Vector3(60, 1, 60), new Vector3(0, -0.5f, 0));
		return g;
	}

	public static GameObject WallAt(string name, Vector3 position, Vector3 size)
	{
		GameObject g = Obj(name, position, null, "Wall", Layers.Wall);
		// With a size of 1.5 in height, the centre at 0.75 makes the wall run from y = 0 to 1.5.
		Box(g, size, new Vector3(0, 0.75f, 0));
		return g;
	}

	/// <summary>Four walls around the field, 24 units along X and 40 along Z.</summary>
	public static void Border()
	{
		// The north and south walls span x 12 to 13 on each side and z -20.5 to 20.5; the west and
		// east walls span z 20 to 21 on each side and x -13 to 13, so they meet at the corners.
		WallAt("WallNorth", new Vector3(-12.5f, 0, 0), new Vector3(1, 1.5f, 41));
		WallAt("WallSouth", new Vector3(12.5f, 0, 0), new Vector3(1, 1.5f, 41));
		WallAt("WallWest", new Vector3(0, 0, -20.5f), new Vector3(26, 1.5f, 1));
		WallAt("WallEast", new Vector3(0, 0, 20.5f), new Vector3(26, 1.5f, 1));
	}

	/// <summary>A hull with a turret whose front is its -X, and the gun's spawner turned to fire along it.</summary>
	public static GameObject Tank(string name, Vector3 position, string tag, int layer, out GameObject tower, out Transform spawner, Transform parent = null)
	{
		GameObject g = Obj(name, position, parent, tag, layer);
		g.Add<Rigidbody>();
		// The unit box runs from y = 0 to 1, so the tower at 0.5 is at the hull's mid-height.
		Box(g, new Vector3(1, 1, 1), new Vector3(0, 0.5f, 0));
		g.Add<MeshRenderer>().materials = new[] { new Material("Paint") };
		tower = Obj("Tower", new Vector3(0, 0.5f, 0), g.transform);
		// The spawner is 0.8 along the turret's -X, past the hull's half-width of 0.5.
		spawner = Obj("Spawner", new Vector3(-0.8f, 0, 0), tower.transform).transform;
		spawner.localRotation = Quaternion.Euler(0, 180, 0);
		return g;
	}

	public static GameObject Prefab(GameObject g) => Engine.MakePrefab(g);
}

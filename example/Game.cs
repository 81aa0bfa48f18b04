/*
 * Drives the game from text commands with no player. Start resets the engine, seeds the random
 * generator, registers the scenes and loads Boot before the requested scene, then Run passes each
 * input line to Command. Command strips a trailing # comment, splits the line into words and
 * dispatches on the first word. The words can simulate input, call a component method or set a
 * member by reflection, spawn a prefab, load a scene, drive a remote player or print State. Value
 * and Convert turn word text into the parameter and member types that reflection finds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using SmartLocalization;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host's part: starts the game as its first scene would and runs the commands of DESIGN.md,
/// one a line.
/// </summary>
public static class Game
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

	/// <summary>The persistent managers first, then SCENE, then its first frame.</summary>
	public static void Start(string scene)
	{
		Engine.Reset();
		// A fixed seed makes UnityEngine.Random return the same sequence on every run, so a
		// command script always prints the same state.
		UnityEngine.Random.InitState(1);
		Scenes.Register();
		// Boot loads first so that its persistent managers exist before the requested scene's
		// objects start.
		Engine.LoadScene("Boot");
		Engine.LoadScene(scene);
		Engine.Frame();
	}

	public static void Run(System.IO.TextReader input)
	{
		string line;
		while ((line = input.ReadLine()) != null) Command(line);
	}

	static float F(string s) => float.Parse(s, Inv);

	public static void Command(string line)
	{
		int hash = line.IndexOf('#');
		if (hash >= 0) line = line.Substring(0, hash);
		// A null separator array splits on any whitespace, and empty entries are dropped. For
		// example, "click  10.5 20 # tap" becomes click, 10.5 and 20. A missing argument word
		// throws IndexOutOfRangeException.
		string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return;
		switch (w[0])
		{
			case "frames": Engine.Run(int.Parse(w[1], Inv)); break;
			case "platform": Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), w[1]); break;
			case "axis": Input.SetAxis(w[1], F(w[2])); break;
			case "click": Input.Click(F(w[1]), F(w[2])); break;
			case "pointer":
				// Only "down" and "up" are matched, so any other third word sends a drag.
				EventTriggerType type = w[2] == "down" ? EventTriggerType.PointerDown : w[2] == "up" ? EventTriggerType.PointerUp : EventTriggerType.Drag;
				EventSystem.Send(Find(w[1]), type, new Vector2(F(w[3]), F(w[4])));
				break;
			case "call": Call(Find(w[1]), w[2], w.Skip(3).ToArray()); break;
			case "set": Set(Find(w[1]), w[2], w[3]); break;
			case "spawn": UnityEngine.Object.Instantiate(Prefabs.spawnable[w[1]], new Vector3(F(w[2]), 0, F(w[3])), Quaternion.identity); break;
			// Only a literal third word "additive" loads the scene additively.
			case "load": Engine.LoadScene(w[1], w.Length > 2 && w[2] == "additive"); break;
			case "state": Console.Write(State()); break;
			case "remote": Remote(w); break;
			case "network": RemotePlayer.DropConnection(); break;
			default: throw new ArgumentException("Unknown command: " + line);
		}
	}

	public static GameObject Find(string name) => GameObject.Find(name) ?? throw new ArgumentException("No active object named " + name);

	static void Remote(string[] w)
	{
		switch (w[1])
		{
			case "room": RemotePlayer.OpenRoom(); break;
			case "join": RemotePlayer.Join(); break;
			case "leave": RemotePlayer.Leave(); break;
			case "rpc": RemotePlayer.RPC(w[2], w[3], w.Skip(4).Select(Value).ToArray()); break;
			case "move": RemotePlayer.Move(w[2], new Vector3(F(w[3]), F(w[4]), F(w[5])), w.Length > 6 ? F(w[6]) : 0); break;
			default: throw new ArgumentException("Unknown remote command: " + w[1]);
		}
	}

	/// <summary>x,y,z is a Vector3, x,y,z,w a Quaternion, then a bool, a number or a string.</summary>
	static object Value(string s)
	{
		// The comma test runs first, so "1,2,3" gives a Vector3 and "0,0,0,1" a Quaternion, and
		// non-numeric parts throw from float.Parse. Bool is tried before number, so "true" stays a
		// bool and "2.5" becomes a double. "1,2" fails both parses and stays a string.
		string[] p = s.Split(',');
		if (p.Length == 3) return new Vector3(F(p[0]), F(p[1]), F(p[2]));
		if (p.Length == 4) return new Quaternion(F(p[0]), F(p[1]), F(p[2]), F(p[3]));
		if (bool.TryParse(s, out bool b)) return b;
		if (double.TryParse(s, NumberStyles.Float, Inv, out double d)) return d;
		return s;
	}

	static object Convert(string s, Type type)
	{
		if (type.IsEnum) return Enum.Parse(type, s);
		// Numbers pass through double first, so "3" for an int parameter becomes 3.0 and then 3. A
		// Vector3 or Quaternion is accepted only by a target of exactly that type.
		return System.Convert.ChangeType(Value(s), type, Inv);
	}

	/// <summary>What a UI button wired to a public method of one of the object's components does.</summary>
	static void Call(GameObject g, string method, string[] args)
	{
		foreach (Component c in g.GetComponents<Component>())
		{
			// Components are searched in order, and the first public instance method with a
			// matching name and argument count wins. Overloads are told apart only by how many
			// arguments they take.
			MethodInfo m = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
			if (m == null) continue;
			m.Invoke(c, m.GetParameters().Select((p, i) => Convert(args[i], p.ParameterType)).ToArray());
			return;
		}
		throw new ArgumentException("No public method " + method + " on " + g.name);
	}

	/// <summary>CLASS.MEMBER VALUE on the object's component of that class.</summary>
	static void Set(GameObject g, string member, string value)
	{
		string[] p = member.Split('.');
		// The class is matched by its short type name, and the first such component is used. A
		// member with no dot makes p[1] throw.
		Component c = g.GetComponents<Component>().FirstOrDefault(x => x.GetType().Name == p[0]) ?? throw new ArgumentException("No " + p[0] + " on " + g.name);
		const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		// Fields, public or not, are tried before a property of the same name.
		FieldInfo f = c.GetType().GetField(p[1], flags);
		if (f != null) f.SetValue(c, Convert(value, f.FieldType));
		else
		{
			PropertyInfo prop = c.GetType().GetProperty(p[1], flags) ?? throw new ArgumentException("No member " + member);
			prop.SetValue(c, Convert(value, prop.PropertyType));
		}
	}

	static string N(float f) => f.ToString("F2", Inv);
	static string V(Vector3 v) => "(" + N(v.x) + ", " + N(v.y) + ", " + N(v.z) + ")";
	static string B(bool b) => b ? "true" : "false";

	/// <summary>The first line gives time, time scale and quality; then a line for each active object.</summary>
	public static string State()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("time=" + N(Time.time) + " timeScale=" + N(Time.timeScale) + " quality=" + QualitySettings.GetQualityLevel() + "\n");
		foreach (GameObject g in Engine.SceneOrder().Where(g => g.activeInHierarchy))
		{
			sb.Append(g.name + " " + V(g.transform.position));
			if (g.transform.localScale != Vector3.one) sb.Append(" scale=" + V(g.transform.localScale));
			BaseTank tank = g.GetComponent<BaseTank>();
			if (tank) sb.Append(" health=" + tank.countHealth + " tower=" + Tower(tank.tankTowerObject));
			BaseTankPVP pvp = g.GetComponent<BaseTankPVP>();
			if (pvp) sb.Append(" health=" + pvp.countHealth + " tower=" + Tower(pvp.tankTowerObject));
			Text text = g.GetComponent<Text>();
			if (text) sb.Append(" text=\"" + text.text + "\" alpha=" + N(text.color.a));
			Image image = g.GetComponent<Image>();
			if (image) sb.Append(" fill=" + N(image.fillAmount) + " alpha=" + N(image.color.a));
			Toggle toggle = g.GetComponent<Toggle>();
			if (toggle) sb.Append(" on=" + B(toggle.isOn));
			AudioSource audio = g.GetComponent<AudioSource>();
			if (audio) sb.Append(" clip=" + (audio.clip ? audio.clip.name : "none") + " playing=" + B(audio.isPlaying) + " mute=" + B(audio.mute));
			LanguageManager language = g.GetComponent<LanguageManager>();
			if (language) sb.Append(" language=" + language.currentLanguage);
			sb.Append("\n");
		}
		return sb.ToString();
	}

	/// <summary>
	/// Prints the turret's world yaw, or "none" when the tank has no turret object.
	/// </summary>
	static string Tower(GameObject tower) => tower ? N(tower.transform.eulerAngles.y) : "none";
}

using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game from the start as the example does, with a fresh save folder, and keeps what it
/// printed.
/// </summary>
public class Harness : IDisposable
{
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	public readonly string dataPath = Path.Combine(Path.GetTempPath(), "tanks-" + Guid.NewGuid().ToString("N"));

	public Harness()
	{
		Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
		Console.SetOut(output);
	}

	/// <summary>Starts SCENE and runs the command lines.</summary>
	public Harness Start(string scene, params string[] commands)
	{
		Game.Start(scene);
		return Do(commands);
	}

	public Harness Do(params string[] commands)
	{
		foreach (string c in commands) Game.Command(c);
		return this;
	}

	public string Output => output.ToString();
	public static GameObject Find(string name) => GameObject.Find(name);
	public static T Get<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();
	/// <summary>How many times PART occurs in TEXT.</summary>
	public static int Count(string text, string part) => (text.Length - text.Replace(part, "").Length) / part.Length;

	public void Dispose()
	{
		Console.SetOut(console);
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}
}

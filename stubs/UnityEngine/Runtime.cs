// Stand-in for the Unity engine (UnityEngine): time, input, application, camera, audio, effects,
// resources and scenes, plain and with no rendering. Sound shows as lines on standard output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public const float step = 0.02f;
		public static float timeScale { get; set; } = 1;
		public static float deltaTime => step * timeScale;
		/// <summary>
		/// Scaled by timeScale and read-only in this stub; Unity's fixedDeltaTime is a settable
		/// fixed step (default 0.02) that timeScale does not change.
		/// </summary>
		public static float fixedDeltaTime => step * timeScale;
		public static float unscaledDeltaTime => step;
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		internal static void BeginFrame() { time += deltaTime; realtimeSinceStartup += step; }
		internal static void Reset() { time = 0; realtimeSinceStartup = 0; timeScale = 1; }
	}

	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static int clickFrame = -1;
		public static Vector3 mousePosition { get; private set; }
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
		/// <summary>
		/// Only button 0 ever reads as down, and only in the frame that Click scheduled; Unity also
		/// reports buttons 1 and 2.
		/// </summary>
		public static bool GetMouseButtonDown(int button) => button == 0 && clickFrame == Engine.frameCount;

		/// <summary>Host: the axis gives this value from now on.</summary>
		public static void SetAxis(string name, float value) => axes[name] = value;

		/// <summary>Host: the left button goes down at this screen point in the next frame.</summary>
		public static void Click(float x, float y)
		{
			mousePosition = new Vector3(x, y, 0);
			clickFrame = Engine.frameCount + 1;
		}

		internal static void Reset() { axes.Clear(); clickFrame = -1; mousePosition = Vector3.zero; }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	public static class Application
	{
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
		public static string version => "1.0";
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".tankgame");
				Directory.CreateDirectory(path);
				return path;
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
	}

	public static class QualitySettings
	{
		static int level = 2;
		public static void SetQualityLevel(int index) => level = index;
		public static int GetQualityLevel() => level;
	}

	public static class Screen
	{
		public static int width => 1920;
		public static int height => 1080;
	}

	/// <summary>An orthographic camera looking along its forward axis.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");

		float PixelsPerUnit => Screen.height / 2f / orthographicSize;

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			return new Vector3(Screen.width / 2f + local.x * PixelsPerUnit, Screen.height / 2f + local.y * PixelsPerUnit, local.z);
		}

		public Ray ScreenPointToRay(Vector3 screen)
		{
			Vector3 local = new Vector3((screen.x - Screen.width / 2f) / PixelsPerUnit, (screen.y - Screen.height / 2f) / PixelsPerUnit, 0);
			return new Ray(transform.position + transform.rotation * local, transform.forward);
		}
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	/// <summary>Plays by writing "music CLIP" (Play) or "sound CLIP" (one-shot) unless muted.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool mute;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = clip != null;
			if (isPlaying && !mute) Console.WriteLine("music " + clip.name);
		}

		public void Stop() => isPlaying = false;
		public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1);

		/// <summary>
		/// volumeScale is ignored here, as is volume; Unity plays the clip scaled by both.
		/// </summary>
		public void PlayOneShot(AudioClip oneShot, float volumeScale)
		{
			if (oneShot != null && !mute) Console.WriteLine("sound " + oneShot.name);
		}
	}

	public class ParticleSystem : Component
	{
		public int playCount { get; private set; }
		public void Play() { playCount++; }
		/// <summary>
		/// Empty in this stub; Unity's Clear removes the system's live particles.
		/// </summary>
		public void Clear() { }
	}

	public class Material : Object
	{
		public Material(string name) { this.name = name; }
	}

	public class MeshRenderer : Component
	{
		Material[] shared = new Material[0];
		/// <summary>A copy, as in Unity: assign the array back to change it.</summary>
		public Material[] materials { get => (Material[])shared.Clone(); set => shared = (Material[])value.Clone(); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		/// <summary>Host: what Load returns for this name.</summary>
		public static void Register(string name, Object asset) => assets[name] = asset;
		public static Object Load(string name) => assets.TryGetValue(name, out Object o) ? o : null;
		internal static void Clear() => assets.Clear();
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public class AsyncOperation { }

	/// <summary>Loads and unloads at the end of the frame the scenes the host registered.</summary>
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.QueueScene(sceneName, mode == LoadSceneMode.Additive, false);

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			Engine.QueueScene(sceneName, false, true);
			return new AsyncOperation();
		}
	}
}

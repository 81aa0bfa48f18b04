// Stand-in for the Unity engine (UnityEngine): the player loop that the host drives. One frame is
// one fixed step: Start for new scripts, FixedUpdate, physics, Update, coroutines and Invoke,
// LateUpdate, then the end-of-frame destroys and scene loads. Scenes and prefabs are built in code
// by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal const string DontDestroyScene = "DontDestroyOnLoad";
		static List<GameObject> objects = new List<GameObject>();
		static List<Component> pendingAwake = new List<Component>();
		static List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static List<(string scene, bool additive, bool unload)> sceneQueue = new List<(string, bool, bool)>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static int loading;
		static string buildingScene;

		public static string activeScene { get; private set; } = "";
		public static int frameCount { get; private set; }

		/// <summary>Run at the start of each frame, and after Update (the Photon stand-in's hooks).</summary>
		internal static event Action FrameStarted, UpdateDone, Resetting;

		public static void RegisterScene(string name, Action build) => sceneBuilders[name] = build;

		/// <summary>Destroys everything and starts the clock again, for a new run.</summary>
		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray()) Kill(g);
			objects.Clear();
			pendingAwake.Clear();
			destroyQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			sceneQueue.Clear();
			sceneBuilders.Clear();
			loading = 0;
			activeScene = "";
			frameCount = 0;
			Time.Reset();
			Input.Reset();
			Physics.Reset();
			Resources.Clear();
			Application.platform = RuntimePlatform.LinuxPlayer;
			QualitySettings.SetQualityLevel(2);
			Resetting?.Invoke();
		}

		/// <summary>Builds objects as a scene file would: their Awake waits until all exist.</summary>
		public static void Build(string scene, Action build)
		{
			string previous = buildingScene;
			buildingScene = scene;
			loading++;
			try { build(); }
			finally { loading--; buildingScene = previous; }
			if (loading == 0) AwakePending();
		}

		/// <summary>Takes the object and its children out of the scene: a prefab to instantiate.</summary>
		public static T MakePrefab<T>(T obj) where T : Object
		{
			GameObject root = obj as GameObject ?? (obj as Component).gameObject;
			root.transform.SetParent(null, true);
			foreach (Transform t in root.transform.SelfAndDescendants())
			{
				t.gameObject.isPrefab = true;
				objects.Remove(t.gameObject);
				pendingAwake.RemoveAll(c => c.gameObject == t.gameObject);
			}
			return obj;
		}

		/// <summary>Loads a scene now, as the first scene of the game is loaded.</summary>
		public static void LoadScene(string name, bool additive = false)
		{
			if (!sceneBuilders.TryGetValue(name, out Action build))
				throw new ArgumentException("Scene '" + name + "' is not registered");
			if (!additive)
			{
				foreach (GameObject g in objects.Where(g => g.transform.parent == null && g.scene != DontDestroyScene).ToArray()) Kill(g);
				activeScene = name;
			}
			Build(name, build);
		}

		internal static void QueueScene(string name, bool additive, bool unload) => sceneQueue.Add((name, additive, unload));

		internal static void Register(GameObject g)
		{
			g.scene = buildingScene ?? activeScene;
			objects.Add(g);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.isPrefab) return;
			if (loading > 0) pendingAwake.Add(c);
			else if (c.gameObject.activeInHierarchy) CallAwake(c);
		}

		internal static void Activated(GameObject g)
		{
			if (g.isPrefab || loading > 0 || !g.activeInHierarchy) return;
			foreach (Transform t in g.transform.SelfAndDescendants())
				if (t.gameObject.activeInHierarchy)
					foreach (Component c in t.gameObject.components.ToArray()) CallAwake(c);
		}

		static void AwakePending()
		{
			List<Component> list = pendingAwake;
			pendingAwake = new List<Component>();
			foreach (Component c in list)
				if (c.gameObject.activeInHierarchy) CallAwake(c);
		}

		static void CallAwake(Component c)
		{
			if (c is MonoBehaviour m && !m.awoken && !m.destroyed)
			{
				m.awoken = true;
				Call(m, "Awake");
			}
		}

		/// <summary>Roots in creation order, each followed by its children: the scene order.</summary>
		public static IEnumerable<GameObject> SceneOrder() =>
			objects.Where(g => g.transform.parent == null).ToArray().SelectMany(g => g.transform.SelfAndDescendants()).Select(t => t.gameObject);

		// ---------------- lifecycle ----------------

		/// <summary>The method Unity would call by name: public or private, on the class or a base.</summary>
		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
				if (found != null) break;
			}
			return methods[(type, name)] = found;
		}

		/// <summary>Calls the named method if the script has it, passing the arguments it takes.</summary>
		internal static bool Call(MonoBehaviour m, string name, params object[] args)
		{
			MethodInfo method = FindMethod(m.GetType(), name);
			if (method == null) return false;
			int count = method.GetParameters().Length;
			Invoke(m, method, count == 0 ? null : args.Take(count).ToArray());
			return true;
		}

		/// <summary>Invokes by reflection, letting the script's own exception through.</summary>
		internal static void Invoke(object target, MethodInfo method, object[] args)
		{
			try
			{
				method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		/// <summary>Sends a message to every script of an object, as collisions and callbacks do.</summary>
		internal static void SendMessage(GameObject g, string name, params object[] args)
		{
			foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToArray())
				if (!m.destroyed) Call(m, name, args);
		}

		internal static IEnumerable<MonoBehaviour> ActiveScripts() =>
			SceneOrder().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();

		static void CallAll(string name)
		{
			foreach (MonoBehaviour m in ActiveScripts())
				if (m.started && m.enabled && !m.destroyed && m.gameObject.activeInHierarchy)
					Call(m, name);
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void Frame()
		{
			frameCount++;
			Time.BeginFrame();
			FrameStarted?.Invoke();
			foreach (MonoBehaviour m in ActiveScripts())
				if (m.awoken && !m.started && m.enabled && !m.destroyed && m.gameObject.activeInHierarchy)
				{
					m.started = true;
					Call(m, "Start");
				}
			if (Time.timeScale > 0)
			{
				CallAll("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				RunCoroutines(true);
			}
			CallAll("Update");
			RunInvokes();
			RunCoroutines(false);
			UpdateDone?.Invoke();
			CallAll("LateUpdate");
			EndFrame();
		}

		static void EndFrame()
		{
			foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToArray())
			{
				destroyQueue.Remove(d);
				DestroyNow(d.obj);
			}
			var queue = sceneQueue.ToArray();
			sceneQueue.Clear();
			foreach (var (scene, additive, unload) in queue)
			{
				if (unload)
					foreach (GameObject g in objects.Where(g => g.transform.parent == null && g.scene == scene).ToArray()) Kill(g);
				else
					LoadScene(scene, additive);
			}
		}

		// ---------------- destroy ----------------

		internal static void Destroy(Object obj, float t)
		{
			if (obj) destroyQueue.Add((obj, Time.time + t));
		}

		/// <summary>
		/// No OnDestroy is called for the destroyed object, its children or a removed component in
		/// this stub, unlike Unity, which calls OnDestroy on their scripts.
		/// </summary>
		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject g)
				Kill(g);
			else if (obj is Component c)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
		}

		static void Kill(GameObject g)
		{
			foreach (Transform t in g.transform.SelfAndDescendants().ToArray())
			{
				t.gameObject.destroyed = true;
				foreach (Component c in t.gameObject.components) c.destroyed = true;
				objects.Remove(t.gameObject);
			}
			g.transform.parent?.children.Remove(g.transform);
		}

		// ---------------- coroutines and Invoke ----------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			// This first step runs even when the owner's object is inactive; Unity refuses to
			// start a coroutine on an inactive object and logs an error.
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			c.steppedFrame = frameCount;
			bool more;
			// As in Unity, an exception in a coroutine is logged and ends that coroutine; the game goes on.
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Console.WriteLine(e.GetType().Name + ": " + e.Message); more = false; }
			if (!more)
			{
				c.done = true;
				return;
			}
			c.waitFor = c.routine.Current;
			if (c.waitFor is WaitForSeconds w) c.resumeAt = Time.time + w.seconds;
		}

		static void RunCoroutines(bool fixedStep)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && (!c.owner || !c.owner.gameObject.activeInHierarchy)) c.done = true;
				if (c.done || c.steppedFrame == frameCount) continue;
				// Any other yielded value, a nested IEnumerator included, just resumes on the next
				// frame here, whereas Unity runs a yielded IEnumerator as a nested coroutine and
				// waits for it to finish.
				bool ready = c.waitFor is WaitForFixedUpdate ? fixedStep
					: fixedStep ? false
					: c.waitFor is WaitForSeconds ? Time.time >= c.resumeAt - 1e-4f
					: c.waitFor is Coroutine inner ? inner.done
					: true;
				if (ready) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Time.time + time));

		internal static void CancelInvoke(MonoBehaviour owner, string method) =>
			invokes.RemoveAll(i => i.owner == (object)owner && i.method == method);

		static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (!invokes.Contains(i)) continue;
				if (!i.owner)
					invokes.Remove(i);
				else if (i.at <= Time.time + 1e-4f)
				{
					invokes.Remove(i);
					Call(i.owner, i.method);
				}
			}
		}

		// ---------------- Instantiate ----------------

		internal static T Clone<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (Object o in map.Values)
				if (o is Component c && !(c is Transform)) Remap(c, map);
			foreach (Transform t in copy.transform.SelfAndDescendants())
				foreach (Component c in t.gameObject.components.ToArray()) ComponentAdded(c);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = (GameObject)source.ShallowCopy();
			g.destroyed = false;
			g.isPrefab = false;
			g.components = new List<Component>();
			map[source] = g;
			Transform t = (Transform)source.transform.ShallowCopy();
			t.gameObject = g;
			t.children = new List<Transform>();
			t.parentTransform = null;
			g.transform = t;
			g.components.Add(t);
			map[source.transform] = t;
			Register(g);
			if (parent != null)
			{
				parent.children.Add(t);
				t.parentTransform = parent;
			}
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				// The copy keeps every field, private and unserialized ones too, while Unity's
				// Instantiate carries over only serialized fields.
				Component copy = (Component)c.ShallowCopy();
				copy.gameObject = g;
				copy.destroyed = false;
				if (copy is MonoBehaviour m) m.awoken = m.started = false;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, t, map);
			return g;
		}

		/// <summary>Fields that pointed inside the original now point at the clone's parts.</summary>
		static void Remap(object target, Dictionary<Object, Object> map)
		{
			for (Type type = target.GetType(); type != typeof(Component) && type != null; type = type.BaseType)
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.DeclaringType == typeof(MonoBehaviour) || f.DeclaringType == typeof(Behaviour)) continue;
					f.SetValue(target, RemapValue(f.GetValue(target), map));
				}
		}

		static object RemapValue(object value, Dictionary<Object, Object> map)
		{
			switch (value)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
				case Array a:
					Array copy = (Array)a.Clone();
					for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map), i);
					return copy;
				case IList list when value.GetType().IsGenericType:
					IList newList = (IList)Activator.CreateInstance(value.GetType());
					foreach (object item in list) newList.Add(RemapValue(item, map));
					return newList;
			}
			Type type = value.GetType();
			if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Namespace != "UnityEngine")
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(value, RemapValue(f.GetValue(value), map));
			}
			return value;
		}
	}
}

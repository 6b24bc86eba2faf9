// Stand-in for the game engine's player loop and its static services (Time, Application, Input,
// Screen, PlayerPrefs, Debug, QualitySettings, SystemInfo). Engine holds the host members: scene
// builders by name, the frame loop, the log, and the input feed the example and the tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<string> log = new List<string>();
		static string levelToLoad;
		static bool building;
		static int assetDepth;

		internal class Invocation { public MonoBehaviour target; public string method; public float at, repeat; }

		/// <summary>Host: true once Application.Quit was called.</summary>
		public static bool quit;

		public static void RegisterScene(string name, Action builder) => builders[name] = builder;
		public static bool HasScene(string name) => name != null && builders.ContainsKey(name);

		/// <summary>Host: objects made inside this call are assets (prefabs), outside the scene.</summary>
		public static GameObject Prefab(Func<GameObject> make)
		{
			assetDepth++;
			try { return make(); } finally { assetDepth--; }
		}

		/// <summary>Host: drops every object, static engine state and the log; for a fresh start.</summary>
		public static void Reset()
		{
			scene.Clear(); pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); log.Clear();
			levelToLoad = null; quit = false;
			Time.Reset(); Input.Reset(); GUI.Reset(); Screen.Reset(); Physics.Reset(); QualitySettings.level = 3;
			AudioListener.volume = 1f; AudioListener.pause = false;
			Application.loadedLevelName = "";
		}

		/// <summary>Host: loads a scene at once (Application.LoadLevel waits for the frame's end).</summary>
		public static void LoadScene(string name)
		{
			foreach (var go in scene.Where(g => g && !g.transform.root.gameObject.keep).ToList()) DestroyNow(go);
			scene.RemoveAll(g => !g);
			coroutines.RemoveAll(c => !c.owner);
			invokes.RemoveAll(i => !i.target);
			Application.loadedLevelName = name;
			Time.timeSinceLevelLoad = 0f;
			RenderSettings.fog = false;
			Log("scene loaded: " + name);
			building = true;
			var before = new HashSet<GameObject>(scene);
			try { builders[name](); } finally { building = false; }
			foreach (var go in scene.Where(g => !before.Contains(g) && g.transform.parent == null).ToList()) Wake(go);
		}

		/// <summary>Host: runs one frame of dt seconds (scaled by Time.timeScale).</summary>
		public static void Step(float dt)
		{
			Time.Advance(dt);
			Input.BeginFrame();
			var resume = coroutines.ToList(); // one started in this frame first resumes in the next
			foreach (var b in Live().Where(b => !b.started).ToList())
				if (b && !b.started && b.enabled && b.gameObject.activeInHierarchy) { b.started = true; Call(b, "Start"); }
			Physics.Step();
			foreach (var b in Live().ToList()) if (Running(b)) b.EngineUpdate(Time.deltaTime);
			foreach (var b in Live().ToList()) if (Running(b) && b.started) Call(b, "Update");
			foreach (var inv in invokes.ToList())
				if (Time.time >= inv.at && inv.target)
				{
					if (inv.repeat > 0) inv.at += inv.repeat; else invokes.Remove(inv);
					if (Running(inv.target)) Call(inv.target, inv.method);
				}
			foreach (var c in resume) if (!c.done) Resume(c);
			coroutines.RemoveAll(c => c.done);
			foreach (var b in Live().ToList()) if (Running(b) && b.started) Call(b, "LateUpdate");
			GUI.BeginPass();
			foreach (var b in Live().ToList()) if (Running(b) && b.started) Call(b, "OnGUI");
			GUI.EndPass(Live().Where(Running));
			Input.EndFrame();
			foreach (var o in pendingDestroy.ToList()) DestroyNow(o);
			pendingDestroy.Clear();
			scene.RemoveAll(g => !g);
			if (levelToLoad != null) { string l = levelToLoad; levelToLoad = null; LoadScene(l); }
		}

		/// <summary>Host: runs frames at 60 a second for the given seconds.</summary>
		public static void Run(float seconds)
		{
			for (int i = 0; i < Mathf.RoundToInt(seconds * 60f) && !quit; i++) Step(1f / 60f);
		}

		public static void Log(string line) => log.Add(line);
		/// <summary>Host: the log lines written since the last call.</summary>
		public static List<string> TakeLog() { var l = log.ToList(); log.Clear(); return l; }

		internal static void RequestLoad(string name) => levelToLoad = name;

		internal static IEnumerable<Behaviour> Live() =>
			scene.Where(g => g).SelectMany(g => g.components).OfType<Behaviour>();
		static bool Running(Behaviour b) => b && b.enabled && b.gameObject.activeInHierarchy;

		internal static void Register(GameObject go)
		{
			if (assetDepth > 0) go.isAsset = true; else scene.Add(go);
		}

		internal static void Added(Component c)
		{
			if (!building && !c.gameObject.isAsset && c.gameObject.activeInHierarchy && c is Behaviour b) Awaken(b);
		}

		static void Awaken(Behaviour b)
		{
			if (b.awoken) return;
			b.awoken = true;
			Object.Fill(b, 0);
			Call(b, "Awake");
			if (b && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
		}

		/// <summary>Awake and OnEnable for the active behaviours under a new root.</summary>
		internal static void Wake(GameObject root)
		{
			if (root.isAsset) return;
			foreach (var t in root.transform.Subtree().ToList())
				if (t.gameObject.activeInHierarchy)
					foreach (var b in t.gameObject.components.OfType<Behaviour>().ToList()) Awaken(b);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			if (go.isAsset) return;
			foreach (var b in go.components.OfType<Behaviour>().ToList())
			{
				if (nowActive) { if (!b.awoken) Awaken(b); else if (b.enabled) Call(b, "OnEnable"); }
				else if (b.awoken && b.enabled) Call(b, "OnDisable");
			}
			if (!nowActive) foreach (var c in coroutines) if (c.owner && c.owner.gameObject == go) c.done = true;
		}

		static void DestroyNow(Object o)
		{
			if (!o) return;
			// A destroyed object's behaviours get OnDisable only and never OnDestroy, unlike
			// Unity, which calls OnDestroy on each awoken behaviour it destroys.
			if (o is GameObject go)
			{
				foreach (var t in go.transform.Subtree().Reverse().ToList())
				{
					foreach (var b in t.gameObject.components.OfType<Behaviour>())
						if (b.awoken && b.enabled && t.gameObject.activeInHierarchy) Call(b, "OnDisable");
					foreach (var c in t.gameObject.components) c.destroyed = true;
					t.gameObject.destroyed = true;
				}
				go.transform.SetParentRaw(null);
			}
			else if (o is Component c)
			{
				if (c is Behaviour b && b.awoken && b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		static MethodInfo[] Find(Type t, string name)
		{
			if (!methods.TryGetValue((t, name), out var m))
				methods[(t, name)] = m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && x.DeclaringType.Namespace != "UnityEngine").ToArray();
			return m;
		}

		/// <summary>Calls a message method on one component; an IEnumerator result runs as a coroutine.</summary>
		internal static bool Call(Component target, string name, object arg = null, bool hasArg = false)
		{
			var all = Find(target.GetType(), name);
			var m = all.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null ? hasArg : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
				?? all.FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return false;
			object result;
			try { result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
			catch (TargetInvocationException e) { Log("exception in " + target.GetType().Name + "." + name + ": " + Brief(e.InnerException)); return true; }
			if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
			return true;
		}

		static string Brief(Exception e) => e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim();

		internal static bool Deliver(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (var c in go.components.ToList()) if (c) any |= Call(c, name, arg, arg != null);
			return any;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		static void Resume(Coroutine c)
		{
			if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; return; }
			if (c.waitUntil >= 0f && Time.time < c.waitUntil) return;
			if (c.waitFor != null && !c.waitFor.done) return;
			c.waitUntil = -1f; c.waitFor = null;
			while (c.stack.Count > 0)
			{
				bool moved;
				try { moved = c.stack.Peek().MoveNext(); }
				catch (Exception e) { Log("exception in coroutine of " + c.owner.GetType().Name + ": " + Brief(e)); c.done = true; return; }
				if (!moved) { c.stack.Pop(); continue; }
				object y = c.stack.Peek().Current;
				if (y is WaitForSeconds w) { c.waitUntil = Time.time + w.seconds; return; }
				if (y is Coroutine other) { if (!other.done) { c.waitFor = other; return; } continue; }
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				return;
			}
			c.done = true;
		}
	}

	public sealed class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static float timeSinceLevelLoad { get; internal set; }
		internal static void Advance(float dt)
		{
			deltaTime = dt * timeScale;
			time += deltaTime;
			timeSinceLevelLoad += deltaTime;
		}
		internal static void Reset() { time = deltaTime = timeSinceLevelLoad = 0f; timeScale = 1f; }
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer, IPhonePlayer, Android }

	public sealed class Application
	{
		public static string loadedLevelName { get; internal set; } = "";
		public static void LoadLevel(string name)
		{
			if (Engine.HasScene(name)) Engine.RequestLoad(name);
			else Debug.LogError("Level '" + name + "' couldn't be loaded: it is not a registered scene", null);
		}
		public static float GetStreamProgressForLevel(string levelName) => Engine.HasScene(levelName) ? 1f : 0f;
		public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.HasScene(levelName);
		public static void Quit() { Engine.quit = true; Engine.Log("application quit"); }
		/// <summary>
		/// The platform is always LinuxPlayer and isEditor is always false here, whatever the host
		/// runs on, unlike Unity, which reports where it actually runs.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static bool isEditor => false;
		public static string unityVersion => "stand-in";
		public static string absoluteURL => "";
	}

	public sealed class Input
	{
		static readonly Dictionary<string, float> held = new Dictionary<string, float>();
		static readonly HashSet<string> queuedPress = new HashSet<string>(), pressedNow = new HashSet<string>(), releaseAfter = new HashSet<string>();
		static bool reset;
		/// <summary>Host: touches on the screen.</summary>
		public static int touchCount { get; set; }

		/// <summary>Host: holds an axis, button or key ("Horizontal", "Fire1", "left shift", "mouse 0").</summary>
		public static void Hold(string name, float value = 1f)
		{
			if (!held.ContainsKey(name) || held[name] == 0f) queuedPress.Add(name);
			held[name] = value;
		}
		public static void Release(string name) => held.Remove(name);
		/// <summary>Host: presses a key or button for the next frame only.</summary>
		public static void Press(string name) { Hold(name); releaseAfter.Add(name); }

		internal static void Reset() { held.Clear(); queuedPress.Clear(); pressedNow.Clear(); releaseAfter.Clear(); touchCount = 0; reset = false; }
		internal static void BeginFrame()
		{
			reset = false;
			pressedNow.Clear();
			pressedNow.UnionWith(queuedPress);
			queuedPress.Clear();
		}
		internal static void EndFrame()
		{
			foreach (var n in releaseAfter) held.Remove(n);
			releaseAfter.Clear();
		}

		static float Value(string name) => !reset && held.TryGetValue(name, out float v) ? v : 0f;
		static bool Down(string name) => !reset && pressedNow.Contains(name);
		/// <summary>
		/// GetAxis returns the held value at once, without the sensitivity and gravity smoothing
		/// that Unity's Input Manager applies to keyboard axes.
		/// </summary>
		public static float GetAxis(string axisName) => Value(axisName);
		public static bool GetButton(string buttonName) => Value(buttonName) != 0f;
		public static bool GetButtonDown(string buttonName) => Down(buttonName);
		public static bool GetKey(string name) => Value(name) != 0f;
		public static bool GetKeyDown(string name) => Down(name);
		public static bool GetMouseButton(int button) => Value("mouse " + button) != 0f;
		public static bool anyKeyDown => !reset && pressedNow.Count > 0;
		public static void ResetInputAxes() { reset = true; }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public sealed class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static bool fullScreen { get; set; }
		public static bool lockCursor { get; set; }
		/// <summary>
		/// A fixed list of three modes, unlike Unity, which lists the modes the monitor supports.
		/// </summary>
		public static Resolution[] resolutions => new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 }, new Resolution { width = 1280, height = 720 } };
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
		internal static void Reset() { width = 1024; height = 768; fullScreen = false; lockCursor = false; }
	}

	public sealed class QualitySettings : Object
	{
		internal static int level = 3;
		/// <summary>
		/// These names are fixed, unlike Unity, which takes them from the project's quality
		/// settings.
		/// </summary>
		public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() => level;
		public static void IncreaseLevel() => level = Math.Min(level + 1, names.Length - 1);
		public static void DecreaseLevel() => level = Math.Max(level - 1, 0);
	}

	/// <summary>
	/// Fixed values that report no graphics device, zero graphics memory and no support for
	/// shadows, image effects or render textures, unlike Unity, which reports the running hardware.
	/// </summary>
	public sealed class SystemInfo
	{
		public static string graphicsDeviceName => "no renderer (engine stand-in)";
		public static string graphicsDeviceVendor => "none";
		public static string graphicsDeviceVersion => "none";
		public static int graphicsMemorySize => 0;
		public static bool supportsShadows => false;
		public static bool supportsImageEffects => false;
		public static bool supportsRenderTextures => false;
	}

	public sealed class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		/// <summary>Host: keeps the prefs in this text file (key, tab, value a line); null keeps them in memory.</summary>
		public static void UseFile(string path)
		{
			file = path;
			values.Clear();
			if (path != null && File.Exists(path))
				foreach (var line in File.ReadAllLines(path))
				{
					int tab = line.IndexOf('\t');
					if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
				}
		}
		/// <summary>
		/// Every set or delete rewrites the whole file at once, unlike Unity, which writes prefs on
		/// PlayerPrefs.Save or when the application quits.
		/// </summary>
		static void Save()
		{
			if (file != null) File.WriteAllLines(file, values.Select(p => p.Key + "\t" + p.Value));
		}
		/// <summary>Host: every saved key.</summary>
		public static IEnumerable<string> Keys => values.Keys.ToList();
		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void DeleteKey(string key) { values.Remove(key); Save(); }
		public static int GetInt(string key) => values.TryGetValue(key, out var v) && int.TryParse(v, out int i) ? i : 0;
		public static float GetFloat(string key) =>
			values.TryGetValue(key, out var v) && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;
		public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); Save(); }
		public static void SetFloat(string key, float value) { values[key] = value.ToString("R", CultureInfo.InvariantCulture); Save(); }
	}

	public sealed class Debug
	{
		public static void Log(object message) => Engine.Log(message?.ToString());
		public static void LogError(object message) => Engine.Log("error: " + message);
		/// <summary>
		/// The context object is ignored, unlike Unity, which links the console message to that
		/// object.
		/// </summary>
		public static void LogError(object message, Object context) => LogError(message);
		/// <summary>
		/// Draws nothing, unlike Unity, which draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}
}

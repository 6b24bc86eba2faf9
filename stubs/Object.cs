// Stand-in for the game engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): hierarchy, activation, messages, coroutines and copying by Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	public class Object
	{
		[NonSerialized] internal bool destroyed;
		/// <summary>Host: an asset (prefab, clip, texture) lives outside the scene.</summary>
		[NonSerialized] internal bool isAsset;
		public string name { get; set; } = "";

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		/// <summary>
		/// Returns only the name; the engine's ToString adds the type in brackets after the name.
		/// </summary>
		public override string ToString() => name;

		public static void Destroy(Object obj) { if (obj) Engine.pendingDestroy.Add(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// Marks the root of the hierarchy even when given a child; the engine works only on
			// root objects and warns when given a child.
			if (go) go.transform.root.gameObject.keep = true;
		}
		public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).Cast<Object>().FirstOrDefault();
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = Engine.scene.Where(g => g && g.activeInHierarchy)
				.SelectMany(g => g.components).Where(c => c && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)).ToList();
			var arr = (Object[])Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr[i] = found[i];
			return arr;
		}

		public static Object Instantiate(Object original) => Instantiate(original, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Instantiate(original, t => { t.position = position; t.rotation = rotation; });

		static Object Instantiate(Object original, Action<Transform> place)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			GameObject copy = CopyHierarchy(src.transform, null, map);
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform)) { CopyFields(from, pair.Value, map); Fill(pair.Value, 0); }
			if (place != null) place(copy.transform);
			Engine.Wake(copy);
			return original is GameObject ? copy : (Object)map[original];
		}

		static GameObject CopyHierarchy(Transform src, Transform parent, Dictionary<object, object> map)
		{
			// Only the root copy gets the suffix, and not when its name already ends in it; the
			// engine appends (Clone) to the root copy even then, giving a doubled suffix.
			var go = new GameObject(src.gameObject.name.EndsWith("(Clone)") || parent != null ? src.gameObject.name : src.gameObject.name + "(Clone)", true);
			map[src.gameObject] = go;
			map[src] = go.transform;
			go.tag = src.gameObject.tag;
			go.layer = src.gameObject.layer;
			go.activeSelfValue = src.gameObject.activeSelf;
			go.transform.SetParentRaw(parent);
			go.transform.localPosition = src.localPosition;
			go.transform.localRotation = src.localRotation;
			go.transform.localScale = src.localScale;
			foreach (var c in src.gameObject.components.Skip(1))
			{
				var nc = (Component)Activator.CreateInstance(c.GetType());
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (var child in src.children.ToList()) CopyHierarchy(child, go.transform, map);
			return go;
		}

		// Public fields of the game's types, every field of the engine's own, as a saved scene keeps them.
		static IEnumerable<FieldInfo> SerializedFields(Type t)
		{
			// Private fields of game types are never copied here, while the engine also copies
			// private fields that carry its SerializeField attribute.
			for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || t.Namespace == "UnityEngine")) yield return f;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (var f in SerializedFields(from.GetType()))
				if (TryCopy(f.GetValue(from), f.FieldType, map, out object v)) f.SetValue(to, v);
		}

		/// <summary>As a loaded scene has them: no saved array, string or data object of a game
		/// script is null (arrays are empty, data objects are made).</summary>
		internal static void Fill(object o, int depth)
		{
			if (depth > 7) return;
			for (Type t = o.GetType(); t != null && t.Namespace != "UnityEngine" && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					Type ft = f.FieldType;
					object v = f.GetValue(o);
					if (ft == typeof(string)) { if (v == null) f.SetValue(o, ""); }
					else if (ft.IsArray)
					{
						var arr = (Array)v ?? Array.CreateInstance(ft.GetElementType(), 0);
						f.SetValue(o, arr);
						for (int i = 0; i < arr.Length; i++)
							if (Made(ft.GetElementType(), arr.GetValue(i), depth, out object e)) arr.SetValue(e, i);
					}
					else if (Made(ft, v, depth, out object made)) f.SetValue(o, made);
				}
		}

		static bool Made(Type t, object v, int depth, out object made)
		{
			made = v;
			if (t.IsValueType || typeof(Object).IsAssignableFrom(t) || !t.IsDefined(typeof(SerializableAttribute), false) || t.IsArray) return false;
			if (made == null) made = Activator.CreateInstance(t);
			Fill(made, depth + 1);
			return true;
		}

		static bool TryCopy(object value, Type type, Dictionary<object, object> map, out object result)
		{
			result = value;
			if (value == null || value is string || type.IsValueType) return true;
			if (value is Object o) { if (map.TryGetValue(o, out object m)) result = m; return true; }
			if (value is Array arr)
			{
				var et = arr.GetType().GetElementType();
				var na = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) { TryCopy(arr.GetValue(i), et, map, out object e); na.SetValue(e, i); }
				result = na;
				return true;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				var et = value.GetType().GetGenericArguments()[0];
				var nl = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list) { TryCopy(item, et, map, out object e); nl.Add(e); }
				result = nl;
				return true;
			}
			if (value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
			{
				var copy = Activator.CreateInstance(value.GetType());
				CopyFields(value, copy, map);
				result = copy;
				return true;
			}
			return false;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true, keep;
		string tagValue = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool quiet)
		{
			this.name = name;
			Attach(new Transform());
			Engine.Register(this);
		}

		internal void Attach(Component c)
		{
			c.gameObject = this;
			components.Add(c);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is accepted here; the engine throws when the tag is not defined in its tag
		/// list.
		/// </summary>
		public string tag { get => tagValue; set => tagValue = value; }
		public bool activeSelf => activeSelfValue;
		public bool activeInHierarchy => activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (value == activeSelfValue) return;
			var before = transform.Subtree().Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();
			activeSelfValue = value;
			foreach (var (go, was) in before)
				if (go.activeInHierarchy != was) Engine.ActiveChanged(go, !was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(type);
			Fill(c, 0);
			Attach(c);
			Engine.Added(c);
			return c;
		}

		public Component GetComponent(Type type) => components.FirstOrDefault(c => c && type.IsInstanceOfType(c));
		public T GetComponent<T>() where T : class => GetComponent(typeof(T)) as T;
		public Component GetComponent(string type) => components.FirstOrDefault(c => c && c.GetType().Name == type);
		public T GetComponentInChildren<T>() where T : class =>
			transform.Subtree().Where(t => t.gameObject.activeInHierarchy).Select(t => t.gameObject.GetComponent<T>()).FirstOrDefault(c => c != null);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class =>
			transform.Subtree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.components).Where(c => c).OfType<T>().ToArray();

		public Animation animation => GetComponent<Animation>();
		public AudioSource audio => GetComponent<AudioSource>();
		public Camera camera => GetComponent<Camera>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Renderer renderer => GetComponent<Renderer>();

		public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Deliver(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (var t in transform.Subtree().ToList())
				if (t.gameObject == this || t.gameObject.activeInHierarchy) any |= Engine.Deliver(t.gameObject, methodName, parameter);
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
		/// <summary>
		/// A tag that is not defined just gives no match here; the engine throws for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) =>
			Engine.scene.Where(g => g && g.activeInHierarchy && g.tag == tag).ToArray();
		/// <summary>
		/// Matches the whole name only; the engine also reads a name with slashes as a path through
		/// the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g && g.activeInHierarchy && g.name == name);
	}

	public class Component : Object
	{
		[field: NonSerialized] public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public Animation animation => gameObject.animation;
		public AudioSource audio => gameObject.audio;
		public Camera camera => gameObject.camera;
		public Rigidbody rigidbody => gameObject.rigidbody;
		public Renderer renderer => gameObject.renderer;
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
		public Component GetComponent(string type) => gameObject.GetComponent(type);
		public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class => gameObject.GetComponentsInChildren<T>(includeInactive);
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObject.SendMessage(methodName, value, options);
		public void BroadcastMessage(string methodName) => gameObject.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object parameter) => gameObject.BroadcastMessage(methodName, parameter);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, options);
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => gameObject.BroadcastMessage(methodName, parameter, options);
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;
		public bool enabled
		{
			get => enabledValue;
			set
			{
				if (value == enabledValue) return;
				enabledValue = value;
				if (gameObject && gameObject.activeInHierarchy && awoken) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}
		[NonSerialized] internal bool awoken, started;
		/// <summary>Engine-side work each frame (animation time, sound length).</summary>
		internal virtual void EngineUpdate(float dt) { }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal float waitUntil = -1f;
		internal Coroutine waitFor;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, at = Time.time + time, repeat = -1f });
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, at = Time.time + time, repeat = repeatRate });
	}

	public class Transform : Component
	{
		Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		internal void SetParentRaw(Transform p)
		{
			parentValue?.children.Remove(this);
			parentValue = p;
			p?.children.Add(this);
		}
		internal IEnumerable<Transform> Subtree()
		{
			yield return this;
			foreach (var c in children.ToList())
				foreach (var t in c.Subtree()) yield return t;
		}

		public Transform parent
		{
			get => parentValue;
			set
			{
				// Only world position and rotation are kept across the reparenting and localScale
				// stays as it was, whereas the engine also adjusts localScale to keep the world
				// scale.
				Vector3 p = position; Quaternion r = rotation;
				SetParentRaw(value);
				position = p; rotation = r;
			}
		}
		public Transform root => parentValue == null ? this : parentValue.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public Vector3 position
		{
			get => parentValue == null ? localPosition : parentValue.TransformPoint(localPosition);
			set => localPosition = parentValue == null ? value : parentValue.InverseTransformPoint(value);
		}
		public Quaternion rotation
		{
			get => parentValue == null ? localRotation : parentValue.rotation * localRotation;
			set => localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value;
		}
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
		public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value, Vector3.up); }
		public Vector3 up => rotation * Vector3.up;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 lossyScale => parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale);

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentValue == null ? local : parentValue.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 local = parentValue == null ? p : parentValue.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (local - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}
		public Vector3 TransformDirection(Vector3 d) => rotation * d;
		public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
	}
}

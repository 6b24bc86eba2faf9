// Stand-in for the game engine's animation, audio, camera and renderer components. Nothing is
// drawn or heard: clip times advance, sounds started are written to the engine's log, and the
// camera projects points for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum AnimationBlendMode { Blend, Additive }
	public enum AudioRolloffMode { Logarithmic, Linear }
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public sealed class AnimationClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public class TrackedReference
	{
		public static bool operator ==(TrackedReference a, TrackedReference b) => ReferenceEquals(a, b);
		public static bool operator !=(TrackedReference a, TrackedReference b) => !ReferenceEquals(a, b);
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => base.GetHashCode();
	}

	[Serializable]
	public sealed class AnimationState : TrackedReference
	{
		public string name { get; set; }
		public AnimationClip clip { get; set; }
		public float length => clip ? clip.length : 0f;
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public bool enabled { get; set; }
		/// <summary>
		/// Does nothing here; the engine then limits the state to that transform and its children.
		/// </summary>
		public void AddMixingTransform(Transform mix) { }
	}

	public sealed class Animation : Behaviour
	{
		public List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);

		public void AddClip(AnimationClip clip, string newName)
		{
			// a clip added under another name is a copy that carries that name
			if (clip.name != newName) clip = new AnimationClip { name = newName, length = clip.length };
			states.RemoveAll(s => s.name == newName);
			states.Add(new AnimationState { name = newName, clip = clip });
			if (this.clip == null) this.clip = clip;
		}

		public bool isPlaying => states.Any(s => s.enabled);
		public bool IsPlaying(string name) => this[name]?.enabled == true;

		public bool Play() => clip && Play(clip.name);
		public bool Play(string animation)
		{
			var s = this[animation];
			if (s == null) return false;
			foreach (var o in states.Where(o => o != s && o.layer == s.layer)) { o.enabled = false; o.weight = 0f; }
			if (!s.enabled) s.time = 0f;
			s.enabled = true; s.weight = 1f;
			return true;
		}
		/// <summary>
		/// Plays at once and ignores fadeLength; the engine blends the other animations on the
		/// layer out over that time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) => Play(animation);
		public void Stop() { foreach (var s in states) Stop(s); }
		public void Stop(string name) { var s = this[name]; if (s != null) Stop(s); }
		static void Stop(AnimationState s) { s.enabled = false; s.weight = 0f; s.time = 0f; }

		internal override void EngineUpdate(float dt)
		{
			foreach (var s in states.Where(s => s.enabled))
			{
				s.time += dt * s.speed;
				if (s.time < s.length || s.length <= 0f) continue;
				if (s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong) s.time = Mathf.Repeat(s.time, s.length);
				else if (s.wrapMode != WrapMode.ClampForever) Stop(s);
			}
		}
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		float endsAt = -1f, pausedLeft = -1f;
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public float minDistance = 1f;
		public AudioRolloffMode rolloffMode;
		public bool playOnAwake = true;
		public bool isPlaying => clip && endsAt >= 0f && (loop || Time.time < endsAt);

		public void Play()
		{
			if (!clip) return;
			endsAt = Time.time + (pausedLeft >= 0f ? pausedLeft : clip.length);
			if (pausedLeft < 0f) Engine.Log("sound: " + clip.name + (loop ? " (loop)" : ""));
			pausedLeft = -1f;
		}
		public void Stop() { endsAt = -1f; pausedLeft = -1f; }
		public void Pause()
		{
			if (isPlaying) pausedLeft = endsAt - Time.time;
			endsAt = -1f;
		}
		/// <summary>
		/// volumeScale is ignored and the sound is only logged; the engine plays the clip with its
		/// volume scaled by volumeScale.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip) Engine.Log("sound: " + clip.name); }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { if (clip) Engine.Log("sound: " + clip.name); }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		/// <summary>
		/// A float here; the engine's pixelWidth and pixelHeight are ints.
		/// </summary>
		public float pixelWidth => Screen.width;
		public float pixelHeight => Screen.height;

		public static Camera main => Engine.scene.Where(g => g && g.activeInHierarchy && g.tag == "MainCamera")
			.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = transform.InverseTransformPoint(position);
			float aspect = pixelWidth / pixelHeight, nx, ny;
			if (orthographic) { nx = v.x / (orthographicSize * aspect); ny = v.y / orthographicSize; }
			else
			{
				float f = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
				nx = v.x / v.z * f / aspect; ny = v.y / v.z * f;
			}
			return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, v.z);
		}
	}

	public class Texture : Object
	{
		public int width { get; set; } = 1;
		public int height { get; set; } = 1;
	}

	public sealed class Texture2D : Texture
	{
		internal Color[] pixels;
		public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new Color[width * height]; }
		public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
		public void Apply() { }
	}

	public sealed class MovieTexture : Texture
	{
		public float duration { get; set; } = 1f;
		public AudioClip audioClip { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
	}

	public class Material : Object
	{
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
	}

	/// <summary>The loaded scene's render settings: only its fog switch (off in a new scene).</summary>
	public sealed class RenderSettings
	{
		public static bool fog { get; set; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
		public Material[] sharedMaterials = new Material[0];
	}

	public sealed class LineRenderer : Renderer
	{
		public Vector3[] points = new Vector3[0];
		public void SetVertexCount(int count) => Array.Resize(ref points, count);
		public void SetPosition(int index, Vector3 position) => points[index] = position;
	}

	public sealed class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}

	/// <summary>No navigation mesh: the path is the straight line to the destination.</summary>
	public sealed class NavMeshAgent : Behaviour
	{
		public NavMeshPath path { get; private set; } = new NavMeshPath();
		/// <summary>
		/// Nothing here moves the agent's transform along its path, whatever these flags hold; the
		/// engine's agent walks the path itself when updatePosition is on.
		/// </summary>
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool pathPending => false;
		public bool hasPath => path.corners.Length > 1;
		public Vector3 steeringTarget => hasPath ? path.corners[1] : transform.position;
		public bool SetDestination(Vector3 target)
		{
			path = new NavMeshPath { corners = new[] { transform.position, target } };
			return true;
		}
		public void ResetPath() => path = new NavMeshPath();
	}

	public class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}
}

// Stand-in for the game engine's physics: plain box colliders in world space, rays and
// lines against them, a character controller stopped by what is below it, and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public abstract class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		public Vector3 center;
		/// <summary>World-space box this collider fills.</summary>
		internal abstract (Vector3 min, Vector3 max) Bounds();
		internal bool Live => this && enabled && gameObject.activeInHierarchy;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		/// <summary>
		/// The box stays aligned to the world axes whatever the transform's rotation, unlike Unity,
		/// whose box collider turns with its object.
		/// </summary>
		internal override (Vector3 min, Vector3 max) Bounds()
		{
			Vector3 c = transform.TransformPoint(center), s = transform.lossyScale;
			Vector3 h = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f;
			return (c - h, c + h);
		}
	}

	/// <summary>An upright box of radius and height around its centre.</summary>
	public class CharacterController : Collider
	{
		public float height = 2f;
		public float radius = 0.5f;
		public float slopeLimit = 45f;
		/// <summary>Ground this close below still counts: the controller settles onto it.</summary>
		public float skinWidth = 0.08f;
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		internal override (Vector3 min, Vector3 max) Bounds()
		{
			Vector3 c = transform.position + center, h = new Vector3(radius, height * 0.5f, radius);
			return (c - h, c + h);
		}

		/// <summary>
		/// Only downward motion meets anything here: the controller is set onto ground below it but
		/// never stopped by walls or ceilings, so Sides and Above are never returned, unlike Unity,
		/// which blocks and slides the controller in every direction.
		/// </summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			var flags = CollisionFlags.None;
			var (min, max) = Bounds();
			float bottom = min.y;
			Vector3 target = start + motion;
			isGrounded = false;
			if (motion.y <= 0f)
			{
				// the highest solid top between the old and the new bottom, under the footprint
				float best = float.NegativeInfinity;
				foreach (var c in Physics.Solids(this))
				{
					var (cmin, cmax) = c.Bounds();
					bool under = target.x + radius > cmin.x && target.x - radius < cmax.x && target.z + radius > cmin.z && target.z - radius < cmax.z;
					if (under && cmax.y <= bottom + 0.01f + 0.3f && cmax.y >= bottom + motion.y - skinWidth && cmax.y > best) best = cmax.y;
				}
				if (!float.IsNegativeInfinity(best))
				{
					target.y = start.y + (best - bottom);
					isGrounded = true;
					flags |= CollisionFlags.Below;
				}
			}
			transform.position = target;
			velocity = Time.deltaTime > 0f ? (target - start) / Time.deltaTime : Vector3.zero;
			return flags;
		}
	}

	/// <summary>
	/// Holds only freezeRotation; no gravity or forces ever move it, unlike Unity's Rigidbody.
	/// </summary>
	public class Rigidbody : Component
	{
		public bool freezeRotation;
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform => collider ? collider.transform : null;
	}

	public class Physics
	{
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		internal static void Reset() => touching.Clear();

		internal static IEnumerable<Collider> All() =>
			Engine.scene.Where(g => g && g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.Live).ToList();
		internal static IEnumerable<Collider> Solids(Collider except) =>
			All().Where(c => !c.isTrigger && c != except && c.transform.root != except.transform.root);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default;
			Vector3 d = direction.normalized;
			float best = distance;
			bool hit = false;
			foreach (var c in All())
			{
				// Triggers are always skipped, unlike Unity, whose raycasts hit triggers by
				// default.
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				var (min, max) = c.Bounds();
				if (Slab(origin, d, min, max, out float t, out Vector3 n) && t <= best)
				{
					best = t; hit = true;
					hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
				}
			}
			return hit;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) =>
			Raycast(origin, direction, out hitInfo, distance, -1);
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) =>
			Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) =>
			Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) => Linecast(start, end, out hitInfo, -1);
		public static bool Linecast(Vector3 start, Vector3 end) => Linecast(start, end, out _, -1);

		// Ray against an axis-aligned box; a ray starting inside it does not hit it.
		static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out Vector3 normal)
		{
			float tmin = 0f, tmax = float.PositiveInfinity;
			int axis = -1;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				float oi = o[i], di = d[i], lo = min[i], hi = max[i];
				if (Math.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) { t = 0; return false; } continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) (t1, t2) = (t2, t1);
				if (t1 > tmin) { tmin = t1; axis = i; }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) { t = 0; return false; }
			}
			t = tmin;
			if (axis < 0) return false;
			if (axis >= 0)
			{
				float s = -Math.Sign(d[axis]);
				normal = axis == 0 ? new Vector3(s, 0, 0) : axis == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s);
			}
			return true;
		}

		/// <summary>Trigger messages between trigger colliders and character controllers.</summary>
		internal static void Step()
		{
			var all = All().ToList();
			var now = new HashSet<(Collider, Collider)>();
			// Only character controllers are paired with triggers, so an object with a Rigidbody
			// gets no trigger messages, unlike in Unity.
			foreach (var trig in all.Where(c => c.isTrigger))
				foreach (var body in all.OfType<CharacterController>())
				{
					if (body.transform.root == trig.transform.root) continue;
					var (a0, a1) = trig.Bounds();
					var (b0, b1) = body.Bounds();
					if (a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z) now.Add((trig, body));
				}
			foreach (var p in now)
				Send(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in touching.Where(p => !now.Contains(p)).ToList())
				if (p.Item1 && p.Item2) Send(p, "OnTriggerExit");
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Send((Collider trig, Collider body) p, string message)
		{
			Engine.Deliver(p.trig.gameObject, message, p.body);
			if (p.trig && p.body) Engine.Deliver(p.body.gameObject, message, p.trig);
		}
	}
}

// Stand-in for the Unity engine: 2D colliders in world space (boxes and circles), Physics2D queries
// (Raycast, Overlap*, BoxCast) with layer masks, and trigger messages (OnTriggerEnter2D/Stay2D/Exit2D)
// for every overlapping pair where one side is a trigger. No contact solver. The few 3D members the
// scripts name (Collider, Rigidbody, CharacterController, Physics.Raycast) keep plain state.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public PhysicsMaterial2D sharedMaterial;

		public Bounds bounds { get { return new Bounds(WorldCenter(), (Vector3)(WorldExtents() * 2f)); } }

		internal Vector2 WorldCenter()
		{
			Vector3 s = transform.lossyScale;
			return (Vector2)transform.position + (Vector2)(transform.rotation * new Vector3(offset.x * s.x, offset.y * s.y, 0f));
		}

		internal virtual Vector2 WorldExtents() { return Vector2.zero; }

		/// <summary>Whether a point is inside (boxes as their world bounds).</summary>
		internal virtual bool Contains(Vector2 p) { return bounds.Contains(new Vector3(p.x, p.y, bounds.center.z)); }

		internal bool Usable(int mask)
		{
			return enabled && !_destroyed && gameObject.activeInHierarchy && (mask & (1 << gameObject.layer)) != 0;
		}

		public bool IsTouching(Collider2D other) { return Physics2D.Overlaps(this, other); }
		public bool OverlapPoint(Vector2 p) { return Contains(p); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		/// <summary>
		/// These are the extents of the rotated box's axis-aligned bounds. The overlap and cast
		/// tests use them, so a rotated box acts as its larger bounding box, while Unity tests the
		/// rotated shape itself.
		/// </summary>
		internal override Vector2 WorldExtents()
		{
			Vector3 s = transform.lossyScale;
			float ex = Mathf.Abs(size.x * s.x) * 0.5f, ey = Mathf.Abs(size.y * s.y) * 0.5f;
			float a = transform.eulerAngles.z * Mathf.Deg2Rad, c = Mathf.Abs(Mathf.Cos(a)), sn = Mathf.Abs(Mathf.Sin(a));
			return new Vector2(c * ex + sn * ey, sn * ex + c * ey);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius() { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
		internal override Vector2 WorldExtents() { float r = WorldRadius(); return new Vector2(r, r); }
		internal override bool Contains(Vector2 p) { return (p - WorldCenter()).sqrMagnitude <= WorldRadius() * WorldRadius(); }
	}

	public class PhysicsMaterial2D : Object
	{
		public float bounciness;
		public float friction = 0.4f;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;
		public Vector2 normal;
		public float distance;
		public float fraction;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers = true;

		static IEnumerable<Collider2D> All(int mask)
		{
			foreach (Object o in Engine.LiveObjects(typeof(Collider2D), false))
			{
				Collider2D c = (Collider2D)o;
				if (c.Usable(mask) && (queriesHitTriggers || !c.isTrigger)) yield return c;
			}
		}

		internal static bool Overlaps(Collider2D a, Collider2D b)
		{
			CircleCollider2D ca = a as CircleCollider2D, cb = b as CircleCollider2D;
			if (ca != null && cb != null)
			{
				float r = ca.WorldRadius() + cb.WorldRadius();
				return (ca.WorldCenter() - cb.WorldCenter()).sqrMagnitude <= r * r;
			}
			if (ca != null || cb != null)
			{
				CircleCollider2D c = ca ?? cb;
				Collider2D box = ca != null ? b : a;
				Bounds bb = box.bounds;
				Vector2 p = c.WorldCenter();
				Vector2 q = new Vector2(Mathf.Clamp(p.x, bb.min.x, bb.max.x), Mathf.Clamp(p.y, bb.min.y, bb.max.y));
				return (p - q).sqrMagnitude <= c.WorldRadius() * c.WorldRadius();
			}
			return AreaOverlaps(a.bounds, b.bounds.min, b.bounds.max);
		}

		static bool AreaOverlaps(Bounds b, Vector2 min, Vector2 max)
		{
			return b.min.x <= max.x && b.max.x >= min.x && b.min.y <= max.y && b.max.y >= min.y;
		}

		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			Vector2 min = new Vector2(Mathf.Min(pointA.x, pointB.x), Mathf.Min(pointA.y, pointB.y));
			Vector2 max = new Vector2(Mathf.Max(pointA.x, pointB.x), Mathf.Max(pointA.y, pointB.y));
			List<Collider2D> r = new List<Collider2D>();
			foreach (Collider2D c in All(layerMask))
			{
				CircleCollider2D cc = c as CircleCollider2D;
				if (cc != null)
				{
					Vector2 p = cc.WorldCenter();
					Vector2 q = new Vector2(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y));
					if ((p - q).sqrMagnitude <= cc.WorldRadius() * cc.WorldRadius()) r.Add(c);
				}
				else if (AreaOverlaps(c.bounds, min, max)) r.Add(c);
			}
			return r.ToArray();
		}

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = OverlapAreaAll(pointA, pointB, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> r = new List<Collider2D>();
			foreach (Collider2D c in All(layerMask))
			{
				CircleCollider2D cc = c as CircleCollider2D;
				if (cc != null)
				{
					float rr = cc.WorldRadius() + radius;
					if ((cc.WorldCenter() - point).sqrMagnitude <= rr * rr) r.Add(c);
					continue;
				}
				Bounds b = c.bounds;
				Vector2 q = new Vector2(Mathf.Clamp(point.x, b.min.x, b.max.x), Mathf.Clamp(point.y, b.min.y, b.max.y));
				if ((point - q).sqrMagnitude <= radius * radius) r.Add(c);
			}
			return r.ToArray();
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider2D c in All(layerMask)) if (c.Contains(point)) return c;
			return null;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = Cast(origin, Vector2.zero, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, Vector2.zero, direction, distance, layerMask).ToArray();
		}

		/// <summary>
		/// The angle is ignored and the box is swept axis-aligned, while Unity rotates the box by
		/// that angle.
		/// </summary>
		public static RaycastHit2D[] BoxCastAll(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, size * 0.5f, direction, distance, layerMask).ToArray();
		}

		public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = Cast(origin, size * 0.5f, direction, distance, layerMask);
			return hits.Count > 0 ? hits[0] : new RaycastHit2D();
		}

		/// <summary>Sweeps a box of the given half size (zero for a ray) against each collider's
		/// bounds, nearest first. A cast that starts inside a collider hits it at distance 0.</summary>
		static List<RaycastHit2D> Cast(Vector2 origin, Vector2 half, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 d = direction.normalized;
			foreach (Collider2D c in All(layerMask))
			{
				Bounds b = c.bounds;
				Vector2 min = (Vector2)b.min - half, max = (Vector2)b.max + half;
				float tEnter = 0f, tExit = distance;
				Vector2 normal = -d;
				bool miss = false;
				for (int axis = 0; axis < 2 && !miss; axis++)
				{
					float o = origin[axis], v = d[axis], lo = min[axis], hi = max[axis];
					if (Mathf.Abs(v) < 1e-8f)
					{
						if (o < lo || o > hi) miss = true;
						continue;
					}
					float t1 = (lo - o) / v, t2 = (hi - o) / v;
					Vector2 n = Vector2.zero;
					n[axis] = -Mathf.Sign(v);
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > tEnter) { tEnter = t1; normal = n; }
					if (t2 < tExit) tExit = t2;
					if (tEnter > tExit) miss = true;
				}
				if (miss || tExit < 0f) continue;
				CircleCollider2D cc = c as CircleCollider2D;
				if (cc != null && half == Vector2.zero)
				{
					Vector2 m = origin - cc.WorldCenter();
					float r = cc.WorldRadius(), bq = Vector2.Dot(m, d), cq = m.sqrMagnitude - r * r;
					if (cq > 0f && bq > 0f) continue;
					float disc = bq * bq - cq;
					if (disc < 0f) continue;
					tEnter = Mathf.Max(0f, -bq - Mathf.Sqrt(disc));
					if (tEnter > distance) continue;
					normal = tEnter > 0f ? (origin + d * tEnter - cc.WorldCenter()).normalized : -d;
				}
				Vector2 point = origin + d * tEnter;
				hits.Add(new RaycastHit2D { collider = c, point = point, normal = normal, distance = tEnter, fraction = float.IsInfinity(distance) ? 0f : tEnter / distance });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}

		static HashSet<long> _touching = new HashSet<long>();
		static readonly Dictionary<long, KeyValuePair<Collider2D, Collider2D>> _pairs = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();

		/// <summary>Sends the trigger messages for this frame's overlapping pairs.</summary>
		internal static void StepTriggers()
		{
			List<Collider2D> all = new List<Collider2D>(All(AllLayers));
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider2D a = all[i], b = all[j];
					// No Rigidbody2D is needed here, while Unity sends trigger messages only when
					// at least one collider of the pair has a Rigidbody2D.
					if ((!a.isTrigger && !b.isTrigger) || a.gameObject == b.gameObject || !Overlaps(a, b)) continue;
					long key = a._id < b._id ? ((long)a._id << 32) | (uint)b._id : ((long)b._id << 32) | (uint)a._id;
					now.Add(key);
					_pairs[key] = new KeyValuePair<Collider2D, Collider2D>(a, b);
					Send(a, b, _touching.Contains(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
				}
			}
			foreach (long key in _touching)
			{
				if (now.Contains(key)) continue;
				KeyValuePair<Collider2D, Collider2D> p = _pairs[key];
				if (p.Key != null && p.Value != null) Send(p.Key, p.Value, "OnTriggerExit2D");
				_pairs.Remove(key);
			}
			_touching = now;
		}

		static void Send(Collider2D a, Collider2D b, string message)
		{
			if (a != null && b != null && !a._destroyed) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
			if (a != null && b != null && !b._destroyed) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
		}

		internal static void ResetPhysics() { _touching.Clear(); _pairs.Clear(); queriesHitTriggers = true; }
	}

	public static partial class Engine
	{
		static partial void StepPhysics() { Physics2D.StepTriggers(); }
	}

	// ---- the 3D members named by the scripts: plain state ----

	public class Collider : Component
	{
		public bool enabled = true;
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public Bounds bounds { get { return new Bounds(transform.position + center, Vector3.Scale(size, transform.lossyScale)); } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
	}

	public static class Physics
	{
		/// <summary>Ray against the bounds of the 3D colliders in the mask, nearest first.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray, out hitInfo, maxDistance, layerMask, null); }

		internal static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, Collider ignore)
		{
			hitInfo = new RaycastHit();
			float best = maxDistance;
			foreach (Object o in Engine.LiveObjects(typeof(Collider), false))
			{
				Collider c = (Collider)o;
				if (c == ignore || !c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				float tEnter = 0f, tExit = maxDistance;
				bool miss = false;
				for (int axis = 0; axis < 3 && !miss; axis++)
				{
					float org = ray.origin[axis], v = ray.direction[axis];
					if (Mathf.Abs(v) < 1e-8f) { if (org < b.min[axis] || org > b.max[axis]) miss = true; continue; }
					float t1 = (b.min[axis] - org) / v, t2 = (b.max[axis] - org) / v;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					tEnter = Mathf.Max(tEnter, t1);
					tExit = Mathf.Min(tExit, t2);
					if (tEnter > tExit) miss = true;
				}
				// A ray whose origin lies inside the bounds hits at distance 0 here, while Unity's
				// 3D Raycast does not report colliders that contain its origin.
				if (miss || tEnter > best) continue;
				best = tEnter;
				// The normal is the reversed ray direction, not the surface normal that Unity
				// reports.
				hitInfo = new RaycastHit { collider = c, point = ray.GetPoint(tEnter), normal = -ray.direction, distance = tEnter };
			}
			return hitInfo.collider != null;
		}
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	/// <summary>Moves by the motion given; grounded when the move ended at or below a 3D collider's top.</summary>
	public class CharacterController : Collider
	{
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			RaycastHit hit;
			isGrounded = false;
			// Only a downward ray from the centre can ground the controller, and the move is never
			// blocked sideways or upward, so Sides and Above are never returned. Unity's
			// controller collides in every direction.
			if (motion.y <= 0f && Physics.Raycast(new Ray(start, Vector3.down), out hit, bounds.extents.y - motion.y, -1, this))
			{
				motion.y = -(hit.distance - bounds.extents.y);
				isGrounded = true;
			}
			transform.position = start + motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			return isGrounded ? CollisionFlags.Below : CollisionFlags.None;
		}
	}
}

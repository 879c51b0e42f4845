// A plain stand-in for the engine's physics: every collider is an axis-aligned box, rays and the
// character controller test boxes, and overlapping triggers send their messages (shared/ENGINE.md).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Every collider here is an axis-aligned box built from Size, with rotation ignored, unlike
	/// Unity, which uses each collider's true, rotated shape.
	/// </summary>
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		internal virtual Vector3 Size { get { return new Vector3(1, 1, 1); } }
		public Bounds bounds
		{
			get
			{
				Vector3 a = transform.TransformPoint(center - Size / 2), b = transform.TransformPoint(center + Size / 2);
				Vector3 lo = Vector3.Min(a, b);
				return new Bounds((a + b) / 2, Vector3.Max(a, b) - lo);
			}
		}
		internal bool live { get { return !destroyed && enabled && gameObject.live; } }
	}

	public sealed class BoxCollider : Collider { public Vector3 size = new Vector3(1, 1, 1); internal override Vector3 Size { get { return size; } } }
	public sealed class SphereCollider : Collider { public float radius = 0.5f; internal override Vector3 Size { get { return new Vector3(1, 1, 1) * (2 * radius); } } }
	/// <summary>
	/// A mesh collider is a unit box here whatever the mesh, unlike Unity, which collides with the
	/// mesh itself.
	/// </summary>
	public sealed class MeshCollider : Collider { }
	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f, height = 2;
		internal override Vector3 Size { get { return new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius); } }
	}

	/// <summary>
	/// Nothing is simulated, no gravity, velocity or forces; here a rigidbody on the object or an
	/// ancestor only lets its colliders raise trigger messages.
	/// </summary>
	public sealed class Rigidbody : Component { }

	public sealed class ControllerColliderHit
	{
		public Collider collider;
		public Vector3 normal, point;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	/// <summary>
	/// Holds only the collider, unlike Unity's hit, which also gives the point, normal and
	/// distance.
	/// </summary>
	public struct RaycastHit
	{
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public sealed class CharacterController : CapsuleCollider
	{
		public bool isGrounded;

		public void Move(Vector3 motion)
		{
			isGrounded = false;
			MoveAxis(0, motion.x);
			MoveAxis(1, motion.y);
			// Motion on z moves the controller without any collision test, unlike Unity, which
			// blocks it as it does on x and y.
			transform.position += new Vector3(0, 0, motion.z);
		}

		void MoveAxis(int axis, float d)
		{
			if (d == 0) return;
			const float eps = 1e-4f, skin = 0.08f;
			Bounds me = bounds;
			float reach = d, lead = d > 0 ? Get(me.max, axis) : Get(me.min, axis);
			Collider stop = null;
			foreach (Collider c in Physics.Live())
			{
				if (c.isTrigger || c.transform.root == transform.root && IsUnder(c.transform, transform)) continue;
				Bounds b = c.bounds;
				if (!Physics.Overlap(me, b, axis)) continue;
				float face = d > 0 ? Get(b.min, axis) - lead : Get(b.max, axis) - lead;
				if (d > 0 ? face < -skin || face > reach + eps : face > skin || face < reach - eps) continue;
				reach = d > 0 ? Math.Max(0, face) : Math.Min(0, face);
				stop = c;
			}
			Vector3 step = axis == 0 ? new Vector3(reach, 0, 0) : new Vector3(0, reach, 0);
			transform.position += step;
			if (stop == null) return;
			if (axis == 1 && d < 0) isGrounded = true;
			Vector3 normal = axis == 0 ? new Vector3(-Math.Sign(d), 0, 0) : new Vector3(0, -Math.Sign(d), 0);
			Vector3 point = transform.TransformPoint(center) - Vector3.Scale(normal, bounds.extents);
			gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = stop, normal = normal, point = point }, SendMessageOptions.DontRequireReceiver);
		}

		static bool IsUnder(Transform t, Transform root)
		{
			for (; t != null; t = t.parent) if (t == root) return true;
			return false;
		}
		static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : v.y; }
	}

	public static class Physics
	{
		internal static IEnumerable<Collider> Live()
		{
			return Engine.objects.ToList().Where(o => o.live).SelectMany(o => o.components.OfType<Collider>()).Where(c => c.live).ToList();
		}

		/// <summary>Whether the boxes overlap on the axes other than the one given (-1: all).</summary>
		internal static bool Overlap(Bounds a, Bounds b, int except)
		{
			const float eps = 1e-4f;
			return (except == 0 || a.min.x < b.max.x - eps && b.min.x < a.max.x - eps)
				&& (except == 1 || a.min.y < b.max.y - eps && b.min.y < a.max.y - eps)
				&& a.min.z < b.max.z && b.min.z < a.max.z;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, -1);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			Vector3 dir = direction / direction.magnitude;
			foreach (Collider c in Live())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float enter = Enter(origin, dir, c.bounds);
				if (enter >= 0 && enter <= distance && enter < best)
				{
					best = enter;
					hitInfo = new RaycastHit { collider = c };
				}
			}
			return hitInfo.collider != null;
		}

		/// <summary>Where the ray enters the box, or -1 when it misses or starts inside.</summary>
		static float Enter(Vector3 o, Vector3 d, Bounds b)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, lo = { b.min.x, b.min.y, b.min.z }, hi = { b.max.x, b.max.y, b.max.z };
			for (int i = 0; i < 3; i++)
			{
				if (ds[i] == 0) { if (os[i] < lo[i] || os[i] > hi[i]) return -1; continue; }
				float t1 = (lo[i] - os[i]) / ds[i], t2 = (hi[i] - os[i]) / ds[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			return tmin <= tmax && tmin >= 0 ? tmin : -1;
		}

		internal static Collider UnderScreenPoint(Vector3 screen)
		{
			Camera cam = Camera.main;
			if (!cam) return null;
			Vector3 p = cam.ScreenToWorldPoint(screen);
			return Live().Where(c => { Bounds b = c.bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; })
				.OrderBy(c => c.bounds.min.z).FirstOrDefault();
		}

		static readonly HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
		static readonly HashSet<Tuple<int, int>> ignored = new HashSet<Tuple<int, int>>();

		/// <summary>Sets two layers apart, or joins them again: the engine's collision matrix.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			foreach (var pair in new[] { Tuple.Create(layer1, layer2), Tuple.Create(layer2, layer1) })
				if (ignore) ignored.Add(pair); else ignored.Remove(pair);
		}

		static bool Moves(Collider c)
		{
			if (c is CharacterController) return true;
			for (Transform t = c.transform; t != null; t = t.parent) if (t.GetComponent<Rigidbody>()) return true;
			return false;
		}

		static bool Related(Transform a, Transform b)
		{
			for (Transform t = a; t != null; t = t.parent) if (t == b) return true;
			for (Transform t = b; t != null; t = t.parent) if (t == a) return true;
			return false;
		}

		internal static void SendTriggers()
		{
			List<Collider> live = Live().ToList();
			var now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger || !Moves(a) && !Moves(b) || Related(a.transform, b.transform)
						|| ignored.Contains(Tuple.Create(a.gameObject.layer, b.gameObject.layer))) continue;
					if (Overlap(a.bounds, b.bounds, -1)) now.Add(Tuple.Create(a, b));
				}
			foreach (var p in now)
			{
				if (!touching.Contains(p)) Send(p, "OnTriggerEnter");
				Send(p, "OnTriggerStay");
			}
			foreach (var p in touching.Where(p => !now.Contains(p)).ToList()) Send(p, "OnTriggerExit");
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Send(Tuple<Collider, Collider> p, string message)
		{
			if (p.Item1 && p.Item2 && p.Item1.gameObject.live && p.Item2.gameObject.live)
			{
				p.Item1.gameObject.SendMessage(message, p.Item2, SendMessageOptions.DontRequireReceiver);
				p.Item2.gameObject.SendMessage(message, p.Item1, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void Reset() { touching.Clear(); ignored.Clear(); }
	}
}

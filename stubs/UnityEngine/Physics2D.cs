// Stand-in for Unity's 2D physics, plain: bodies with circle colliders move by their velocity in
// sub-steps, slowed by drag, bounce off circles, boxes and polygon edges, and send the collision
// and trigger messages; the queries (overlap, circle cast, ray) hit what they start in, at 0.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class PhysicsMaterial2D : Object
	{
		public float bounciness;
		public float friction = 0.4f;
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float mass = 1;
		public float drag;
		// Unity applies a force over one fixed step of 0.02 s.
		public void AddForce(Vector2 force) => velocity += force / mass * 0.02f;
		/// <summary>
		/// Unity's IsAwake tells whether the body is not sleeping; this stub gives true only while
		/// the velocity is not zero.
		/// </summary>
		public bool IsAwake() => velocity != Vector2.zero;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public PhysicsMaterial2D sharedMaterial;
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
	}

	public class PolygonCollider2D : Collider2D
	{
		Vector2[] _points = new Vector2[0];
		public Vector2[] points { get => (Vector2[])_points.Clone(); set => _points = (Vector2[])value.Clone(); }
		internal Vector2[] raw => _points;
	}

	/// <summary>
	/// Empty here: unlike Unity's SpringJoint2D, it pulls on nothing, as Step never reads it.
	/// </summary>
	public class SpringJoint2D : Behaviour { }

	public struct ContactPoint2D
	{
		public Vector2 point;
		public Vector2 normal;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Transform transform => collider.transform;
		public GameObject gameObject => collider.gameObject;
		public ContactPoint2D[] contacts;
	}

	public struct RaycastHit2D
	{
		public Vector2 point, normal, centroid;
		public float distance;
		public Collider2D collider;
		public Transform transform => collider ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider;
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		class Shape
		{
			public Collider2D col;
			public Vector2 c;
			public float r = -1;
			public Vector2[] pts;
			public Rigidbody2D body;
			public float Bounce => col.sharedMaterial != null ? col.sharedMaterial.bounciness : 0;
		}

		static Dictionary<(Collider2D, Collider2D), ContactPoint2D> contacts = new Dictionary<(Collider2D, Collider2D), ContactPoint2D>();
		static HashSet<(Collider2D, Collider2D)> triggers = new HashSet<(Collider2D, Collider2D)>();

		static List<Shape> Shapes(int mask)
		{
			var list = new List<Shape>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || (mask & (1 << go.layer)) == 0) continue;
				foreach (Component comp in go.components)
					if (comp is Collider2D col && col.enabled && !col.destroyed) list.Add(MakeShape(col));
			}
			return list;
		}

		static Shape MakeShape(Collider2D col)
		{
			Transform t = col.transform;
			var s = new Shape { col = col, body = col.GetComponent<Rigidbody2D>() };
			switch (col)
			{
				case CircleCollider2D circle:
					Vector3 scale = t.lossyScale;
					s.c = t.position;
					s.r = circle.radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
					break;
				case BoxCollider2D box:
					Vector2 h = box.size / 2;
					s.pts = new Vector2[] {
						t.TransformPoint(new Vector2(-h.x, -h.y)), t.TransformPoint(new Vector2(h.x, -h.y)),
						t.TransformPoint(new Vector2(h.x, h.y)), t.TransformPoint(new Vector2(-h.x, h.y)) };
					break;
				case PolygonCollider2D poly:
					Vector2[] raw = poly.raw;
					s.pts = new Vector2[raw.Length];
					for (int i = 0; i < raw.Length; i++) s.pts[i] = t.TransformPoint(raw[i]);
					break;
			}
			return s;
		}

		// Distance from p to the shape's outline, its closest point q, and whether p lies inside.
		static float Dist(Shape s, Vector2 p, out Vector2 q, out bool inside)
		{
			if (s.r >= 0)
			{
				Vector2 d = p - s.c;
				float m = d.magnitude;
				inside = m < s.r;
				q = s.c + (m > 1e-6f ? d / m : new Vector2(1, 0)) * s.r;
				return Math.Abs(m - s.r);
			}
			inside = false;
			q = p;
			float best = float.MaxValue;
			Vector2[] pts = s.pts;
			for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
			{
				Vector2 a = pts[j], b = pts[i], ab = b - a;
				if ((a.y > p.y) != (b.y > p.y) && p.x < a.x + (p.y - a.y) / (b.y - a.y) * (b.x - a.x)) inside = !inside;
				float len = ab.sqrMagnitude;
				float k = len > 0 ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / len) : 0;
				Vector2 c = a + ab * k;
				float dd = (p - c).sqrMagnitude;
				if (dd < best) { best = dd; q = c; }
			}
			return (float)Math.Sqrt(best);
		}

		static bool Overlaps(Shape s, Vector2 p, float radius)
		{
			float d = Dist(s, p, out _, out bool inside);
			return inside || d <= radius;
		}

		// Sphere tracing along the direction; a shape the circle starts in is hit at 0.
		static bool Cast(Shape s, Vector2 o, Vector2 dir, float radius, float distance, out RaycastHit2D hit)
		{
			hit = default;
			float t = 0;
			for (int i = 0; i < 500; i++)
			{
				Vector2 p = o + dir * t;
				float d = Dist(s, p, out Vector2 q, out bool inside);
				if (inside || d <= radius + 1e-4f)
				{
					Vector2 n = inside || t == 0 && d < 1e-5f ? -dir : (p - q).normalized;
					hit = new RaycastHit2D { point = t == 0 && inside ? p : q, normal = n, centroid = p, distance = t, collider = s.col };
					return true;
				}
				if (dir == Vector2.zero) return false;
				t += d - radius;
				if (t > distance) return false;
			}
			return false;
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Shape s in Shapes(layerMask)) if (Overlaps(s, point, radius)) return s.col;
			return null;
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			int n = 0;
			foreach (Shape s in Shapes(layerMask))
				if (n < results.Length && Overlaps(s, point, radius)) results[n++] = s.col;
			return n;
		}

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D best = default;
			foreach (Shape s in Shapes(layerMask))
				if (Cast(s, origin, direction.normalized, radius, distance, out RaycastHit2D hit) && (!best || hit.distance < best.distance)) best = hit;
			return best;
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			foreach (Shape s in Shapes(layerMask))
				if (Cast(s, origin, direction.normalized, 0, distance, out RaycastHit2D hit)) hits.Add(hit);
			// Equal distances: the front-most (smaller z) first.
			hits.Sort((a, b) => a.distance != b.distance ? a.distance.CompareTo(b.distance) : a.transform.position.z.CompareTo(b.transform.position.z));
			return hits.ToArray();
		}

		/// <summary>One frame of the world: moves the bodies, resolves the contacts, then sends the messages.</summary>
		internal static void Step(float dt)
		{
			List<Shape> all = Shapes(~0);
			// Only bodies with circle colliders move, and no gravity is applied, unlike Unity,
			// where dynamic bodies of any collider shape move and fall by their gravity scale.
			var bodies = all.FindAll(s => s.body != null && s.r >= 0 && !s.body.destroyed);
			float fastest = 0, smallest = float.MaxValue;
			foreach (Shape b in bodies) { fastest = Math.Max(fastest, b.body.velocity.magnitude); smallest = Math.Min(smallest, Math.Max(b.r, 0.05f)); }
			int n = Mathf.Clamp(Mathf.CeilToInt(fastest * dt / (0.5f * smallest)), 1, 400);
			float h = dt / n;
			var touching = new Dictionary<(Collider2D, Collider2D), ContactPoint2D>();
			var overlapping = new HashSet<(Collider2D, Collider2D)>();
			for (int k = 0; k < n; k++)
			{
				foreach (Shape b in bodies)
				{
					Rigidbody2D rb = b.body;
					rb.velocity = rb.velocity / (1 + rb.drag * h);
					Vector2 move = rb.velocity * h;
					b.c += move;
					rb.transform.position += (Vector3)move;
				}
				foreach (Shape a in bodies)
					foreach (Shape o in all)
					{
						if (o == a || (o.body != null && o.r >= 0 && bodies.IndexOf(o) >= 0 && bodies.IndexOf(o) < bodies.IndexOf(a))) continue;
						if (a.col.transform.IsChildOf(o.col.transform) || o.col.transform.IsChildOf(a.col.transform)) continue;
						Contact(a, o, touching, overlapping);
					}
			}
			// For collisions only enter and stay messages go out, and for triggers only enter;
			// unlike Unity, OnCollisionExit2D, OnTriggerStay2D and OnTriggerExit2D are never sent.
			foreach (var pair in touching)
			{
				string message = contacts.ContainsKey(pair.Key) ? "OnCollisionStay2D" : "OnCollisionEnter2D";
				ContactPoint2D cp = pair.Value;
				Send(pair.Key.Item1, message, new Collision2D { collider = pair.Key.Item2, contacts = new[] { cp } });
				Send(pair.Key.Item2, message, new Collision2D { collider = pair.Key.Item1, contacts = new[] { new ContactPoint2D { point = cp.point, normal = -cp.normal } } });
			}
			foreach (var pair in overlapping)
				if (!triggers.Contains(pair)) { Send(pair.Item1, "OnTriggerEnter2D", pair.Item2); Send(pair.Item2, "OnTriggerEnter2D", pair.Item1); }
			contacts = touching;
			triggers = overlapping;
		}

		static bool IsChildOf(this Transform t, Transform parent)
		{
			for (Transform p = t.parent; p != null; p = p.parent) if (p == (object)parent) return true;
			return false;
		}

		static void Send(Collider2D target, string message, object arg)
		{
			if (!target || !target.gameObject.activeInHierarchy) return;
			target.gameObject.SendMessage(message, arg);
		}

		static void Contact(Shape a, Shape o, Dictionary<(Collider2D, Collider2D), ContactPoint2D> touching, HashSet<(Collider2D, Collider2D)> overlapping)
		{
			Vector2 n;
			float pen;
			if (o.r >= 0)
			{
				Vector2 d = a.c - o.c;
				float m = d.magnitude;
				n = m > 1e-6f ? d / m : new Vector2(0, 1);
				pen = a.r + o.r - m;
			}
			else
			{
				float m = Dist(o, a.c, out Vector2 q, out bool inside);
				if (m > a.r + 0.05f && !inside) return;
				n = m > 1e-6f ? (inside ? q - a.c : a.c - q) / m : new Vector2(0, 1);
				pen = inside ? a.r + m : a.r - m;
			}
			if (pen < -0.02f) return;
			var key = (a.col, o.col);
			if (a.col.isTrigger || o.col.isTrigger)
			{
				if (pen > 0) overlapping.Add(key);
				return;
			}
			touching[key] = new ContactPoint2D { point = a.c - n * a.r, normal = n };
			if (pen <= 0) return;
			Rigidbody2D other = o.body;
			float ia = 1 / a.body.mass, ib = other != null && o.r >= 0 ? 1 / other.mass : 0;
			Vector2 push = n * (pen / (ia + ib));
			a.c += push * ia;
			a.body.transform.position += (Vector3)(push * ia);
			if (ib > 0) { o.c -= push * ib; other.transform.position -= (Vector3)(push * ib); }
			Vector2 rel = a.body.velocity - (ib > 0 ? other.velocity : Vector2.zero);
			float vn = Vector2.Dot(rel, n);
			if (vn >= 0) return;
			// Only bounciness takes part: the material's friction is never used, unlike Unity,
			// which slows sliding contacts by it.
			float j = -(1 + Math.Max(a.Bounce, o.Bounce)) * vn / (ia + ib);
			a.body.velocity += n * (j * ia);
			if (ib > 0) other.velocity -= n * (j * ib);
		}
	}
}

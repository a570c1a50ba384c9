// Stand-in for the Unity engine's physics: colliders, Rigidbody, raycasts and trigger events (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { for (var t = transform; t != null; t = t.parent) { var r = t.gameObject.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
		public Bounds bounds { get { Shape(out var b, out _); return b; } }
		// Axis-aligned bounds; radius > 0 means a vertical cylinder of that radius around bounds.center.
		internal virtual void Shape(out Bounds b, out float radius) { b = new Bounds(transform.position, Vector3.zero); radius = 0; }
		internal bool Live => !destroyed && enabled && go != null && go.activeInHierarchy;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override void Shape(out Bounds b, out float radius)
		{
			var s = transform.lossyScale; var q = transform.rotation;
			var e = Vector3.Scale(size, s) * 0.5f;
			Vector3 ax = q * new Vector3(e.x, 0, 0), ay = q * new Vector3(0, e.y, 0), az = q * new Vector3(0, 0, e.z);
			// A rotated box is replaced by the axis-aligned box that encloses it. Rays and
			// overlaps near its corners can therefore hit where Unity's oriented box would not.
			var ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			b = new Bounds(transform.TransformPoint(center), ext * 2); radius = 0;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2;
		/// <summary>
		/// direction is never read: the capsule is always treated as an upright cylinder with no
		/// rounded caps. Unity orients the capsule along the chosen axis.
		/// </summary>
		public int direction = 1;
		internal override void Shape(out Bounds b, out float r)
		{
			var s = transform.lossyScale;
			r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
			float h = Math.Max(height * Math.Abs(s.y), 2 * r);
			b = new Bounds(transform.TransformPoint(center), new Vector3(2 * r, h, 2 * r));
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// The sphere is returned as an upright cylinder of radius r and height 2r, so the regions
		/// around its rim count as solid, unlike Unity's true sphere.
		/// </summary>
		internal override void Shape(out Bounds b, out float r)
		{
			var s = transform.lossyScale;
			r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			b = new Bounds(transform.TransformPoint(center), new Vector3(2 * r, 2 * r, 2 * r));
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true;
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform => collider?.transform;
		public Rigidbody rigidbody => collider?.attachedRigidbody;
	}

	public static class Physics
	{
		/// <summary>Unity sends trigger events only when one side has a Rigidbody. Default false: any trigger overlap between two
		/// bodies counts (the scene's structures carry none); a body is the Rigidbody's object, else the collider's root object. Set true for Unity's rule.</summary>
		public static bool requireRigidbody;
		static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		internal static void Reset() => contacts.Clear();

		static List<Collider> All() => Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToList();

		public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, float.PositiveInfinity);
		/// <summary>
		/// layerMask is ignored, and a ray that starts inside a shape reports it at distance 0.
		/// Unity filters by layer and skips colliders the ray starts in.
		/// </summary>
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask = -1)
		{
			var hits = new List<RaycastHit>();
			var d = ray.direction.normalized;
			foreach (var c in All())
			{
				c.Shape(out var b, out var r);
				if (Hit(ray.origin, d, b, r, out var t) && t <= maxDistance) hits.Add(new RaycastHit { collider = c, distance = t, point = ray.origin + d * t });
			}
			return hits.ToArray();
		}

		static bool Hit(Vector3 o, Vector3 d, Bounds b, float r, out float t)
		{
			float t0 = 0, t1 = float.PositiveInfinity;
			if (!Slab(o.y, d.y, b.min.y, b.max.y, ref t0, ref t1)) { t = 0; return false; }
			if (r <= 0)
			{
				bool ok = Slab(o.x, d.x, b.min.x, b.max.x, ref t0, ref t1) && Slab(o.z, d.z, b.min.z, b.max.z, ref t0, ref t1);
				t = t0; return ok;
			}
			float px = o.x - b.center.x, pz = o.z - b.center.z, a = d.x * d.x + d.z * d.z, bb = 2 * (px * d.x + pz * d.z), c = px * px + pz * pz - r * r;
			if (a < 1e-12f) { t = t0; return c <= 0; }
			float disc = bb * bb - 4 * a * c;
			if (disc < 0) { t = 0; return false; }
			float s = MathF.Sqrt(disc), c0 = (-bb - s) / (2 * a), c1 = (-bb + s) / (2 * a);
			t0 = Math.Max(t0, c0); t1 = Math.Min(t1, c1); t = t0;
			return t0 <= t1;
		}

		static bool Slab(float o, float d, float min, float max, ref float t0, ref float t1)
		{
			if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
			float a = (min - o) / d, b = (max - o) / d;
			if (a > b) (a, b) = (b, a);
			t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
			return t0 <= t1;
		}

		struct Item { public Collider c; public Bounds b; public float r; public Rigidbody rb; public GameObject body; }

		static bool Overlap(in Item x, in Item y)
		{
			Bounds a = x.b, b = y.b; float ra = x.r, rb = y.r;
			if (!(a.min.y < b.max.y && b.min.y < a.max.y)) return false;
			if (ra <= 0 && rb <= 0) return a.min.z < b.max.z && b.min.z < a.max.z;
			if (ra > 0 && rb > 0) { float dx = a.center.x - b.center.x, dz = a.center.z - b.center.z; return dx * dx + dz * dz < (ra + rb) * (ra + rb); }
			if (ra <= 0) { (a, b) = (b, a); ra = rb; }
			float cx = Math.Clamp(a.center.x, b.min.x, b.max.x) - a.center.x, cz = Math.Clamp(a.center.z, b.min.z, b.max.z) - a.center.z;
			return cx * cx + cz * cz < ra * ra;
		}

		// Rigidbodies move by their velocity (no gravity or collisions: the game is a top-down plane), then trigger contacts are updated.
		internal static void Step()
		{
			foreach (var rb in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList())
			{
				if (rb.isKinematic) continue;
				if (rb.velocity != Vector3.zero) rb.transform.position += rb.velocity * Time.deltaTime;
				if (rb.angularVelocity != Vector3.zero) rb.transform.rotation = Quaternion.Euler(rb.angularVelocity * Mathf.Rad2Deg * Time.deltaTime) * rb.transform.rotation;
			}
			var items = All().Select(c => { c.Shape(out var b, out var r); var rb = c.attachedRigidbody; return new Item { c = c, b = b, r = r, rb = rb, body = rb != null ? rb.gameObject : c.transform.root.gameObject }; }).OrderBy(p => p.b.min.x).ToArray();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < items.Length; i++)
				for (int j = i + 1; j < items.Length && items[j].b.min.x < items[i].b.max.x; j++)
				{
					ref var x = ref items[i]; ref var y = ref items[j];
					if (!x.c.isTrigger && !y.c.isTrigger) continue;
					if (ReferenceEquals(x.body, y.body)) continue; // colliders of one body (its Rigidbody, else its root object) never meet
					if (requireRigidbody && x.rb == null && y.rb == null) continue;
					if (!Overlap(x, y)) continue;
					Collider a = x.c, b = y.c;
					now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
				}
			foreach (var k in contacts.Where(k => !now.Contains(k)).ToList())
			{
				contacts.Remove(k);
				if (k.Item1.Live && k.Item2.Live) { Send(k.Item1, k.Item2, "OnTriggerExit"); Send(k.Item2, k.Item1, "OnTriggerExit"); }
			}
			// Only enter and exit are sent here. OnTriggerStay, which Unity sends every physics
			// step while an overlap lasts, is never raised.
			foreach (var k in now.Where(k => !contacts.Contains(k)).ToList())
			{
				if (!k.Item1.Live || !k.Item2.Live) continue;
				contacts.Add(k);
				Send(k.Item1, k.Item2, "OnTriggerEnter"); Send(k.Item2, k.Item1, "OnTriggerEnter");
			}
		}

		static void Send(Collider self, Collider other, string msg)
		{
			var targets = self.gameObject.components.ToList();
			var rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) targets.AddRange(rb.gameObject.components);
			foreach (var c in targets) if (c is MonoBehaviour m && !m.destroyed) Engine.Message(m, msg, other);
		}
	}
}

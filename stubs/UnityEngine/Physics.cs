// Stand-in for the Unity engine (UnityEngine): plain physics. Colliders are axis-aligned boxes or
// spheres; a Rigidbody moves by its velocity each step and stops at static colliders; Enter events
// go to both sides once when two colliders start to touch.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Step only adds force times dt to velocity and moves the body by it, with no gravity, drag,
	/// mass or rotation, unlike Unity, whose Rigidbody falls under gravity by default and divides a
	/// force by its mass.
	/// </summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		internal Vector3 force;

		public void AddForce(Vector3 f) => force += f;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r) return r;
				}
				return null;
			}
		}

		internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy && !gameObject.isPrefab;

		/// <summary>World-space box around the collider.</summary>
		internal abstract void Bounds(out Vector3 min, out Vector3 max);
		internal virtual bool IsSphere => false;
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 h = Vector3.Scale(transform.lossyScale, size) / 2;
			Quaternion r = transform.rotation;
			Vector3 ax = r * new Vector3(h.x, 0, 0), ay = r * new Vector3(0, h.y, 0), az = r * new Vector3(0, 0, h.z);
			Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			min = c - e;
			max = c + e;
		}
	}

	/// <summary>A mesh is taken as its box.</summary>
	public class MeshCollider : BoxCollider { }

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;
		internal override bool IsSphere => true;
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z))); } }

		internal override void Bounds(out Vector3 min, out Vector3 max)
		{
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius;
			min = c - Vector3.one * r;
			max = c + Vector3.one * r;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject => collider.gameObject;
		public ContactPoint[] contacts;
	}

	public struct RaycastHit
	{
		public Collider collider;
		/// <summary>The hit body's transform, else the collider's.</summary>
		public Transform transform => collider == null ? null : collider.attachedRigidbody ? collider.attachedRigidbody.transform : collider.transform;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;
		const float touch = 0.01f;
		static readonly bool[,] ignored = new bool[32, 32];
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (layer1 < 0 || layer2 < 0) return;
			ignored[layer1, layer2] = ignored[layer2, layer1] = ignore;
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored[layer1, layer2];

		internal static void Reset()
		{
			Array.Clear(ignored, 0, ignored.Length);
			contacts.Clear();
		}

		static List<Collider> Live() => Engine.SceneOrder().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToList();

		static bool Overlap(Collider a, Collider b, float margin)
		{
			if (a.IsSphere || b.IsSphere)
			{
				Collider s = a.IsSphere ? a : b, o = s == a ? b : a;
				return Distance(s.transform.TransformPoint(s.center), o) <= ((SphereCollider)s).WorldRadius + margin;
			}
			a.Bounds(out Vector3 amin, out Vector3 amax);
			b.Bounds(out Vector3 bmin, out Vector3 bmax);
			for (int i = 0; i < 3; i++)
				if (amin[i] > bmax[i] + margin || bmin[i] > amax[i] + margin) return false;
			return true;
		}

		/// <summary>From a point to the collider's surface; 0 or less inside it.</summary>
		static float Distance(Vector3 p, Collider c)
		{
			if (c is SphereCollider s) return Vector3.Distance(p, s.transform.TransformPoint(s.center)) - s.WorldRadius;
			c.Bounds(out Vector3 min, out Vector3 max);
			Vector3 q = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
			return Vector3.Distance(p, q);
		}

		/// <summary>How far the boxes overlap along their shallowest axis.</summary>
		static float Depth(Collider a, Collider b)
		{
			a.Bounds(out Vector3 amin, out Vector3 amax);
			b.Bounds(out Vector3 bmin, out Vector3 bmax);
			float depth = float.MaxValue;
			for (int i = 0; i < 3; i++)
				depth = Math.Min(depth, Math.Min(amax[i] - bmin[i], bmax[i] - amin[i]));
			return depth;
		}

		static bool Collide(Collider a, Collider b) => !ignored[a.gameObject.layer & 31, b.gameObject.layer & 31];

		internal static void Step(float dt)
		{
			List<Collider> all = Live();
			foreach (Rigidbody body in Engine.SceneOrder().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()).Where(r => !r.isKinematic).ToList())
			{
				body.velocity += body.force * dt;
				body.force = Vector3.zero;
				Vector3 delta = body.velocity * dt;
				if (delta == Vector3.zero) continue;
				List<Collider> own = all.Where(c => c.attachedRigidbody == body).ToList();
				List<Collider> blockers = all.Where(c => !c.isTrigger && (!c.attachedRigidbody || c.attachedRigidbody.isKinematic) && !own.Contains(c)).ToList();
				List<Collider> solid = own.Where(c => !c.isTrigger).ToList();
				for (int axis = 0; axis < 3; axis++)
				{
					if (delta[axis] == 0) continue;
					var before = new Dictionary<(Collider, Collider), float>();
					foreach (Collider o in solid)
						foreach (Collider b in blockers)
							if (Collide(o, b) && Overlap(o, b, -1e-4f)) before[(o, b)] = Depth(o, b);
					Vector3 start = body.transform.position, p = start;
					p[axis] += delta[axis];
					body.transform.position = p;
					foreach (Collider o in solid)
						foreach (Collider b in blockers)
						{
							if (!Collide(o, b) || !Overlap(o, b, -1e-4f)) continue;
							float shift;
							if (before.TryGetValue((o, b), out float depth))
							{
								// A blocker already overlapped (a hull turned into it): the body may slide
								// along it or leave it, but not go deeper.
								if (Depth(o, b) <= depth + 1e-4f) continue;
								shift = start[axis] - body.transform.position[axis];
							}
							else
							{
								// Back the body off to where it just touches the blocker.
								o.Bounds(out Vector3 omin, out Vector3 omax);
								b.Bounds(out Vector3 bmin, out Vector3 bmax);
								shift = delta[axis] > 0 ? bmin[axis] - omax[axis] : bmax[axis] - omin[axis];
							}
							p = body.transform.position;
							p[axis] += shift;
							body.transform.position = p;
							Vector3 v = body.velocity;
							v[axis] = 0;
							body.velocity = v;
						}
				}
			}
			SendContacts(Live());
		}

		static void SendContacts(List<Collider> all)
		{
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (!ra && !rb || ra == rb || !Collide(a, b)) continue;
					if (!a.isTrigger && !b.isTrigger && !(ra && !ra.isKinematic) && !(rb && !rb.isKinematic)) continue;
					if (!Overlap(a, b, touch)) continue;
					now.Add((a, b));
					// Only Enter messages are ever sent from here; Unity also sends the Stay and
					// Exit variants, which never arrive from this stub.
					if (contacts.Contains((a, b))) continue;
					if (a.isTrigger || b.isTrigger)
					{
						Send(a, "OnTriggerEnter", b);
						Send(b, "OnTriggerEnter", a);
					}
					else
					{
						Send(a, "OnCollisionEnter", MakeCollision(a, b));
						Send(b, "OnCollisionEnter", MakeCollision(b, a));
					}
				}
			contacts = now;
		}

		static void Send(Collider self, string message, object arg)
		{
			if (!self.gameObject) return;
			Engine.SendMessage(self.gameObject, message, arg);
			Rigidbody r = self.attachedRigidbody;
			if (r && r.gameObject != self.gameObject) Engine.SendMessage(r.gameObject, message, arg);
		}

		/// <summary>The normal points from the other collider toward this one, along the shallowest axis.</summary>
		static Collision MakeCollision(Collider self, Collider other)
		{
			self.Bounds(out Vector3 smin, out Vector3 smax);
			other.Bounds(out Vector3 omin, out Vector3 omax);
			Vector3 normal = Vector3.up;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float push = omax[i] - smin[i], pull = smax[i] - omin[i];
				Vector3 n = Vector3.zero;
				if (push < best) { best = push; n[i] = 1; normal = n; }
				n = Vector3.zero;
				if (pull < best) { best = pull; n[i] = -1; normal = n; }
			}
			Vector3 point = (smin + smax + omin + omax) / 4;
			return new Collision { collider = other, contacts = new[] { new ContactPoint { point = point, normal = normal } } };
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) =>
			Raycast(origin, direction, out hit, maxDistance, DefaultRaycastLayers);

		/// <summary>The nearest hit; a collider that the ray starts in is not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = default;
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			float nearest = maxDistance;
			foreach (Collider c in Live())
			{
				// Triggers are always skipped here, whereas Unity's raycasts hit triggers by
				// default unless queriesHitTriggers is turned off.
				if (c.isTrigger || (layerMask & 1 << c.gameObject.layer) == 0) continue;
				if (!Enter(c, origin, d, out float t) || t > nearest) continue;
				nearest = t;
				hit = new RaycastHit { collider = c };
			}
			return hit.collider != null;
		}

		static bool Enter(Collider c, Vector3 o, Vector3 d, out float t)
		{
			t = 0;
			if (c is SphereCollider s)
			{
				Vector3 centre = s.transform.TransformPoint(s.center);
				float r = s.WorldRadius;
				Vector3 oc = o - centre;
				if (oc.magnitude <= r) return false;
				float b = Vector3.Dot(oc, d), disc = b * b - (oc.sqrMagnitude - r * r);
				if (disc < 0) return false;
				t = -b - (float)Math.Sqrt(disc);
				return t > 0;
			}
			c.Bounds(out Vector3 min, out Vector3 max);
			float tmin = float.MinValue, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return false;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
			}
			if (tmin > tmax || tmin <= 0) return false;
			t = tmin;
			return true;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) => OverlapSphere(position, radius, AllLayers);

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
			Live().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && Distance(position, c) <= radius).ToArray();
	}
}

// Stand-in for the Unity engine: plain physics of rigidbodies and axis-aligned box colliders, and ray casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1, drag;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force) => velocity += force * (Time.deltaTime / mass);
	}

	public class Collider : Component {
		public bool enabled = true, isTrigger;

		// the rigidbody on its object or the nearest parent
		internal Rigidbody body {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody b = t.GetComponent<Rigidbody>();
					if (b != null) return b;
				}
				return null;
			}
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center, size = Vector3.one;
		internal Vector3 min => transform.position + center - size * 0.5f;
		internal Vector3 max => transform.position + center + size * 0.5f;
	}

	public class Collision {
		public GameObject gameObject;
		public ContactPoint[] contacts;
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
		internal float distance;
	}

	public static class Physics {
		static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreLayerCollision(int layer1, int layer2) {
			ignoredLayers.Add((layer1, layer2));
			ignoredLayers.Add((layer2, layer1));
		}

		/// <summary>
		/// Colliders on inactive objects still take part here, while Unity leaves them out; only
		/// box colliders take part.
		/// </summary>
		static BoxCollider[] Colliders() => Engine.objects.SelectMany(o => o.components.OfType<BoxCollider>()).Where(c => c.enabled).ToArray();

		internal static void Simulate() {
			float dt = Time.deltaTime;
			foreach (Rigidbody b in Engine.objects.SelectMany(o => o.components.OfType<Rigidbody>()).ToArray()) {
				if (b.constraints == RigidbodyConstraints.FreezeAll) continue;
				if (b.useGravity) b.velocity += gravity * dt;
				b.velocity -= b.velocity * (b.drag * dt);
				b.transform.position += b.velocity * dt;
			}
			BoxCollider[] all = Colliders();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Length; i++) {
				for (int j = i + 1; j < all.Length; j++) {
					BoxCollider a = all[i], c = all[j];
					Rigidbody ra = a.body, rc = c.body;
					// not of one rigidbody (nor both without), nor on layers set apart
					if (ra == rc || ignoredLayers.Contains((a.gameObject.layer, c.gameObject.layer))) continue;
					// Boxes are axis-aligned and ignore the object's rotation, unlike Unity's
					// BoxCollider, which turns with its transform.
					Vector3 low = Vector3.Max(a.min, c.min), high = Vector3.Min(a.max, c.max), overlap = high - low;
					if (overlap.x <= 0 || overlap.y <= 0 || overlap.z <= 0) continue;
					now.Add((a, c));
					bool trigger = a.isTrigger || c.isTrigger;
					// Only the Enter messages are sent; Unity also sends Stay and Exit messages,
					// which this stub never does.
					if (!touching.Contains((a, c))) {
						if (trigger) {
							a.gameObject.SendMessage("OnTriggerEnter", c);
							c.gameObject.SendMessage("OnTriggerEnter", a);
						} else {
							Vector3 point = (low + high) * 0.5f;
							a.gameObject.SendMessage("OnCollisionEnter", Hit(c, rc, point));
							c.gameObject.SendMessage("OnCollisionEnter", Hit(a, ra, point));
						}
					}
					if (!trigger && rc == null) PushOut(ra, a, c, overlap);
					if (!trigger && ra == null) PushOut(rc, c, a, overlap);
				}
			}
			touching = now;
		}

		static Collision Hit(Collider other, Rigidbody otherBody, Vector3 point) {
			return new Collision { gameObject = otherBody != null ? otherBody.gameObject : other.gameObject, contacts = new[] { new ContactPoint { point = point } } };
		}

		// out of a collider without a rigidbody, along the axis of least overlap
		static void PushOut(Rigidbody body, BoxCollider moving, BoxCollider still, Vector3 overlap) {
			if (body.constraints == RigidbodyConstraints.FreezeAll) return;
			int k = overlap.x < overlap.y ? (overlap.x < overlap.z ? 0 : 2) : (overlap.y < overlap.z ? 1 : 2);
			Vector3 shift = Vector3.zero, velocity = body.velocity;
			shift[k] = moving.min[k] + moving.max[k] < still.min[k] + still.max[k] ? -overlap[k] : overlap[k];
			velocity[k] = 0;
			body.transform.position += shift;
			body.velocity = velocity;
		}

		// nearest first; a collider that holds the origin is not hit
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance) {
			Vector3 d = direction.normalized;
			var hits = new List<RaycastHit>();
			foreach (BoxCollider c in Colliders()) {
				Vector3 min = c.min, max = c.max;
				float near = 0, far = maxDistance;
				bool inside = true;
				for (int k = 0; k < 3; k++) {
					float t1 = (min[k] - origin[k]) / d[k], t2 = (max[k] - origin[k]) / d[k];
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
					inside &= origin[k] >= min[k] && origin[k] <= max[k];
				}
				if (!inside && near <= far) hits.Add(new RaycastHit { collider = c, point = origin + d * near, distance = near });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			RaycastHit[] hits = RaycastAll(origin, direction, maxDistance);
			hitInfo = hits.FirstOrDefault();
			return hits.Length > 0;
		}
	}
}

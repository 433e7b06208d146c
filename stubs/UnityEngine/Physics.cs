// Stand-in for the Unity engine (UnityEngine): colliders, raycasts against their boxes/spheres, Rigidbody values, collision data. Plain; nothing is simulated (the host sends OnTriggerEnter/OnCollisionEnter).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, VelocityChange = 2 }

	public class PhysicMaterial : Object
	{
		public float bounciness { get; set; }
	}

	/// <summary>
	/// Only point and distance are carried; Unity's RaycastHit also reports the normal, the
	/// collider and the transform that were hit.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
	}

	public struct ContactPoint
	{
		/// <summary>
		/// The point argument is dropped and only the normal is kept; Unity's ContactPoint also
		/// exposes point, thisCollider and otherCollider.
		/// </summary>
		public ContactPoint(Vector3 point, Vector3 normal)
		{
			this.normal = normal;
		}
		public Vector3 normal { get; private set; }
	}

	// Built by the host (standing in for the physics engine) and sent with OnCollisionEnter/Stay/Exit.
	public class Collision
	{
		public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
		{
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
			this.contacts = contacts ?? new ContactPoint[0];
		}
		public Collider collider { get; private set; }
		public Vector3 relativeVelocity { get; private set; }
		public ContactPoint[] contacts { get; private set; }
		public GameObject gameObject { get { return Object.IsNull(collider) ? null : collider.gameObject; } }
	}

	public class Collider : Component
	{
		internal bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public bool isTrigger { get; set; }

		// The local box the collider covers (the unit box for a plain collider).
		internal virtual void LocalBox(out Vector3 center, out Vector3 size) { center = Vector3.zero; size = Vector3.one; }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Intersect(ray.origin, ray.direction.normalized, maxDistance, out hitInfo);
		}

		// Intersects the ray with the collider's box in its local space (so rotation and scale are honoured).
		internal virtual bool Intersect(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Transform t = transform;
			Vector3 c, s;
			LocalBox(out c, out s);
			Vector3 lo = t.InverseTransformPoint(origin);
			Vector3 ld = t.InverseTransformPoint(origin + dir) - lo;
			Vector3 min = c - s * 0.5f, max = c + s * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float o = lo[i], d = ld[i];
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < min[i] - 1e-6f || o > max[i] + 1e-6f) return false;
					continue;
				}
				float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			float tHit = tmin;
			if (tHit < 0f) return false;
			Vector3 world = t.TransformPoint(lo + ld * tHit);
			float dist = Vector3.Distance(origin, world);
			if (dist > maxDistance) return false;
			hit.point = world;
			hit.distance = dist;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = size; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override void LocalBox(out Vector3 c, out Vector3 s) { c = center; s = Vector3.one * (radius * 2f); }

		internal override bool Intersect(Vector3 origin, Vector3 dir, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Transform t = transform;
			Vector3 ls = t.lossyScale;
			float r = radius * Math.Max(Math.Abs(ls.x), Math.Max(Math.Abs(ls.y), Math.Abs(ls.z)));
			Vector3 c = t.TransformPoint(center);
			Vector3 m = origin - c;
			float b = Vector3.Dot(m, dir), cc = Vector3.Dot(m, m) - r * r;
			if (cc > 0f && b > 0f) return false;
			float disc = b * b - cc;
			if (disc < 0f) return false;
			float d = -b - (float)Math.Sqrt(disc);
			if (d < 0f) d = 0f;
			if (d > maxDistance) return false;
			hit.point = origin + dir * d;
			hit.distance = d;
			return true;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;

		public static int solverIterationCount { get; set; } = 6;

		/// <summary>
		/// The body is empty, so no pair is recorded; in Unity the two colliders stop colliding
		/// with each other.
		/// </summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore) { }

		// Nearest enabled collider on an active object (triggers included, as Unity 4 does by default).
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			Vector3 dir = direction.normalized;
			foreach (Object o in EngineCore.FindObjects(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (!c._enabled || ((1 << c._go.layer) & layerMask) == 0) continue;
				RaycastHit h;
				if (c.Intersect(origin, dir, distance, out h) && (!found || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					found = true;
				}
			}
			return found;
		}
	}

	public class Rigidbody : Component
	{
		bool sleeping;

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool detectCollisions { get; set; } = true;
		public bool useConeFriction { get; set; }
		public float maxAngularVelocity { get; set; } = 7f;
		public float sleepVelocity { get; set; } = 0.14f;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		/// <summary>
		/// Velocity changes at once here, while Unity accumulates the force and applies it in the
		/// next physics step. For example, a force of 10 on mass 2 with fixedDeltaTime 0.02 adds
		/// 0.1 to the velocity.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.VelocityChange: velocity += force; break;
				default: velocity += force * Time.fixedDeltaTime / m; break;
			}
			sleeping = false;
		}

		public bool IsSleeping() { return sleeping; }
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
	}
}

// Stands in for the Unity engine (UnityEngine), headless: plain physics. Colliders are boxes and spheres in world
// space (a rotated box is taken as the axis-aligned box around it); Physics.Raycast finds the nearest enabled
// collider on an active scene object whose layer the mask lets through (triggers included, as in Unity 4; a ray
// starting inside a collider does not hit it). Each frame, after FixedUpdate, colliders that start to overlap with
// at least one of them a trigger get OnTriggerEnter(other) on both objects' scripts. No rigid bodies, no forces.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool hit = false;
			foreach (Collider collider in EngineHost.s_Colliders)
			{
				RaycastHit candidate;
				if (!IsLive(collider) || (layerMask & (1 << collider.gameObject.layer)) == 0)
					continue;
				if (collider.RaycastShape(ray, distance, out candidate) && (!hit || candidate.distance < hitInfo.distance))
				{
					hitInfo = candidate;
					hit = true;
				}
			}
			return hit;
		}

		static bool IsLive(Collider collider)
		{
			return collider.enabled && !collider.m_Destroyed && collider.gameObject != null && collider.gameObject.IsRunning;
		}

		internal static void SimulateTriggers()
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider collider in EngineHost.s_Colliders)
			{
				if ((collider is BoxCollider || collider is SphereCollider) && IsLive(collider))
					live.Add(collider);
			}
			// The world shapes are worked out once per frame, not once per pair.
			Bounds[] boxes = new Bounds[live.Count];
			for (int i = 0; i < live.Count; i++)
				boxes[i] = live[i].bounds;
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if (!(a.isTrigger || b.isTrigger) || ReferenceEquals(a.gameObject, b.gameObject) || !boxes[i].Intersects(boxes[j]) || !Overlap(a, boxes[i], b, boxes[j]))
						continue;
					touching.Add((a, b));
					if (!s_Touching.Contains((a, b)))
						entered.Add((a, b));
				}
			}
			s_Touching = touching;
			foreach ((Collider a, Collider b) in entered)
			{
				if (IsLive(a) && IsLive(b))
				{
					Lifecycle.Deliver(a.gameObject, "OnTriggerEnter", b);
					Lifecycle.Deliver(b.gameObject, "OnTriggerEnter", a);
				}
			}
		}

		/// <summary>Whether two colliders whose world boxes intersect really touch (spheres are round).</summary>
		static bool Overlap(Collider a, Bounds aBox, Collider b, Bounds bBox)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null)
				return Vector3.Distance(aBox.center, bBox.center) <= (aBox.size.x + bBox.size.x) * 0.5f;
			if (sa != null)
				return (bBox.ClosestPoint(aBox.center) - aBox.center).magnitude <= aBox.size.x * 0.5f;
			if (sb != null)
				return (aBox.ClosestPoint(bBox.center) - bBox.center).magnitude <= bBox.size.x * 0.5f;
			return true;
		}

		internal static void Reset()
		{
			s_Touching = new HashSet<(Collider, Collider)>();
		}
	}

	/// <summary>A collider without a shape of its own (as made with new Collider()): it has empty bounds and is never hit.</summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool isTrigger { get; set; }

		/// <summary>The axis-aligned world box around the collider.</summary>
		public Bounds bounds
		{
			get { return GetBounds(); }
		}

		internal virtual Bounds GetBounds()
		{
			return transform == null ? new Bounds() : new Bounds(transform.position, Vector3.zero);
		}

		/// <summary>Casts the ray against this collider alone.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = default(RaycastHit);
			return enabled && transform != null && RaycastShape(ray, distance, out hitInfo);
		}

		internal virtual bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		internal bool Hit(Ray ray, float distance, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit(this, ray.GetPoint(distance), distance);
			return distance <= maxDistance;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		/// <summary>The box size in the object's own space (scaled, rotated and moved by its Transform).</summary>
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>The axis-aligned world box around the box's eight transformed corners.</summary>
		internal override Bounds GetBounds()
		{
			if (transform == null)
				return new Bounds(center, size);
			Vector3 half = size * 0.5f;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				Vector3 world = transform.TransformPoint(corner);
				min = Vector3.Min(min, world);
				max = Vector3.Max(max, world);
			}
			return Bounds.FromMinMax(min, max);
		}

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hitInfo)
		{
			float distance;
			hitInfo = default(RaycastHit);
			return bounds.IntersectRay(ray, out distance) && Hit(ray, distance, maxDistance, out hitInfo);
		}
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;

		internal Vector3 WorldCenter { get { return transform.position; } }

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override Bounds GetBounds()
		{
			if (transform == null)
				return new Bounds(Vector3.zero, Vector3.one * (radius * 2f));
			return new Bounds(WorldCenter, Vector3.one * (WorldRadius * 2f));
		}

		internal override bool RaycastShape(Ray ray, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			Vector3 toCenter = WorldCenter - ray.origin;
			float r = WorldRadius;
			if (toCenter.sqrMagnitude <= r * r)
				return false;
			float along = Vector3.Dot(toCenter, ray.direction);
			float missSquared = toCenter.sqrMagnitude - along * along;
			if (along < 0f || missSquared > r * r)
				return false;
			return Hit(ray, along - (float)Math.Sqrt(r * r - missSquared), maxDistance, out hitInfo);
		}
	}

	public struct RaycastHit
	{
		readonly Collider m_Collider;
		readonly Vector3 m_Point;
		readonly float m_Distance;

		internal RaycastHit(Collider collider, Vector3 point, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Distance = distance;
		}

		public Collider collider { get { return m_Collider; } }

		public Vector3 point { get { return m_Point; } }

		internal float distance { get { return m_Distance; } }
	}
}

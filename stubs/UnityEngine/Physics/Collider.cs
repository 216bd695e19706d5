// Stand-in for Unity's colliders, collisions and joints: their settings kept as values. Nothing
// collides by itself; a collision handed to OnCollisionEnter carries its contacts and speed.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class CapsuleCollider : Collider
	{
	}

	public class Collider2D : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicsMaterial2D sharedMaterial { get; set; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public Vector2 offset { get; set; }
	}

	public class CircleCollider2D : Collider2D
	{
	}

	public class PhysicsMaterial2D : Object
	{
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; set; }
		public Vector2 normal { get; set; }
	}

	/// <summary>
	/// The members of Collision and Collision2D, and of their contact points, can be set here,
	/// while in Unity they are read-only.
	/// </summary>
	public class Collision
	{
		public GameObject gameObject { get; set; }
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public class Collision2D
	{
		public GameObject gameObject { get; set; }
		public Vector2 relativeVelocity { get; set; }
		public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
	}

	public struct JointSpring
	{
		public float spring;
		public float damper;
		public float targetPosition;
	}

	public class HingeJoint : Component
	{
		public bool useSpring { get; set; }
		public bool useLimits { get; set; }
		public JointSpring spring { get; set; }
	}

	public class WindZone : Component
	{
	}
}

// Stand-in for Unity's UnityEngine.Rigidbody and Rigidbody2D: values kept, no simulation. An impulse or
// a velocity change alters the velocity at once; a force or an acceleration would act over physics
// steps, which the stand-in does not run, so it changes nothing.
namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	public enum ForceMode2D
	{
		Force = 0,
		Impulse = 1
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public Vector3 position { get; set; }
		public bool isKinematic { get; set; }
		public float sleepThreshold { get; set; } = 0.005f;

		// A body sleeps while its energy of motion per unit of mass is under the threshold, as Unity's does.
		public bool IsSleeping()
		{
			return 0.5f * (velocity.sqrMagnitude + angularVelocity.sqrMagnitude) < sleepThreshold;
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic)
			{
				return;
			}
			if (mode == ForceMode.Impulse)
			{
				velocity += force;
			}
			else if (mode == ForceMode.VelocityChange)
			{
				velocity += force;
			}
		}

		// The turn the force would give about the centre of mass is not simulated.
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
		}
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public Vector2 position { get; set; }
		public float rotation { get; set; }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }

		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (!isKinematic && mode == ForceMode2D.Impulse)
			{
				velocity += force;
			}
		}

		// Under Unity's 2D sleep tolerances: 0.01 units and 2 degrees a second.
		public bool IsSleeping()
		{
			return velocity.sqrMagnitude < 0.0001f && Mathf.Abs(angularVelocity) < 2f;
		}

		public void MoveRotation(float angle)
		{
			rotation = angle;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static float bounceThreshold { get; set; } = 2f;
		public static float sleepThreshold { get; set; } = 0.005f;
		public static int solverIterationCount { get; set; } = 6;
	}
}

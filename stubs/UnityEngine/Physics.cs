// Stand-in for the engine's physics (not the real engine): bodies keep their velocity and move by it under gravity;
// there is no collision geometry, so casts (and a character controller moving down) find only what the host says
// (EngineHost.Raycast) and collision messages come only from the host.
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Rigidbodies integrate their velocity and gravity with no drag or collision response; Raycast
	/// and CharacterController.Move depend only on the one collider the host's ray callback
	/// returns.
	/// </summary>
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum CollisionFlags { None = 0, Sides = 1, Below = 4 }

	public sealed class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true) { }

		/// <summary>
		/// The layerMask is ignored, unlike Unity, which skips colliders outside the mask. The hit
		/// point is the ray's nearest point to the collider's position, not a point on its surface.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask = -1)
		{
			hitInfo = default(RaycastHit);
			Collider c = EngineHost.Raycast?.Invoke(new Ray(origin, direction), distance);
			if (c is null)
				return false;
			// the hit is where the ray passes the collider's object
			float along = Vector3.Dot(c.transform.position - origin, direction.normalized);
			hitInfo = new RaycastHit { collider = c, rigidbody = c.GetComponent<Rigidbody>(), transform = c.transform, point = origin + direction.normalized * along, distance = along };
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask = -1)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}
	}

	public struct LayerMask
	{
		static readonly List<string> sNames = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "" };

		// the engine's built-in layers; any other name gets the next free layer
		public static int NameToLayer(string layerName)
		{
			// Unity returns -1 for a name that no layer has. Here the name is appended instead,
			// and its new index is returned.
			if (!sNames.Contains(layerName))
				sNames.Add(layerName);
			return sNames.IndexOf(layerName);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Transform transform { get; internal set; }
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
	}

	public sealed class Rigidbody : Component
	{
		Vector3 mVelocity;
		bool mSleeping;

		public Vector3 velocity { get { return mVelocity; } set { mVelocity = value; mSleeping = false; } }
		public Vector3 angularVelocity { get; set; }
		public Vector3 centerOfMass { get; set; }
		public bool freezeRotation { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float maxAngularVelocity { get; set; }

		// the mass is 1: a force is an acceleration and an impulse a change of velocity
		static Vector3 Change(Vector3 v, ForceMode mode) { return mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? v : v * Time.fixedDeltaTime; }
		public void AddForce(Vector3 force, ForceMode mode) { velocity += Change(force, mode); }
		public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += Change(torque, mode); mSleeping = false; }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { AddTorque(transform.TransformDirection(torque), mode); }
		public void WakeUp() { mSleeping = false; }

		public void Sleep()
		{
			mVelocity = angularVelocity = Vector3.zero;
			mSleeping = true;
		}

		internal void Step(float dt)
		{
			if (isKinematic || mSleeping)
				return;
			if (useGravity)
				mVelocity += Physics.gravity * dt;
			transform.position += mVelocity * dt;
			float w = angularVelocity.magnitude;
			if (w > 0f && !freezeRotation)
				transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger { get; set; }
		/// <summary>
		/// A zero-size box at the object's position, while Unity's bounds enclose the collider's
		/// shape in world space.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }
	}

	public sealed class SphereCollider : Collider { }

	public sealed class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public bool detectCollisions { get; set; }
		public float height { get; } = 2f;
		public float slopeLimit { get; set; } = 45f;
		public float stepOffset { get; set; } = 0.3f;
		public Vector3 velocity { get; private set; }

		// a move down stops on the ground that a ray down reports (EngineHost.Raycast)
		public CollisionFlags Move(Vector3 motion)
		{
			RaycastHit ground = default(RaycastHit);
			// Only downward motion is ever stopped, and Sides is never returned, unlike Unity,
			// which also blocks sideways and upward moves.
			bool below = motion.y < 0f && Physics.Raycast(transform.position, Vector3.down, out ground, -motion.y);
			if (below)
				motion.y = -ground.distance;
			transform.position += motion;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			return below ? CollisionFlags.Below : CollisionFlags.None;
		}
	}

	public sealed class ControllerColliderHit
	{
		public GameObject gameObject { get; }
		public Rigidbody rigidbody { get; }
		public Vector3 normal { get; }
		public Vector3 moveDirection { get; }
	}

	public sealed class Collision
	{
		public GameObject gameObject { get; internal set; }
	}

	public struct JointSpring
	{
		public float spring, damper;
	}

	public struct WheelFrictionCurve
	{
		public float extremumSlip { get; set; }
		public float extremumValue { get; set; }
		public float asymptoteSlip { get; set; }
		public float asymptoteValue { get; set; }
		public float stiffness { get; set; }
	}

	public struct WheelHit
	{
		public Collider collider { get; }
		public Vector3 point { get; }
	}

	public sealed class WheelCollider : Collider
	{
		public float radius { get; set; }
		public float mass { get; set; }
		public float suspensionDistance { get; set; }
		public JointSpring suspensionSpring { get; set; }
		public WheelFrictionCurve forwardFriction { get; set; }
		public WheelFrictionCurve sidewaysFriction { get; set; }
		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		public float steerAngle { get; set; }
		public float rpm { get { return 0f; } }

		public bool GetGroundHit(out WheelHit hit)
		{
			hit = default(WheelHit);
			return false;
		}
	}
}

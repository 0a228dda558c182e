// Stand-in for the Unity engine (not rebuilt): Rigidbody moved by Physics.StepFrame (velocity, gravity, damping, sleep).
using System;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
		FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag = 0f;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints = RigidbodyConstraints.None;

		Vector3 m_velocity, m_angularVelocity, m_acceleration, m_angularAcceleration;
		bool m_sleeping;

		public Vector3 velocity { get => m_velocity; set { m_velocity = value; m_sleeping = false; } }
		public Vector3 angularVelocity { get => m_angularVelocity; set { m_angularVelocity = value; m_sleeping = false; } }
		public bool IsSleeping() => m_sleeping;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: m_acceleration += force / m; break;
				case ForceMode.Acceleration: m_acceleration += force; break;
				case ForceMode.Impulse: m_velocity += force / m; break;
				default: m_velocity += force; break;
			}
			m_sleeping = false;
		}

		// Inertia is taken as the mass.
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: m_angularAcceleration += torque / m; break;
				case ForceMode.Acceleration: m_angularAcceleration += torque; break;
				case ForceMode.Impulse: m_angularVelocity += torque / m; break;
				default: m_angularVelocity += torque; break;
			}
			m_sleeping = false;
		}

		const float MaxAngularVelocity = 7f, SleepSpeed = 0.1f;

		internal void Step(float dt)
		{
			if (isKinematic) { m_acceleration = m_angularAcceleration = m_velocity = m_angularVelocity = Vector3.zero; m_sleeping = true; return; }
			if (m_sleeping && m_acceleration == Vector3.zero && m_angularAcceleration == Vector3.zero) return;
			if (useGravity) m_acceleration += Physics.s_gravity;
			m_velocity += m_acceleration * dt;
			m_angularVelocity += m_angularAcceleration * dt;
			m_acceleration = m_angularAcceleration = Vector3.zero;
			Freeze();
			if (m_angularVelocity.magnitude > MaxAngularVelocity) m_angularVelocity = m_angularVelocity.normalized * MaxAngularVelocity;

			Transform t = transform;
			Collider[] own = Physics.CollidersOf(this);
			float[] prevMin = new float[own.Length];
			for (int i = 0; i < own.Length; i++) prevMin[i] = own[i].bounds.min.y;
			t.position += m_velocity * dt;
			float w = m_angularVelocity.magnitude;
			if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_angularVelocity / w) * t.rotation;

			// The only contact response: coming down onto a static solid collider rests on its top, with friction.
			bool grounded = false;
			for (int i = 0; i < own.Length; i++)
			{
				if (own[i].isTrigger || m_velocity.y > 0f) continue;
				foreach (Collider other in Physics.LiveColliders())
				{
					if (other.isTrigger || other.attachedRigidbody != null) continue;
					Bounds a = own[i].bounds, b = other.bounds;
					if (a.min.x > b.max.x || a.max.x < b.min.x || a.min.z > b.max.z || a.max.z < b.min.z) continue;
					if (a.min.y > b.max.y || (prevMin[i] < b.max.y - 0.05f && a.center.y < b.max.y)) continue;
					t.position += new Vector3(0f, b.max.y - a.min.y, 0f);
					m_velocity.y = 0f;
					grounded = true;
				}
			}

			// Besides drag, velocity here loses an extra 0.5 per second in the air and 4 per
			// second when resting on a collider. A body with drag 0 therefore still slows as it
			// falls, whereas in Unity only gravity and contacts would change its speed.
			float k = Math.Max(0f, 1f - (drag + (grounded ? 4f : 0.5f)) * dt);
			m_velocity *= k;
			m_angularVelocity *= Math.Max(0f, 1f - (angularDrag + (grounded ? 4f : 0.5f)) * dt);
			Freeze();
			// Sleep here needs both speeds under 0.1 and the body either grounded, without gravity
			// or frozen in Y. Unity instead compares the mass-normalized kinetic energy with
			// Rigidbody.sleepThreshold.
			m_sleeping = (!useGravity || grounded || (constraints & RigidbodyConstraints.FreezePositionY) != 0) && m_velocity.magnitude < SleepSpeed && m_angularVelocity.magnitude < SleepSpeed;
			if (m_sleeping) m_velocity = m_angularVelocity = Vector3.zero;
		}

		void Freeze()
		{
			RigidbodyConstraints c = constraints;
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) m_velocity.x = 0f;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) m_velocity.y = 0f;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) m_velocity.z = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationX) != 0) m_angularVelocity.x = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationY) != 0) m_angularVelocity.y = 0f;
			if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) m_angularVelocity.z = 0f;
		}
	}
}

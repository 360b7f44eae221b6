// Stand-in for UnityEngine.Rigidbody, RigidbodyConstraints and ForceMode (Unity 4): keeps the body's values; forces change its velocity; each fixed step Physics.StepBodies moves a non-kinematic body (gravity, velocity, frozen axes) and stops it against the first collider it meets, with OnCollisionEnter to both; a body that can't move sleeps until a velocity or force wakes it; no bounce, friction or rotation.
namespace UnityEngine
{
	/// <summary>
	/// Unity also has VelocityChange = 2, which adds to the velocity without dividing by mass; this
	/// stub lacks it.
	/// </summary>
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		Acceleration = 5
	}

	/// <summary>
	/// Unity also defines FreezePositionY = 4, the FreezeRotation flags 16, 32 and 64, and the
	/// combined masks; only these two flags exist here.
	/// </summary>
	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionZ = 8
	}

	public class Rigidbody : Component
	{
		Vector3 m_vecVelocity = Vector3.zero;
		Vector3 m_vecAngularVelocity = Vector3.zero;
		Vector3 m_vecCenterOfMass = Vector3.zero;
		/// <summary>
		/// The inertia tensor stays (1, 1, 1) and the centre of mass stays at zero unless set;
		/// Unity computes both from the attached colliders.
		/// </summary>
		Vector3 m_vecInertiaTensor = Vector3.one;
		Quaternion m_qInertiaTensorRotation = Quaternion.identity;
		RigidbodyConstraints m_eConstraints = RigidbodyConstraints.None;
		bool m_bIsKinematic;
		bool m_bUseGravity = true;
		bool m_bDetectCollisions = true;
		bool m_bFreezeRotation;
		bool m_bUseConeFriction;
		bool m_bSleeping;
		float m_fMass = 1f;
		float m_fDrag;
		float m_fAngularDrag = 0.05f;
		float m_fMaxAngularVelocity = 7f;
		float m_fSleepVelocity = 0.14f;
		float m_fSleepAngularVelocity = 0.14f;
		int m_nSolverIterationCount = 6;

		public Vector3 velocity { get { return m_vecVelocity; } set { m_vecVelocity = value; m_bSleeping &= value == Vector3.zero; } }
		public Vector3 angularVelocity { get { return m_vecAngularVelocity; } set { m_vecAngularVelocity = value; } }
		public Vector3 centerOfMass { get { return m_vecCenterOfMass; } set { m_vecCenterOfMass = value; } }
		public Vector3 inertiaTensor { get { return m_vecInertiaTensor; } set { m_vecInertiaTensor = value; } }
		public Quaternion inertiaTensorRotation { get { return m_qInertiaTensorRotation; } set { m_qInertiaTensorRotation = value; } }
		public RigidbodyConstraints constraints { get { return m_eConstraints; } set { m_eConstraints = value; } }
		public bool isKinematic { get { return m_bIsKinematic; } set { m_bIsKinematic = value; } }
		public bool useGravity { get { return m_bUseGravity; } set { m_bUseGravity = value; } }
		public bool detectCollisions { get { return m_bDetectCollisions; } set { m_bDetectCollisions = value; } }
		public bool freezeRotation { get { return m_bFreezeRotation; } set { m_bFreezeRotation = value; } }
		public bool useConeFriction { get { return m_bUseConeFriction; } set { m_bUseConeFriction = value; } }
		public float mass { get { return m_fMass; } set { m_fMass = value; } }
		public float drag { get { return m_fDrag; } set { m_fDrag = value; } }
		public float angularDrag { get { return m_fAngularDrag; } set { m_fAngularDrag = value; } }
		public float maxAngularVelocity { get { return m_fMaxAngularVelocity; } set { m_fMaxAngularVelocity = value; } }
		public float sleepVelocity { get { return m_fSleepVelocity; } set { m_fSleepVelocity = value; } }
		public float sleepAngularVelocity { get { return m_fSleepAngularVelocity; } set { m_fSleepAngularVelocity = value; } }
		public int solverIterationCount { get { return m_nSolverIterationCount; } set { m_nSolverIterationCount = value; } }

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (m_bIsKinematic)
			{
				return;
			}
			switch (mode)
			{
				case ForceMode.Force:
					m_vecVelocity = m_vecVelocity + force * (Time.fixedDeltaTime / m_fMass);
					break;
				case ForceMode.Acceleration:
					m_vecVelocity = m_vecVelocity + force * Time.fixedDeltaTime;
					break;
				case ForceMode.Impulse:
					m_vecVelocity = m_vecVelocity + force / m_fMass;
					break;
			}
			m_bSleeping = false;
		}

		public void AddTorque(Vector3 torque)
		{
			if (!m_bIsKinematic)
			{
				// Divides by mass, where Unity uses the inertia tensor.
				m_vecAngularVelocity = m_vecAngularVelocity + torque * (Time.fixedDeltaTime / m_fMass);
				m_bSleeping = false;
			}
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public bool IsSleeping()
		{
			return m_bSleeping;
		}

		public void Sleep()
		{
			m_bSleeping = true;
			m_vecVelocity = Vector3.zero;
			m_vecAngularVelocity = Vector3.zero;
		}

		public void WakeUp()
		{
			m_bSleeping = false;
		}
	}
}

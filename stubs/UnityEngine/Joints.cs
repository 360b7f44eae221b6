// Stand-in for UnityEngine.Joint and HingeJoint (Unity 4): keep the connected body; nothing is simulated.
namespace UnityEngine
{
	public class Joint : Component
	{
		Rigidbody m_cConnectedBody;

		public Rigidbody connectedBody
		{
			get { return m_cConnectedBody; }
			set { m_cConnectedBody = value; }
		}
	}

	public class HingeJoint : Joint
	{
	}
}

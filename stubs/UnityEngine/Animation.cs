// Stand-in for UnityEngine.Animation (Unity 4 legacy animation): there are no clips, so playing only succeeds.
namespace UnityEngine
{
	public class Animation : Behaviour
	{
		bool m_bPlayAutomatically = true;

		public bool playAutomatically
		{
			get { return m_bPlayAutomatically; }
			set { m_bPlayAutomatically = value; }
		}

		/// <summary>
		/// Plays the default clip.
		/// </summary>
		public bool Play()
		{
			return true;
		}

		public bool Play(string animation)
		{
			return true;
		}

		public void Stop()
		{
		}
	}
}

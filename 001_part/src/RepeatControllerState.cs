/// <summary>
/// Snapshots a repeat controller: its mode, the spline it follows as an integer reference, its
/// position on that spline as a nested SplinePositionState, and its speed, flags, delay and time.
/// IO writes the version, then the mode, then the remaining fields in declaration order, with the
/// position handed to App.SaveLoadSystem.
/// </summary>
public class RepeatControllerState
{
	public int nVersion;
	public RepeatController.RepeatMode m_savedMode;
	public int m_savedSplineReference;
	public SplinePositionState m_savedPositionState;
	public float m_savedSpeed;
	public bool m_savedLoopTriggered;
	public bool m_savedEnabled;
	public bool m_savedAttachToStart;
	public bool m_savedAlignNormal;
	public float m_savedDelay;
	public float m_savedTime;
	public RepeatControllerState()
	{
	}
	public RepeatControllerState(RepeatController repeatController)
	{
		m_savedMode = repeatController.Mode;
		m_savedSplineReference = Savable.GetBezierSplineGOReference(repeatController.Spline);
		m_savedPositionState = Savable.SaveSplinePositionState(repeatController.m_position);
		m_savedSpeed = repeatController.Speed;
		m_savedLoopTriggered = repeatController.LoopTriggered;
		m_savedEnabled = repeatController.Enabled;
		m_savedAttachToStart = repeatController.AttachToStart;
		m_savedAlignNormal = repeatController.AlignNormal;
		m_savedDelay = repeatController.Delay;
		m_savedTime = repeatController.m_time;
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		// The mode is an enum, so it goes through IOStream.IOEnum instead of the plain IO
		// overloads used for the other fields.
		IOStream.IOEnum<RepeatController.RepeatMode>(ref m_savedMode);
		IOStream.IO(ref m_savedSplineReference);
		App.SaveLoadSystem.IOSplinePositionState(ref m_savedPositionState);
		IOStream.IO(ref m_savedSpeed);
		IOStream.IO(ref m_savedLoopTriggered);
		IOStream.IO(ref m_savedEnabled);
		IOStream.IO(ref m_savedAttachToStart);
		IOStream.IO(ref m_savedAlignNormal);
		IOStream.IO(ref m_savedDelay);
		IOStream.IO(ref m_savedTime);
	}
}

/// <summary>
/// Hands out timers and takes them back. The timers keep their own time, so none is held here.
/// </summary>
public static class TimerManager
{
	/// <summary>
	/// A time scale independent timer runs on real time and keeps going while the game is paused.
	/// </summary>
	public static Timer GetTimer(bool bTimeScaleIndependent = false)
	{
		return new Timer(bTimeScaleIndependent);
	}

	/// <summary>
	/// The timer is stopped and cleared, so it is not left running once its owner is done with it.
	/// </summary>
	public static void RemoveTimer(Timer cTimer)
	{
		cTimer.Stop(true);
	}
}

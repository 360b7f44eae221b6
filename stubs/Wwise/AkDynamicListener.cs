// Stand-in for the Wwise integration's dynamic listener (AkDynamicListener): keeps the sound listener with the camera; there is no listener position here, so starting and stopping its updates changes nothing.
public static class AkDynamicListener
{
	public static void StartUpdates()
	{
	}

	public static void StopUpdates()
	{
	}
}

// Stand-in for the NP toolkit's Sony.NP.System (console maker's online toolkit): system and connection events; the stand-in console has none to report.
namespace Sony.NP
{
	public static class System
	{
		public static event Messages.EventHandler OnSysEvent;
		public static event Messages.EventHandler OnSysResume;
		public static event Messages.EventHandler OnConnectionUp;
		public static event Messages.EventHandler OnConnectionDown;
		public static event Messages.EventHandler OnSysNpMessageArrived;
	}
}

// Stand-in for the NP toolkit's Sony.NP.Main (console maker's online toolkit): start-up, and the Update pump that raises the toolkit's events, as on the console, from the game's own call.
using System.Collections.Generic;

namespace Sony.NP
{
	public static class Main
	{
		public const int kNpToolkitCreate_CacheTrophyIcons = 1;

		public static bool enableInternalLogging;

		public static event Messages.EventHandler OnNPInitialized;
		public static event Messages.EventHandler OnLog;
		public static event Messages.EventHandler OnLogWarning;
		public static event Messages.EventHandler OnLogError;

		static List<global::System.Action> s_lstPending = new List<global::System.Action>();

		public static ErrorCode Initialize(int nCreationFlags)
		{
			Post(delegate { Raise(OnNPInitialized, "NPInitialized"); });
			return ErrorCode.NP_OK;
		}

		/// <summary>
		/// Raises the events of the requests made before this call, in order.
		/// </summary>
		public static void Update()
		{
			global::System.Action[] aPending = s_lstPending.ToArray();
			s_lstPending.Clear();
			for (int i = 0; i < aPending.Length; i++)
			{
				aPending[i]();
			}
		}

		internal static void Post(global::System.Action cReply)
		{
			s_lstPending.Add(cReply);
		}

		/// <summary>
		/// With internal logging on, each event is also logged through OnLog.
		/// </summary>
		internal static void Raise(Messages.EventHandler cHandler, string strType)
		{
			if (enableInternalLogging && OnLog != null)
			{
				OnLog(new Messages.PluginMessage(strType));
			}
			if (cHandler != null)
			{
				cHandler(new Messages.PluginMessage(strType));
			}
		}
	}
}

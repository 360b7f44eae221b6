// Stand-in for the NP toolkit's Sony.NP.Messages (console maker's online toolkit): the message every toolkit event hands to its handlers.
namespace Sony.NP
{
	public class Messages
	{
		public delegate void EventHandler(PluginMessage msg);

		public class PluginMessage
		{
			/// <summary>
			/// The name of the event that sent it.
			/// </summary>
			public string type;

			public PluginMessage(string strType)
			{
				type = strType;
			}

			public string Text
			{
				get { return type; }
			}
		}
	}
}

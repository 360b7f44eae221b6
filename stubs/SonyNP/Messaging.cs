// Stand-in for the NP toolkit's Sony.NP.Messaging (console maker's online toolkit): session invites; nobody sends any to the stand-in player.
namespace Sony.NP
{
	public static class Messaging
	{
		public static event Messages.EventHandler OnSessionInviteMessageRetrieved;
	}
}

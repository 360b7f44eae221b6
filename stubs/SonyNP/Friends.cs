// Stand-in for the NP toolkit's Sony.NP.Friends (console maker's online toolkit): the player is signed out, so the friends list can't be requested.
namespace Sony.NP
{
	public static class Friends
	{
		public enum EnumNpOnlineStatus
		{
			offline,
			away,
			online,
		}

		public enum EnumNpPresenceType
		{
			unknown,
			none,
			defaultType,
			joining,
			joiningParty,
			joinAck,
		}

		public struct Friend
		{
		}

		public static event Messages.EventHandler OnGotFriendsList;
		public static event Messages.EventHandler OnFriendsListError;

		public static ErrorCode RequestFriendsList()
		{
			return ErrorCode.NP_ERR_NOT_SIGNED_IN;
		}

		public static Friend[] GetCachedFriendsList()
		{
			return new Friend[0];
		}
	}
}

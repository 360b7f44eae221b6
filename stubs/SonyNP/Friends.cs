// Stand-in for the NP toolkit's Sony.NP.Friends (console maker's online toolkit): the signed-in stand-in player has no friends; signed out, the request fails.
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

		static Friend[] s_acFriends = new Friend[0];

		/// <summary>
		/// OnGotFriendsList follows on the next Main.Update, or OnFriendsListError if the player signed
		/// out in between.
		/// </summary>
		public static ErrorCode RequestFriendsList()
		{
			if (!User.IsSignedIn)
			{
				return ErrorCode.NP_ERR_NOT_SIGNED_IN;
			}
			Main.Post(delegate
			{
				Main.Raise(User.IsSignedIn ? OnGotFriendsList : OnFriendsListError, User.IsSignedIn ? "GotFriendsList" : "FriendsListError");
			});
			return ErrorCode.NP_OK;
		}

		public static Friend[] GetCachedFriendsList()
		{
			return s_acFriends;
		}
	}
}

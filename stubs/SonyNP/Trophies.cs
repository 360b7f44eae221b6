// Stand-in for the NP toolkit's Sony.NP.Trophies (console maker's online toolkit): the player is signed out, so no trophy can be awarded and the cached trophy lists stay empty.
namespace Sony.NP
{
	public static class Trophies
	{
		public struct GameInfo
		{
			public string title;
			public string description;
			public int numTrophies;
			public int numGroups;
			public int numBronze;
			public int numSilver;
			public int numGold;
			public int numPlatinum;
		}

		public struct GroupDetails
		{
			public int groupId;
			public string title;
			public string description;
			public int numTrophies;
			public int numPlatinum;
			public int numGold;
			public int numSilver;
			public int numBronze;
		}

		public struct GroupData
		{
			public int groupId;
			public int unlockedTrophies;
			public int unlockedPlatinum;
			public int unlockedGold;
			public int unlockedSilver;
			public int unlockedBronze;
			public int progressPercentage;
		}

		public struct TrophyDetails
		{
			public int trophyId;
			public string name;
			public int trophyGrade;
			public int groupId;
			public bool hidden;
		}

		public struct TrophyData
		{
			public bool unlocked;
			public global::System.DateTime timestamp;
		}

		public struct TrophyProgress
		{
			public int unlockedTrophies;
			public int unlockedPlatinum;
			public int unlockedGold;
			public int unlockedSilver;
			public int unlockedBronze;
			public int progressPercentage;
		}

		/// <summary>
		/// No code in this stub raises these events, so awarding or fetching trophies never reports
		/// back; the toolkit raises them to answer its requests.
		/// </summary>
		public static event Messages.EventHandler OnAlreadyAwardedTrophy;
		public static event Messages.EventHandler OnAwardedTrophy;
		public static event Messages.EventHandler OnAwardTrophyFailed;
		public static event Messages.EventHandler OnGotGameInfo;
		public static event Messages.EventHandler OnGotGroupInfo;
		public static event Messages.EventHandler OnGotProgress;
		public static event Messages.EventHandler OnGotTrophyInfo;
		public static event Messages.EventHandler OnPackageRegistered;
		public static event Messages.EventHandler OnRegisterPackageFailed;
		public static event Messages.EventHandler OnTrophyError;
		public static event Messages.EventHandler OnUnlockedPlatinum;

		/// <summary>
		/// Fixed at false in this stub, and AwardTrophy fails at once with NP_ERR_NOT_SIGNED_IN
		/// whatever index it is given.
		/// </summary>
		public static bool TrophiesAreAvailable
		{
			get { return false; }
		}

		public static ErrorCode AwardTrophy(int nIndex)
		{
			return ErrorCode.NP_ERR_NOT_SIGNED_IN;
		}

		/// <summary>
		/// The stand-in has no trophy package, so the game info and the groups are empty.
		/// </summary>
		public static GameInfo GetCachedGameInfo()
		{
			GameInfo cInfo = new GameInfo();
			cInfo.title = string.Empty;
			cInfo.description = string.Empty;
			return cInfo;
		}

		public static GroupDetails[] GetCachedGroupDetails()
		{
			return new GroupDetails[0];
		}

		public static GroupData[] GetCachedGroupData()
		{
			return new GroupData[0];
		}

		public static TrophyDetails[] GetCachedTrophyDetails()
		{
			return new TrophyDetails[0];
		}

		public static TrophyData[] GetCachedTrophyData()
		{
			return new TrophyData[0];
		}

		public static TrophyProgress GetCachedTrophyProgress()
		{
			return new TrophyProgress();
		}
	}
}

// Stand-in for the NP toolkit's Sony.NP.Trophies (console maker's online toolkit): trophies can be awarded only while the player is signed in; awarded ones show in the cached trophy lists.
using System.Collections.Generic;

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

		static List<int> s_lstAwarded = new List<int>();
		static List<global::System.DateTime> s_lstAwardedTimes = new List<global::System.DateTime>();

		public static bool TrophiesAreAvailable
		{
			get { return User.IsSignedIn; }
		}

		/// <summary>
		/// OnAwardedTrophy follows, then OnGotTrophyInfo and OnGotProgress for the refreshed lists; a
		/// trophy already held gives OnAlreadyAwardedTrophy; a player signed out gives OnAwardTrophyFailed.
		/// </summary>
		public static ErrorCode AwardTrophy(int nIndex)
		{
			if (!TrophiesAreAvailable)
			{
				return ErrorCode.NP_ERR_NOT_SIGNED_IN;
			}
			Main.Post(delegate
			{
				if (!TrophiesAreAvailable)
				{
					Main.Raise(OnAwardTrophyFailed, "AwardTrophyFailed");
				}
				else if (s_lstAwarded.Contains(nIndex))
				{
					Main.Raise(OnAlreadyAwardedTrophy, "AlreadyAwardedTrophy");
				}
				else
				{
					s_lstAwarded.Add(nIndex);
					s_lstAwardedTimes.Add(global::System.DateTime.Now);
					Main.Raise(OnAwardedTrophy, "AwardedTrophy");
					Main.Raise(OnGotTrophyInfo, "GotTrophyInfo");
					Main.Raise(OnGotProgress, "GotProgress");
				}
			});
			return ErrorCode.NP_OK;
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

		/// <summary>
		/// One entry per awarded trophy, in award order, parallel to GetCachedTrophyData.
		/// </summary>
		public static TrophyDetails[] GetCachedTrophyDetails()
		{
			TrophyDetails[] acDetails = new TrophyDetails[s_lstAwarded.Count];
			for (int i = 0; i < acDetails.Length; i++)
			{
				acDetails[i].trophyId = s_lstAwarded[i];
				acDetails[i].name = string.Empty;
			}
			return acDetails;
		}

		public static TrophyData[] GetCachedTrophyData()
		{
			TrophyData[] acData = new TrophyData[s_lstAwarded.Count];
			for (int i = 0; i < acData.Length; i++)
			{
				acData[i].unlocked = true;
				acData[i].timestamp = s_lstAwardedTimes[i];
			}
			return acData;
		}

		public static TrophyProgress GetCachedTrophyProgress()
		{
			TrophyProgress cProgress = new TrophyProgress();
			cProgress.unlockedTrophies = s_lstAwarded.Count;
			return cProgress;
		}
	}
}

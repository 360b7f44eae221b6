// Stand-in for the NP toolkit's Sony.NP.Ranking (console maker's online toolkit): the player is signed out, so no score is registered and no rank comes back.
namespace Sony.NP
{
	public static class Ranking
	{
		public struct Rank
		{
			public int rank;
			public bool provisional;
			public string onlineId;
			public ulong score;
			public string comment;

			public byte[] gameInfoData { get; set; }

			public int gameInfoSize
			{
				get { return gameInfoData == null ? 0 : gameInfoData.Length; }
			}
		}

		/// <summary>
		/// No code in this stub raises these events, and every request below fails at once with
		/// NP_ERR_NOT_SIGNED_IN, so a score or rank never comes back; the toolkit answers requests
		/// through these events.
		/// </summary>
		public static event Messages.EventHandler OnCacheRegistered;
		public static event Messages.EventHandler OnRegisteredNewBestScore;
		public static event Messages.EventHandler OnNotBestScore;
		public static event Messages.EventHandler OnGotOwnRank;
		public static event Messages.EventHandler OnGotFriendRank;
		public static event Messages.EventHandler OnGotRankList;
		public static event Messages.EventHandler OnRankingError;

		public static bool RegisterScoreIsBusy() { return false; }
		public static bool RefreshRankListIsBusy() { return false; }
		public static bool RefreshOwnRankIsBusy() { return false; }
		public static bool RefreshFriendRankIsBusy() { return false; }

		public static ErrorCode RegisterScore(int nBoardId, ulong nScore, string strComment)
		{
			return ErrorCode.NP_ERR_NOT_SIGNED_IN;
		}

		public static ErrorCode RefreshRankList(int nBoardId, int nStart, int nCount)
		{
			return ErrorCode.NP_ERR_NOT_SIGNED_IN;
		}

		public static ErrorCode RefreshOwnRank(int nBoardId)
		{
			return ErrorCode.NP_ERR_NOT_SIGNED_IN;
		}

		public static ErrorCode RefreshFriendRank(int nBoardId)
		{
			return ErrorCode.NP_ERR_NOT_SIGNED_IN;
		}

		public static Rank GetOwnRank() { return new Rank(); }
		public static Rank[] GetRankList() { return new Rank[0]; }
		public static Rank[] GetFriendRanks() { return new Rank[0]; }
		public static int GetRanksCountOnServer() { return 0; }

		public static ErrorCode GetLastError(out ResultCode cResult)
		{
			cResult = new ResultCode();
			return cResult.lastError;
		}
	}
}

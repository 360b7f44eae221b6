// Stand-in for the NP toolkit's Sony.NP.Ranking (console maker's online toolkit): a ranking server with one player, the stand-in player, who keeps the highest score posted to each board.
using System.Collections.Generic;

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

		public static event Messages.EventHandler OnCacheRegistered;
		public static event Messages.EventHandler OnRegisteredNewBestScore;
		public static event Messages.EventHandler OnNotBestScore;
		public static event Messages.EventHandler OnGotOwnRank;
		public static event Messages.EventHandler OnGotFriendRank;
		public static event Messages.EventHandler OnGotRankList;
		public static event Messages.EventHandler OnRankingError;

		static Dictionary<int, Rank> s_dicBoards = new Dictionary<int, Rank>();
		static Rank s_cOwnRank;
		static Rank[] s_acRankList = new Rank[0];
		static Rank[] s_acFriendRanks = new Rank[0];
		static int s_nRanksOnServer;
		static ResultCode s_cLastError;
		static bool s_bRegisterBusy;
		static bool s_bRankListBusy;
		static bool s_bOwnRankBusy;
		static bool s_bFriendRankBusy;

		public static bool RegisterScoreIsBusy() { return s_bRegisterBusy; }
		public static bool RefreshRankListIsBusy() { return s_bRankListBusy; }
		public static bool RefreshOwnRankIsBusy() { return s_bOwnRankBusy; }
		public static bool RefreshFriendRankIsBusy() { return s_bFriendRankBusy; }

		/// <summary>
		/// OnRegisteredNewBestScore follows when the score beats the board's best, else OnNotBestScore.
		/// </summary>
		public static ErrorCode RegisterScore(int nBoardId, ulong nScore, string strComment)
		{
			if (!User.IsSignedIn)
			{
				return ErrorCode.NP_ERR_NOT_SIGNED_IN;
			}
			s_bRegisterBusy = true;
			Main.Post(delegate
			{
				s_bRegisterBusy = false;
				if (!Answer())
				{
					return;
				}
				Rank cBest;
				bool bNewBest = !s_dicBoards.TryGetValue(nBoardId, out cBest) || nScore > cBest.score;
				if (bNewBest)
				{
					cBest = new Rank();
					cBest.rank = 1;
					cBest.onlineId = User.m_strOnlineId;
					cBest.score = nScore;
					cBest.comment = strComment;
					s_dicBoards[nBoardId] = cBest;
				}
				s_cOwnRank = OwnEntry(nBoardId);
				Main.Raise(bNewBest ? OnRegisteredNewBestScore : OnNotBestScore, bNewBest ? "RegisteredNewBestScore" : "NotBestScore");
			});
			return ErrorCode.NP_OK;
		}

		/// <summary>
		/// Ranks start at 1; OnGotRankList follows with the entries from nStart on.
		/// </summary>
		public static ErrorCode RefreshRankList(int nBoardId, int nStart, int nCount)
		{
			if (!User.IsSignedIn)
			{
				return ErrorCode.NP_ERR_NOT_SIGNED_IN;
			}
			s_bRankListBusy = true;
			Main.Post(delegate
			{
				s_bRankListBusy = false;
				if (!Answer())
				{
					return;
				}
				List<Rank> lstRanks = new List<Rank>();
				Rank cEntry;
				if (s_dicBoards.TryGetValue(nBoardId, out cEntry) && cEntry.rank >= nStart && cEntry.rank < nStart + nCount)
				{
					lstRanks.Add(cEntry);
				}
				s_acRankList = lstRanks.ToArray();
				s_nRanksOnServer = s_dicBoards.ContainsKey(nBoardId) ? 1 : 0;
				Main.Raise(OnGotRankList, "GotRankList");
			});
			return ErrorCode.NP_OK;
		}

		/// <summary>
		/// OnGotOwnRank follows; with no score on the board the own rank is 0 (not ranked).
		/// </summary>
		public static ErrorCode RefreshOwnRank(int nBoardId)
		{
			if (!User.IsSignedIn)
			{
				return ErrorCode.NP_ERR_NOT_SIGNED_IN;
			}
			s_bOwnRankBusy = true;
			Main.Post(delegate
			{
				s_bOwnRankBusy = false;
				if (!Answer())
				{
					return;
				}
				s_cOwnRank = OwnEntry(nBoardId);
				Main.Raise(OnGotOwnRank, "GotOwnRank");
			});
			return ErrorCode.NP_OK;
		}

		/// <summary>
		/// OnGotFriendRank follows; the player is the only one among their friends with a score.
		/// </summary>
		public static ErrorCode RefreshFriendRank(int nBoardId)
		{
			if (!User.IsSignedIn)
			{
				return ErrorCode.NP_ERR_NOT_SIGNED_IN;
			}
			s_bFriendRankBusy = true;
			Main.Post(delegate
			{
				s_bFriendRankBusy = false;
				if (!Answer())
				{
					return;
				}
				Rank cEntry;
				s_acFriendRanks = s_dicBoards.TryGetValue(nBoardId, out cEntry) ? new Rank[] { cEntry } : new Rank[0];
				Main.Raise(OnGotFriendRank, "GotFriendRank");
			});
			return ErrorCode.NP_OK;
		}

		public static Rank GetOwnRank() { return s_cOwnRank; }
		public static Rank[] GetRankList() { return s_acRankList; }
		public static Rank[] GetFriendRanks() { return s_acFriendRanks; }
		public static int GetRanksCountOnServer() { return s_nRanksOnServer; }

		public static ErrorCode GetLastError(out ResultCode cResult)
		{
			cResult = s_cLastError;
			return cResult.lastError;
		}

		static Rank OwnEntry(int nBoardId)
		{
			Rank cEntry;
			if (!s_dicBoards.TryGetValue(nBoardId, out cEntry))
			{
				cEntry = new Rank();
				cEntry.onlineId = User.m_strOnlineId;
			}
			return cEntry;
		}

		static bool Answer()
		{
			return Main.Answer("Ranking", OnRankingError, ref s_cLastError);
		}
	}
}

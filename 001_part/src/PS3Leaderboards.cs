/*
 * Wraps the Sony NP ranking and friends APIs for one leaderboard widget. Each public request
 * method checks sign-in and the plugin's busy flag, stores one caller callback, and starts an
 * asynchronous request. The handlers subscribed in Awake later pass the fetched ranks to that
 * callback. Starting a list or own-rank request clears the other kind of download callback, so
 * only the latest request is answered. Friend rankings take two steps: GetFriendListAndRanking
 * saves its arguments, then OnGotFriendsList counts friends and calls GetFriendRanking. Ranking
 * errors set flags that callers poll and still call each pending callback with empty or
 * placeholder data.
 */
using UnityEngine;
using Sony.NP;

/// <summary>
/// Controls an in-game leaderboard widget that displays the top players
/// and optionally the player and their friends.
/// </summary>
public class PS3Leaderboards : MonoBehaviour
{
	
	public delegate void OnDownloadedDelegate(ref Sony.NP.Ranking.Rank[] ranks);
	public delegate void OnDownloadedOwnDelegate(ref Sony.NP.Ranking.Rank ranks);
	public delegate void OnRegisteredDelegate();
	
	/// <summary>
	/// Compared with lastErrorSCE in OnRankingError; unchecked is needed because these hex literals
	/// are larger than int.MaxValue and must wrap to negative ints.
	/// </summary>
	private const int SCE_ERROR_AGE_RESTRICTED = unchecked((int)0x8055000B);
	private const int SCE_ERROR_NEED_UPDATE = unchecked((int)0x8055000F);
	
	/// <summary>
	/// Cleared when a request is started and set by OnRankingError; callers poll it through
	/// HasError.
	/// </summary>
	private bool m_bError = false;
	/// <summary>
	/// These two are only set to true by OnRankingError and only reset in Awake, so once set they
	/// stay set for the component's lifetime.
	/// </summary>
	private bool m_bAgeRestricted = false;
	private bool m_bUpdateAvailable = false;
	
	/// <summary>
	/// Each event holds at most one pending caller callback; it is assigned with = rather than +=,
	/// so a new request replaces the previous caller instead of adding to it.
	/// </summary>
	private event OnDownloadedDelegate m_downloadedCallback;
	private event OnDownloadedOwnDelegate m_downloadedOwnCallback;
	private event OnRegisteredDelegate m_registeredCallback;
	
	public bool m_bLeaderboardSignIn;

	/// <summary>
	/// Saved by GetFriendListAndRanking so that OnGotFriendsList can issue the friend ranking
	/// request once the list arrives.
	/// </summary>
	private int m_nBoardID;
	private OnDownloadedDelegate m_cCallback;
	private LeaderBoardDataHandler.Category m_eBoard;
	/// <summary>
	/// Friend count from the latest cached list; GetFriendRanking skips the request while it is
	/// zero.
	/// </summary>
	private int m_nFriendCount;
	
	/// <summary>
	/// Was there an error retrieving data?
	/// </summary>
	public bool HasError()
	{
		return m_bError;
	}

	/// <summary>
	/// Are we age restricted?
	/// </summary>
	public bool IsAgeRestricted()
	{
		return m_bAgeRestricted;
	}
    
	/// <summary>
	/// Checks if an SDK update needs to be installed
	/// </summary>
	public bool IsUpdateAvailable()
	{
		return m_bUpdateAvailable;
	}

	/// <summary>
	/// Are we signed in?
	/// </summary>
	public bool IsSignedIn()
	{
		return User.IsSignedIn;	
	}

	/// <summary>
	/// Sign in with lb support
	/// </summary>
	public void SignIn()
	{
		m_bLeaderboardSignIn = true;
		User.SignIn(); 
	}
    
	void PS3LeaderboardsLog(string s)
	{
	}

	void Awake ()
	{
		// Register event handling delegates
		//
		Ranking.OnCacheRegistered             += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		// Both a new best score and a score that is not a best end a registration, so both
		// handlers run and clear the stored registration callback.
		Ranking.OnRegisteredNewBestScore      += new Sony.NP.Messages.EventHandler(OnRegisteredNewBestScore);
		Ranking.OnNotBestScore                += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Ranking.OnGotOwnRank                  += new Sony.NP.Messages.EventHandler(OnRankingGotOwnRank);
		Ranking.OnGotFriendRank               += new Sony.NP.Messages.EventHandler(OnRankingGotFriendRank);
		Ranking.OnGotRankList                 += new Sony.NP.Messages.EventHandler(OnRankingGotRankList);
		Ranking.OnRankingError                += new Sony.NP.Messages.EventHandler(OnRankingError);

		Friends.OnGotFriendsList   += new Sony.NP.Messages.EventHandler(OnGotFriendsList);
		Friends.OnFriendsListError += new Sony.NP.Messages.EventHandler(OnFriendsListError);

		m_bAgeRestricted = false;
		m_bUpdateAvailable = false;
	}
	
	
	//******************************************************************
	// Register score example
	// 
	// Illustrates how to register a score
	//******************************************************************
	public bool RegisterScore(int boardId, ulong score, OnRegisteredDelegate callback)
	{
		PS3LeaderboardsLog("PS3Leaderboards RegisterScore: " + boardId + " " + score);
		// Returns false when signed out or when a registration is already in flight. In that case
		// the stored callback is cleared, so the caller hears nothing further. Otherwise the
		// result comes later through OnRegisteredNewBestScore, OnSomeEvent or OnRankingError.
		if(User.IsSignedIn && !Ranking.RegisterScoreIsBusy())
		{
			m_bError = false;
			m_registeredCallback = callback;
    	    Ranking.RegisterScore(boardId, score, "AONNT");
			return true;
		}
		else
		{		
			PS3LeaderboardsLog("PS3Leaderboards Can't RegisterScore");
			m_registeredCallback = null;
			return false;
		}
	}
	
	//******************************************************************
	// Get global rankings
	//
	// Illustrates how to get global rankings
	//******************************************************************
	public bool GetGlobalRanking(int boardId, int rankRangeStart, int rankRangeCount, OnDownloadedDelegate callback)
	{
		PS3LeaderboardsLog("PS3Leaderboards GetGlobalRanking: " + boardId + " " + rankRangeStart + " " + rankRangeCount);
		if(User.IsSignedIn && !Ranking.RefreshRankListIsBusy())
		{
			m_bError = false;
			m_downloadedCallback = callback;
			m_downloadedOwnCallback = null;
           	// The start and count select a slice of the board; OnRankingGotRankList later logs how
           	// many ranks the server holds in total.
           	Ranking.RefreshRankList(boardId, rankRangeStart, rankRangeCount);
			return true;
		}
		else
		{		
			PS3LeaderboardsLog("PS3Leaderboards Can't GetGlobalRanking");
			m_downloadedCallback = null;
			m_downloadedOwnCallback = null;
			return false;
		}
	}

	//******************************************************************
	// Get ranking for the current user
	//
	// Illustrates how to get the user's own ranking
	//******************************************************************
	public bool GetUserRanking(int boardId, OnDownloadedOwnDelegate callback)
	{
		PS3LeaderboardsLog("PS3Leaderboards GetUserRanking: " + boardId);

		if(User.IsSignedIn && !Ranking.RefreshOwnRankIsBusy())
		{
			m_bError = false;
			m_downloadedOwnCallback = callback;
			m_downloadedCallback = null;
           	Ranking.RefreshOwnRank(boardId);
			return true;
		}
		else
		{		
			PS3LeaderboardsLog("PS3Leaderboards Can't GetUserRanking");
			m_downloadedCallback = null;
			m_downloadedOwnCallback = null;
			return false;
		}
	}

	/// <summary>
	/// Returns false only if the friends list request fails to start. On success the callback is
	/// reached only through OnGotFriendsList and then the checks in GetFriendRanking.
	/// </summary>
	public bool GetFriendListAndRanking(int boardID, OnDownloadedDelegate callback, LeaderBoardDataHandler.Category eBoard)
	{
		m_nBoardID  = boardID;
		m_cCallback = callback;
		m_eBoard    = eBoard;

		if(Friends.RequestFriendsList() != Sony.NP.ErrorCode.NP_OK)
		{
			return false;
		}

		return true;
	}

	//******************************************************************
	// Get friend ranking
	//
	// Illustrates how to get friend ranking
	//******************************************************************
	public void OnGotFriendsList( Sony.NP.Messages.PluginMessage cMessage )
	{
		// Stored so that GetFriendRanking can skip the request when the list is empty.
		m_nFriendCount = Friends.GetCachedFriendsList().Length;

		GetFriendRanking(m_nBoardID, m_cCallback);
	}
	
	public void OnFriendsListError( Sony.NP.Messages.PluginMessage cMessage )
	{
	}

	public void GetFriendRanking(int boardId, OnDownloadedDelegate callback)
	{
		PS3LeaderboardsLog("PS3Leaderboards GetFriendRanking: " + boardId);
		// Unlike the other request methods this returns nothing. When a check fails, both download
		// callbacks are cleared and the caller's callback is not called.
		if(User.IsSignedIn && m_nFriendCount > 0 && !Ranking.RefreshFriendRankIsBusy())
		{
			m_bError = false;
			m_downloadedCallback = callback;
			m_downloadedOwnCallback = null;
			Ranking.RefreshFriendRank(boardId);
		}
		else
		{		
			PS3LeaderboardsLog("PS3Leaderboards Can't GetFriendRanking");
			m_downloadedCallback = null;
			m_downloadedOwnCallback = null;
		}
	}

	/// <summary>
	/// Invokes the registration callback once and then clears it, like OnRegisteredNewBestScore.
	/// </summary>
	void OnSomeEvent(Sony.NP.Messages.PluginMessage msg)
	{
		PS3LeaderboardsLog("PS3Leaderboards Event: " + msg.type);
		if (m_registeredCallback != null)
		{
			m_registeredCallback();
			m_registeredCallback = null;
		}
	}


	
	void OnRegisteredNewBestScore(Sony.NP.Messages.PluginMessage msg)
	{
		// The own rank is read here only for logging; the registration callback takes no
		// arguments.
		Ranking.Rank newScore = Ranking.GetOwnRank();
		PS3LeaderboardsLog("PS3Leaderboards New best score...");
		PS3LeaderboardsLog("rank #: " + newScore.rank + ", " + newScore.provisional + ", " + newScore.onlineId + ", " + newScore.score + ", " + newScore.comment);
		if (m_registeredCallback != null)
		{
			m_registeredCallback();
			m_registeredCallback = null;
		}
	}
	
	void LogRank(Sony.NP.Ranking.Rank rank)
	{
		// log rank
        PS3LeaderboardsLog("rank #: " + rank.rank + ", " + rank.provisional + ", " +  rank.onlineId + ", " +  rank.score + ", " +  rank.comment);
		
		// At most ten bytes are appended, because count is tested before it is incremented. For
		// example, on the tenth byte count is 9, 9 > 8 is true, and the loop breaks.
		if (rank.gameInfoSize > 0)
		{
			// log out some of the (custom) data returned
			int count = 0;
			string gameInfoData = string.Empty;
			foreach (byte b in rank.gameInfoData)
			{
				gameInfoData += b.ToString() + ", ";
				if (count++ > 8)
					break;
			}
        gameInfoData += "...";
        PS3LeaderboardsLog("dataSize: " + rank.gameInfoSize + ", data: " + gameInfoData);
   		}
	}
	
	void OnRankingGotOwnRank(Sony.NP.Messages.PluginMessage msg)
	{
		Ranking.Rank ownRank = Ranking.GetOwnRank();
		
		PS3LeaderboardsLog("PS3Leaderboards Own rank...");
		// A rank of zero or less is logged as not ranked with only the online id. The callback
		// still receives the rank either way.
		if (ownRank.rank > 0)
		{
			LogRank (ownRank);
		}
		else
		{
			PS3LeaderboardsLog("rank #: Not Ranked, " + ownRank.onlineId );
		}

		// The own-rank callback is not cleared here, so it stays registered until another request
		// or an error path replaces it.
		if (m_downloadedOwnCallback != null)
		{
			m_downloadedOwnCallback(ref ownRank);
		}
	}
	
	void OnRankingGotFriendRank(Sony.NP.Messages.PluginMessage msg)
	{
		Ranking.Rank[] ranks = Ranking.GetFriendRanks();
		
		PS3LeaderboardsLog("PS3Leaderboards Friend ranks...");
		for (int i = 0; i < ranks.Length; i++)
		{
			LogRank (ranks[i]);
		}
		
		if (m_downloadedCallback != null)
		{
			m_downloadedCallback(ref ranks);
		}
	}

	void OnRankingGotRankList(Sony.NP.Messages.PluginMessage msg)
	{
		Ranking.Rank[] ranks = Ranking.GetRankList();
		
		PS3LeaderboardsLog("PS3Leaderboards Ranks...");
		// For example, a request for ten ranks on a board with 250 entries logs "Showing 10 out of
		// 250".
		PS3LeaderboardsLog("Showing " + ranks.Length + " out of " + Ranking.GetRanksCountOnServer());
		for (int i = 0; i < ranks.Length; i++)
		{
			LogRank (ranks[i]);
		}
		
		if (m_downloadedCallback != null)
		{
			m_downloadedCallback(ref ranks);
		}
	}
	
	void OnRankingError(Sony.NP.Messages.PluginMessage msg)
	{
		Sony.NP.ResultCode data = new Sony.NP.ResultCode();
		Ranking.GetLastError(out data);
		
		PS3LeaderboardsLog("PS3Leaderboards" + data.className + ": " +  data.lastError + ", sce error 0x" +  data.lastErrorSCE.ToString("X8"));
		// Only these two SCE codes set lasting flags, while every ranking error sets m_bError.
		if (data.lastErrorSCE == SCE_ERROR_AGE_RESTRICTED)
		{
			m_bAgeRestricted = true;
		}
		else if (data.lastErrorSCE == SCE_ERROR_NEED_UPDATE)
		{
			m_bUpdateAvailable = true;
		}
		
		m_bError = true;
		
		// List callbacks get an empty array rather than null, so a caller can test Length without
		// a null check.
		if (m_downloadedCallback != null)
		{
			Ranking.Rank[] ranks = new Ranking.Rank[0];
			m_downloadedCallback(ref ranks);
		}
		
		if (m_registeredCallback != null)
		{
			// ignore failed score registration
			m_registeredCallback();
			m_registeredCallback = null;
		}
		
		// for own rank requests use the call back with a single rank value of 1
		if (m_downloadedOwnCallback != null)
		{
			// Placeholder whose rank is 1 and whose other fields keep their default values.
			Ranking.Rank ranks = new Ranking.Rank();
			ranks.rank = 1;
			m_downloadedOwnCallback(ref ranks);
		}
	}


}

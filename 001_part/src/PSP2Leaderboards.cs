/*
 * Wraps the Sony NP ranking API as a Unity component. Each request method checks sign-in and the
 * plugin's busy state, stores the caller's callback and starts an asynchronous plugin request. It
 * returns only whether that request was issued. Results come back through the ranking events
 * subscribed in Awake, whose handlers read the data from the plugin and pass it to the stored
 * callback. Three callback slots are shared state: one for score registration, one for rank lists
 * (global or friends) and one for the player's own rank. Errors set flags that callers poll
 * through HasError, IsAgeRestricted and IsUpdateAvailable.
 */
using UnityEngine;


public class PSP2Leaderboards : MonoBehaviour
{
	/// <summary>
	/// Set by OnRankingError and reset to false when RegisterScore, GetGlobalRanking or
	/// GetUserRanking issues a request.
	/// </summary>
	private bool m_bError = false;
	/// <summary>
	/// These two flags are cleared only in Awake and set by OnRankingError for specific SCE error
	/// codes, so once set they stay set for the component's lifetime.
	/// </summary>
	private bool m_bAgeRestricted = false;
	private bool m_bUpdateAvailable = false;
	/// <summary>
	/// Set to true by SignIn just before the sign-in request is made.
	/// </summary>
	public bool m_bLeaderboardSignIn = false;

    /// <summary>
    /// Lists arrive as an array, which is empty on error. The own rank arrives as a single Rank,
    /// and registration completion carries no data.
    /// </summary>
    public delegate void OnDownloadedDelegate(ref Sony.NP.Ranking.Rank[] ranks);
    public delegate void OnDownloadedOwnDelegate(ref Sony.NP.Ranking.Rank ranks);
    public delegate void OnRegisteredDelegate();
	
    /// <summary>
    /// There is one pending callback per request kind, and each new request overwrites the previous
    /// one. Only one request of each kind can therefore be tracked at a time.
    /// </summary>
    private event OnDownloadedDelegate m_downloadedCallback;
	private event OnDownloadedOwnDelegate m_downloadedOwnCallback;
    private event OnRegisteredDelegate m_registeredCallback;

	private int m_nBoardID = 0;
	private OnDownloadedDelegate m_cCallback;
	private LeaderBoardDataHandler.Category m_eBoard;
	private int m_nFriendCount;
	
	public bool HasError()
	{
		return m_bError;
	}
	
	public bool IsAgeRestricted()
	{
		return m_bAgeRestricted;
	}
	
	public bool IsUpdateAvailable()
	{
		return m_bUpdateAvailable;
	}
	
	public bool IsSignedIn()
	{
		return ( Sony.NP.User.IsSignedIn );		
	}

	public void SignIn()
	{
		m_bLeaderboardSignIn = true;
		Sony.NP.User.SignIn();
	}

    private void PSP2LeaderboardsLog(string s)
    {
    }

    void Awake()
    {
        // Cache-registered and not-best-score both go to OnSomeEvent, so every outcome of
        // RegisterScore (new best, not best, cached or error) ends by invoking and clearing the
        // register callback.
        Sony.NP.Ranking.OnCacheRegistered += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Sony.NP.Ranking.OnRegisteredNewBestScore += new Sony.NP.Messages.EventHandler(OnRegisteredNewBestScore);
		Sony.NP.Ranking.OnNotBestScore += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Sony.NP.Ranking.OnGotOwnRank += new Sony.NP.Messages.EventHandler(OnRankingGotOwnRank);
		Sony.NP.Ranking.OnGotFriendRank += new Sony.NP.Messages.EventHandler(OnRankingGotFriendRank);
		Sony.NP.Ranking.OnGotRankList += new Sony.NP.Messages.EventHandler(OnRankingGotRankList);
		Sony.NP.Ranking.OnRankingError += new Sony.NP.Messages.EventHandler(OnRankingError);

		m_bAgeRestricted = false;
		m_bUpdateAvailable = false;
	}

    public bool RegisterScore(int boardId, ulong score, OnRegisteredDelegate callback)
    {
        PSP2LeaderboardsLog("PSP2Leaderboards RegisterScore: " + boardId + " " + score);
        // The request is rejected when signed out or when the plugin still has a registration in
        // flight. The stored register callback is then cleared, including one left by an earlier
        // registration.
        if (Sony.NP.User.IsSignedIn && !Sony.NP.Ranking.RegisterScoreIsBusy())
        {
			m_bError = false;
            m_registeredCallback = callback;

			// Returns true once the request is started; the outcome arrives later through one of
			// the events wired in Awake.
			Sony.NP.Ranking.RegisterScore(boardId, score, "AONNT");
            return (true);
        }
        PSP2LeaderboardsLog("PSP2Leaderboards Can't RegisterScore");
        m_registeredCallback = null;
        return (false);
    }

    public bool GetGlobalRanking(int boardId, int rankRangeStart, int rankRangeCount, OnDownloadedDelegate callback)
    {
        PSP2LeaderboardsLog("PSP2Leaderboards GetGlobalRanking: " + boardId + " " + rankRangeStart + " " + rankRangeCount);
        if (Sony.NP.User.IsSignedIn && !Sony.NP.Ranking.RefreshRankListIsBusy())
        {
			m_bError = false;
            m_downloadedCallback = callback;
			// Clearing the own-rank slot means an error, which completes every non-null callback,
			// reports only to this list request.
			m_downloadedOwnCallback = null;
            Sony.NP.Ranking.RefreshRankList(boardId, rankRangeStart, rankRangeCount);
            return (true);
        }
        PSP2LeaderboardsLog("PSP2Leaderboards Can't GetGlobalRanking");
        m_downloadedCallback = null;
		m_downloadedOwnCallback = null;
        return (false);
    }

    public bool GetUserRanking(int boardId, OnDownloadedOwnDelegate callback)
    {
        PSP2LeaderboardsLog("PSP2Leaderboards GetUserRanking: " + boardId);
        if (Sony.NP.User.IsSignedIn && !Sony.NP.Ranking.RefreshOwnRankIsBusy())
        {
			m_bError = false;
			m_downloadedOwnCallback = callback;
			// Clearing the list slot keeps an error from also sending an empty array to a previous
			// list caller.
			m_downloadedCallback = null;
            Sony.NP.Ranking.RefreshOwnRank(boardId);
            return (true);
        }
        PSP2LeaderboardsLog("PSP2Leaderboards Can't GetUserRanking");
        m_downloadedCallback = null;
		m_downloadedOwnCallback = null;
        return (false);
    }

	/// <summary>
	/// Starts a friend ranking refresh whose result reaches the caller through m_downloadedCallback
	/// in OnRankingGotFriendRank. It returns false when a friend refresh is already running or when
	/// RefreshFriendRank returns anything other than SCE_OK. The board id, callback and category
	/// are stored before the call is attempted.
	/// </summary>
	public bool GetFriendListAndRanking(int boardID, OnDownloadedDelegate callback, LeaderBoardDataHandler.Category eBoard)
	{
        if (Sony.NP.Ranking.RefreshFriendRankIsBusy())
		{
			return(false);
		}		
		else
		{
			m_nBoardID = boardID;
			m_cCallback = callback;
			m_downloadedCallback = callback;
			m_eBoard = eBoard;
            if (Sony.NP.Ranking.RefreshFriendRank(boardID) != Sony.NP.ErrorCode.SCE_OK)
			{
				return(false);
			}
			return(true);
		}
	}
	
	/// <summary>
	/// Maps presence types to display text; any value not listed falls through to the final return
	/// of unknown.
	/// </summary>
	string OnlinePresenceType(Sony.NP.Friends.EnumNpPresenceType type)
		{
		switch(type)
			{
			case Sony.NP.Friends.EnumNpPresenceType.unknown:		return("unknown");
			case Sony.NP.Friends.EnumNpPresenceType.none:			return("none");
			case Sony.NP.Friends.EnumNpPresenceType.defaultType:	return("default");
			case Sony.NP.Friends.EnumNpPresenceType.joining:		return("joining");
			case Sony.NP.Friends.EnumNpPresenceType.joiningParty:	return("joining party");
			case Sony.NP.Friends.EnumNpPresenceType.joinAck:		return("join ack");
			}
		
		return("unknown");		
		}
	
	/// <summary>
	/// Maps online status the same way: away is shown as afk and unlisted values give unknown.
	/// </summary>
	string OnlineStatus(Sony.NP.Friends.EnumNpOnlineStatus status)
		{
			switch(status)
			{
			case Sony.NP.Friends.EnumNpOnlineStatus.offline:		return("offline");
			case Sony.NP.Friends.EnumNpOnlineStatus.away:		return("afk");
			case Sony.NP.Friends.EnumNpOnlineStatus.online:		return("online");
			}
			
			return("unknown");		
		}
	
    /// <summary>
    /// Shared by the cache-registered and not-best-score events. It calls the register callback and
    /// then clears it.
    /// </summary>
    private void OnSomeEvent(Sony.NP.Messages.PluginMessage msg)
    {
        PSP2LeaderboardsLog("PSP2Leaderboards Event: " + msg.type);
        if (m_registeredCallback != null)
        {
            m_registeredCallback();
            m_registeredCallback = null;
        }
    }
	
    /// <summary>
    /// Reads and logs the new own rank, then completes and clears the register callback; the rank
    /// itself is not passed to the callback.
    /// </summary>
    private void OnRegisteredNewBestScore(Sony.NP.Messages.PluginMessage msg)
    {
        Sony.NP.Ranking.Rank rank = Sony.NP.Ranking.GetOwnRank( );
        
        PSP2LeaderboardsLog("PSP2Leaderboards New best score...");
        PSP2LeaderboardsLog("rank #: " + rank.rank + ", " + rank.provisional + ", " + rank.onlineId + ", " + rank.score + ", " + rank.comment);

		if (m_registeredCallback != null)
		{
			m_registeredCallback();
			
			m_registeredCallback = null;
		}
    }
	
	/// <summary>
	/// Formats one rank entry and, when it carries game info, a preview of its bytes.
	/// </summary>
	private void LogRank(Sony.NP.Ranking.Rank rank)
	{
		PSP2LeaderboardsLog("rank #: " + rank.rank + ", " + rank.provisional + ", " + rank.onlineId + ", " + rank.score + ", " + rank.comment);		
        if (rank.gameInfoSize > 0)
        {
            int i = 0;
            string s = string.Empty;
            foreach (byte b in rank.gameInfoData)
            {
                s += b.ToString() + ", ";
                // This is a post-increment check, so the loop stops after the byte at index 9.
                // With 16 bytes of data, indices 0 to 9 are appended and then "..." follows.
                if (i++ > 8)
                    break;
            }
            s += "...";
            PSP2LeaderboardsLog("dataSize: " + rank.gameInfoSize + ", data: " + s);
        }
	}

	private void OnRankingGotOwnRank(Sony.NP.Messages.PluginMessage msg)
	{
        Sony.NP.Ranking.Rank rank = Sony.NP.Ranking.GetOwnRank( );
		
        PSP2LeaderboardsLog("PSP2Leaderboards Own rank...");
        // A rank of zero or below counts as not ranked, and only the online id is logged.
        if (rank.rank > 0)
        {
			LogRank(rank);
        }
        else
        {
            PSP2LeaderboardsLog("rank #: Not Ranked, " + rank.onlineId);
        }
        // The own-rank callback is not cleared here. It stays set until GetGlobalRanking or
        // GetUserRanking next runs.
        if (m_downloadedOwnCallback != null)
        {
            m_downloadedOwnCallback(ref rank);
        }
    }

    private void OnRankingGotFriendRank(Sony.NP.Messages.PluginMessage msg)
    {
        // Friend ranks and the global list share m_downloadedCallback, so whichever list request
        // set it last receives this data.
        Sony.NP.Ranking.Rank[] ranks = Sony.NP.Ranking.GetFriendRanks( );

        PSP2LeaderboardsLog("PSP2Leaderboards Friend ranks...");
        for (int i = 0; i < ranks.Length; i++)
        {
			LogRank(ranks[i]);
        }
        if (m_downloadedCallback != null)
        {
            m_downloadedCallback(ref ranks);
        }
    }

    private void OnRankingGotRankList(Sony.NP.Messages.PluginMessage msg)
    {
        Sony.NP.Ranking.Rank[] ranks = Sony.NP.Ranking.GetRankList( );

        PSP2LeaderboardsLog("PSP2Leaderboards Ranks...");
        // Logs how many ranks came back against the total on the server; the callback receives
        // only the returned entries.
        PSP2LeaderboardsLog("Showing " + ranks.Length + " out of " + Sony.NP.Ranking.GetRanksCountOnServer());
        for (int i = 0; i < ranks.Length; i++)
        {
			LogRank(ranks[i]);
        }
        // Like the own-rank handler, this leaves the list callback set after calling it.
        if (m_downloadedCallback != null)
        {
            m_downloadedCallback(ref ranks);
        }
    }

    /// <summary>
    /// An error completes every pending callback: an empty array for lists, a plain call for
    /// register, and a rank with rank = 1 for own rank. Only the register callback is cleared here.
    /// </summary>
    private void OnRankingError(Sony.NP.Messages.PluginMessage msg)
    {
        Sony.NP.ResultCode error = new Sony.NP.ResultCode();
        Sony.NP.Ranking.GetLastError( out error );

        PSP2LeaderboardsLog("PSP2Leaderboards" + error.className + ": " + error.lastError + ", sce error 0x" + error.lastErrorSCE.ToString("X8"));

		// Two specific SCE codes also raise the sticky flags; any other error only sets m_bError.
		if (error.lastErrorSCE == -2141913077)
		{
			m_bAgeRestricted = true;
		}
		
		if (error.lastErrorSCE == -2141913073)
		{
			m_bUpdateAvailable = true;
		}
		
        // m_bError is set before any callback runs, so callbacks can check HasError to tell a
        // failure from a real result.
        m_bError = true;
        if (m_downloadedCallback != null)
        {
            Sony.NP.Ranking.Rank[] ranks = new Sony.NP.Ranking.Rank[0];
            m_downloadedCallback(ref ranks);
        }
        if (m_registeredCallback != null)
        {
            m_registeredCallback();
            m_registeredCallback = null;
        }
		if (m_downloadedOwnCallback != null)
		{
			Sony.NP.Ranking.Rank rank;
			rank = new Sony.NP.Ranking.Rank();
			// Treat this placeholder as a failure only through HasError: by its rank alone it
			// cannot be told from a real first place.
			rank.rank = 1;
			m_downloadedOwnCallback(ref rank);
		}
    }
}

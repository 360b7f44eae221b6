/*
 * Keeps the player's best leaderboard results for every difficulty and board, decides when a new
 * result replaces a stored one, and queues changed boards for upload. UpdateLeaderBoardHandler
 * compares a result with the stored record, and SetCurrentBestData writes it, adds the board to
 * the upload queue once and flags settings for saving. StartUploadToLeaderboards later drains that
 * queue front first, sending one score per entry. IO passes the queue, the record table and the
 * test lists through the stream in a fixed order, so the saved layout depends on the table sizes.
 * The download and sign-in methods answer at once with fixed results.
 */
using System.Collections.Generic;
using UnityEngine;

public static class LeaderBoardDataHandler
{
	//IMPORTANT:
//copy the enum defines and ADD TO THE END if you need more board info.

//Data to upload to ldboards, might make searching the data for the correct id's easier.
#region Leaderboards Diffrent Categories

    public enum Category
    {
        /// <summary>
        /// Each value's integer is both the column index into m_aBestBoardData and the board id
        /// sent by DoSingleLeaderboardUpload, so reordering or inserting values in the middle
        /// shifts saved records and uploads.
        /// </summary>
        MudokonsRescued,
        CompletionTimeTotalChapterTimes,
        CompletionTime299Club,
		ChapterTime1RuptureFarms,
        ChapterTime2StockyardEscape,
		ChapterTime3MonsaicLines,
		ChapterTime4Paramonia,
		ChapterTime5ParamonianTemple,
		ChapterTime6ParamonianNests,
		ChapterTime7Scrabania,
		ChapterTime8ScrabanianTemple,
		ChapterTime9ScrabanianNests,
		ChapterTime10FreeFireZone,
		ChapterTime11RescueZulag1,
		ChapterTime12RescueZulag2,
		ChapterTime13RescueZulag3,
		ChapterTime14RescueZulag4,
		ChapterTime15TheBoardroom,
        CompletionTimeDLC,

        /// <summary>
        /// Last has no entry in m_aBestBoardData or the test lists, so it cannot be used as a board
        /// there.
        /// </summary>
        Last,
		
		//IMPORTANT: ADD ALL NEW BOARDS ABOVE THIS LINE
    }
    #endregion //Leaderboards Data Sets - leaderboard types

#region Score Handling
    /// <summary>
    /// Starting time for empty records: any real time below it counts as better in
    /// UpdateLeaderBoardHandler.
    /// </summary>
    const float maxSavableTime = 3.599999e+06f;

    /// <summary>
    /// Identifies one queued upload by board and difficulty only; the values sent are read from
    /// m_aBestBoardData when the upload runs, so a later record is sent instead of the one that
    /// queued it.
    /// </summary>
    public struct LeaderboardScore
    {
        public Category m_eBoard;
        public App.DifficultyLevel m_eDifficulty;

        public LeaderboardScore(Category eCategory, App.DifficultyLevel eDifficulty)
        {
            m_eDifficulty = eDifficulty;
            m_eBoard = eCategory;
        }

        public void IO()
        {
            // Difficulty goes through the stream before the board, and reading must use the same
            // order.
            IOStream.IOEnum<App.DifficultyLevel>(ref m_eDifficulty);
            IOStream.IOEnum<Category>(ref m_eBoard);
        }

        public bool ContainsSameData(Category eCategory, App.DifficultyLevel eDifficulty)
        {
            return m_eBoard == eCategory && m_eDifficulty == eDifficulty;
        }
    };

    /// <summary>
    /// Upload queue, kept free of duplicate pairs by AddBoardToPost, emptied front first by
    /// StartUploadToLeaderboards and passed to the save system by IO.
    /// </summary>
    private static List<LeaderboardScore> m_lstLeaderboardScoresToUpload = new List<LeaderboardScore>();
    #endregion //Score Handling

    //Leader board data neets to be serializable for saving and sending player progress.
    private struct LeaderBoardData
    {
        /// <summary>
        /// Board and difficulty are set only by the constructor and never go through IO; the
        /// entry's place in m_aBestBoardData fixes them.
        /// </summary>
        public App.DifficultyLevel m_eDifficulty;
        public Category m_eBoard;
        
        /// <summary>
        /// m_fTime and m_nMudCount are the pair compared for MudokonsRescued and
        /// CompletionTime299Club, the fastest pair is compared for every other board, and
        /// SetCurrentBestData always writes all four together.
        /// </summary>
        public float m_fTime;
        public int m_nMudCount;
        public float m_fFastestTime;
        public int m_nFastestMudCount;

        public LeaderBoardData(App.DifficultyLevel eDifficulty, Category eCategory)
        {
            m_eDifficulty = eDifficulty;
            m_eBoard = eCategory;

            // Both times at maxSavableTime and both counts at zero mean no record yet, so a first
            // result with any muds or any lower time replaces it.
            m_fTime = maxSavableTime;
            m_nMudCount = 0;
            m_fFastestTime = maxSavableTime;
            m_nFastestMudCount = 0;
        }

        public void IO()
        {
            // Only the four values go through the stream, each pair as time then count.
            IOStream.IO(ref m_fTime);
            IOStream.IO(ref m_nMudCount);

            // Saves older than version 1 lack the fastest pair, which then keeps the constructor's
            // defaults.
            if (IOStream.GetCurrentVersion() >= 1)
            {
                IOStream.IO(ref m_fFastestTime);
                IOStream.IO(ref m_nFastestMudCount);
            }
        }
    };

    /// <summary>
    /// Rows are Easy, Normal, Hard and each row lists boards in Category order; lookups cast both
    /// enums to int, so App.DifficultyLevel values must match the row order and each row needs one
    /// entry per Category before Last.
    /// </summary>
    private static LeaderBoardData[][] m_aBestBoardData = new LeaderBoardData[][]
    {
        new LeaderBoardData[]//Easy
        {
            new LeaderBoardData(App.DifficultyLevel.Easy, Category.MudokonsRescued),
            new LeaderBoardData(App.DifficultyLevel.Easy, Category.CompletionTimeTotalChapterTimes),
            new LeaderBoardData(App.DifficultyLevel.Easy, Category.CompletionTime299Club),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime1RuptureFarms),
            new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime2StockyardEscape),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime3MonsaicLines),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime4Paramonia),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime5ParamonianTemple),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime6ParamonianNests),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime7Scrabania),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime8ScrabanianTemple),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime9ScrabanianNests),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime10FreeFireZone),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime11RescueZulag1),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime12RescueZulag2),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime13RescueZulag3),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime14RescueZulag4),
			new LeaderBoardData(App.DifficultyLevel.Easy, Category.ChapterTime15TheBoardroom),
            new LeaderBoardData(App.DifficultyLevel.Easy, Category.CompletionTimeDLC),
        },
        new LeaderBoardData[]//Normal
        {
            new LeaderBoardData(App.DifficultyLevel.Normal, Category.MudokonsRescued),
            new LeaderBoardData(App.DifficultyLevel.Normal, Category.CompletionTimeTotalChapterTimes),
            new LeaderBoardData(App.DifficultyLevel.Normal, Category.CompletionTime299Club),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime1RuptureFarms),
            new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime2StockyardEscape),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime3MonsaicLines),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime4Paramonia),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime5ParamonianTemple),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime6ParamonianNests),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime7Scrabania),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime8ScrabanianTemple),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime9ScrabanianNests),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime10FreeFireZone),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime11RescueZulag1),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime12RescueZulag2),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime13RescueZulag3),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime14RescueZulag4),
			new LeaderBoardData(App.DifficultyLevel.Normal, Category.ChapterTime15TheBoardroom),
            new LeaderBoardData(App.DifficultyLevel.Normal, Category.CompletionTimeDLC),
        },
        new LeaderBoardData[]//Hard
        {
            new LeaderBoardData(App.DifficultyLevel.Hard, Category.MudokonsRescued),
            new LeaderBoardData(App.DifficultyLevel.Hard, Category.CompletionTimeTotalChapterTimes),
            new LeaderBoardData(App.DifficultyLevel.Hard, Category.CompletionTime299Club),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime1RuptureFarms),
            new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime2StockyardEscape),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime3MonsaicLines),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime4Paramonia),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime5ParamonianTemple),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime6ParamonianNests),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime7Scrabania),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime8ScrabanianTemple),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime9ScrabanianNests),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime10FreeFireZone),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime11RescueZulag1),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime12RescueZulag2),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime13RescueZulag3),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime14RescueZulag4),
			new LeaderBoardData(App.DifficultyLevel.Hard, Category.ChapterTime15TheBoardroom),
            new LeaderBoardData(App.DifficultyLevel.Hard, Category.CompletionTimeDLC),
        }
    };

    #region Score Adding
    /// <summary>
    /// One ranked row as shown by LeaderBoardDataLine.SetText.
    /// </summary>
    public struct IndividualLeaderBoardDataLine
    {
        public int m_nRank;
        public string m_strName;
        public int m_nMudCount;
        public float m_fTime;

        public IndividualLeaderBoardDataLine(int nRank, string strName, int nMudCount, float fTime)
        {
            m_nRank = nRank;
            m_strName = strName;
            m_nMudCount = nMudCount;
            m_fTime = fTime;
        }
    };

    /// <summary>
    /// Nothing in this class adds lines, so GetLastLeaderboardData returns this same empty list.
    /// </summary>
    private static List<IndividualLeaderBoardDataLine> m_lastLeaderboardRequestList = new List<IndividualLeaderBoardDataLine>();

    /// <summary>
    /// Never changed in this class, so GetLastUserRankData returns 0.
    /// </summary>
    private static int m_userRank = 0;
    #endregion //Score Adding

    #region Testing Leaderboards
    /// <summary>
    /// Three rows of empty ulong lists that go through the stream after the record table; nothing
    /// else in this class reads or writes them.
    /// </summary>
    private static List<ulong>[][] testLeaderBoards = new List<ulong>[][]{
        new List<ulong>[]{
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
            new List<ulong>()
        },
        new List<ulong>[]{
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
            new List<ulong>()
        },
        new List<ulong>[]{
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
			new List<ulong>(),
            new List<ulong>()
        },
    };
    #endregion //Testing Leaderboards

    /// <summary>
    /// Required callback to transfer data out of callback functions.
    /// </summary>
    public delegate void OnDownloadedDelegate();
    static event OnDownloadedDelegate m_downloadedCallback = null;

    /// <summary>
    /// Order is fixed: queue, then every record row by row, then the test lists, and the stream
    /// must be read back in this same order, so changing the number of Category values or
    /// difficulty rows moves everything after the table.
    /// </summary>
    public static void IO()
    {
        App.SaveLoadSystem.IOBoardToPostList(ref m_lstLeaderboardScoresToUpload);
        for (int i = 0; i < m_aBestBoardData.Length; i++)
        {
            for (int j = 0; j < m_aBestBoardData[i].Length; j++)
            {
                // Elements are changed in place through the array index, since copying a struct
                // out would drop what IO reads into it.
                m_aBestBoardData[i][j].IO();
            }
        }
 
        for (int i = 0; i < testLeaderBoards.Length; i++)
		{
			for (int j = 0; j < testLeaderBoards[i].Length; j++)
			{
			    IOStream.IO(ref testLeaderBoards[i][j]);
			}
		}
    }

    #region SCORE UPLOADING

    /// <summary>
    /// Always reports a connection, and nothing in this class calls it.
    /// </summary>
    private static bool CanConnectToLeaderBoards()
    {
        return true;
    }

    public static void UploadToLeaderBoards()
    {
    }

    private static void UploadToIndividualBoard(App.DifficultyLevel eDifficulty, Category eBoard, ulong nScore)
    {
    }

    /// <summary>
    /// Reads the front queue entry, so the queue must not be empty. Mud and 299 Club boards take
    /// the best pair and other boards take the fastest pair; then only MudokonsRescued sends the
    /// mud count, and every other board sends a time. For example, a ChapterTime3MonsaicLines entry
    /// with fastest time 412.5 sends 412.5 under the id (int)Category.ChapterTime3MonsaicLines.
    /// </summary>
    private static void DoSingleLeaderboardUpload()
    {
        Debug.Log("DoSingleLeaderboardUpload");
        float fTime;
        int nMudCount;
		
        float fSpeedTime;
        int nSpeedMudCount;
		
        GetCurrentBestData(m_lstLeaderboardScoresToUpload[0].m_eBoard, m_lstLeaderboardScoresToUpload[0].m_eDifficulty, out fTime, out nMudCount, out fSpeedTime, out nSpeedMudCount);
		
        float fScore;
        int nScore;
        if (m_lstLeaderboardScoresToUpload[0].m_eBoard == Category.MudokonsRescued || m_lstLeaderboardScoresToUpload[0].m_eBoard == Category.CompletionTime299Club)
        {
            fScore = fTime;
            nScore = nMudCount;
        }
        else
        {
            fScore = fSpeedTime;
            nScore = nSpeedMudCount;
        }

        double score;

        if (m_lstLeaderboardScoresToUpload[0].m_eBoard == Category.MudokonsRescued)
        {
            score = nScore;
        }
        else
        {
            score = fScore;
        }

        // The Category integer is the board id passed to UpdateLeaderboard.
        int leaderBoard = (int)m_lstLeaderboardScoresToUpload[0].m_eBoard;

        MELNOVELSocial.getInstance().UpdateLeaderboard(leaderBoard, score);
    }

    public static void StartUploadToLeaderboards()
    {
        Debug.Log("StartUploadToLeaderboards");
        // An entry is removed only after its upload call returns, and the settings flag is set on
        // each pass so the shrinking queue is marked for saving; the loop ends with the queue
        // empty.
        while (m_lstLeaderboardScoresToUpload.Count > 0)
        {
            App.getInstance().m_bSerializeSettings = true;
            DoSingleLeaderboardUpload();
            m_lstLeaderboardScoresToUpload.RemoveAt(0);
        }
    }

    #endregion //SCORE UPLOADING

    #region SCORE DOWNLOADING

    /// <summary>
    /// No ranking service is reached from this build, so the download ends at once with no lines.
    /// </summary>
    public static void StartDownloadLeaderboardData(App.DifficultyLevel eDifficulty, Category eBoard, int startRank, int rankCount, bool bFriends, OnDownloadedDelegate callback)
    {
        callback();
    }

    /// <summary>
    /// Returns the stored list itself, not a copy, so every caller shares the same instance.
    /// </summary>
    public static List<IndividualLeaderBoardDataLine> GetLastLeaderboardData()
    {
        return m_lastLeaderboardRequestList;
    }

    /// <summary>
    /// Also calls back at once, so a rank read afterwards is still 0.
    /// </summary>
    public static void StartDownloadUserRankData(App.DifficultyLevel eDifficulty, Category eBoard, OnDownloadedDelegate callback)
    {
        callback();
    }

    public static int GetLastUserRankData()
    {
        return m_userRank;
    }

    #endregion //SCORE DOWNLOADING

    #region TRC FUNCTIONS

    /// <summary>
    /// These checks return fixed values, so callers always see no error, no age limit, no update
    /// and no sign-in.
    /// </summary>
    public static bool HasError()
    {
        return false;
    }

    public static bool IsAgeRestricted()
    {
        return false;
    }

    public static bool IsUpdateAvailable()
    {
        return false;
    }

    public static bool IsSignedIn()
    {
        return false;
    }

    public static void TrySignIn()
    {

    }
    #endregion //TRC FUNCTIONS

    #region Best Data Handling

    /// <summary>
    /// For MudokonsRescued and CompletionTime299Club more muds win, and equal muds with a lower
    /// time win; other boards win on a lower fast time, or on the same fast time with more fast
    /// muds. Example: a 299 Club record of 280 muds in 5000 s is replaced by 280 muds in 4800 s but
    /// not by 279 muds in 3000 s. Any win replaces all four stored values, including ones that are
    /// worse.
    /// </summary>
    public static void UpdateLeaderBoardHandler(Category eBoard, App.DifficultyLevel eDifficulty, float fTime, int nMudCount, float fFastTime, int nFastMudCount)
    {
        float fBestTime = maxSavableTime;
        int nBestMudCount = 0;
        float fBestFastTime = maxSavableTime;
        int nBestFastMudCount = 0;
        GetCurrentBestData(eBoard, App.getInstance().m_eDifficultyLevel, out fBestTime, out nBestMudCount, out fBestFastTime, out nBestFastMudCount);

        if (eBoard == Category.MudokonsRescued || eBoard == Category.CompletionTime299Club)
        {
            if (nMudCount > nBestMudCount)
            {
                SetCurrentBestData(eBoard, eDifficulty, fTime, nMudCount, fFastTime, nFastMudCount);
            }
            else if (nMudCount == nBestMudCount && fTime < fBestTime)
            {
                SetCurrentBestData(eBoard, eDifficulty, fTime, nMudCount, fFastTime, nFastMudCount);
            }
        }
        else if (fFastTime < fBestFastTime)
        {
            SetCurrentBestData(eBoard, eDifficulty, fTime, nMudCount, fFastTime, nFastMudCount);
        }
        else if (fFastTime == fBestFastTime && nFastMudCount > nBestFastMudCount)
        {
            SetCurrentBestData(eBoard, eDifficulty, fTime, nMudCount, fFastTime, nFastMudCount);
        }
    }

    /// <summary>
    /// Indexing needs valid enum values: Category.Last or an out-of-range difficulty lies past the
    /// table and throws IndexOutOfRangeException.
    /// </summary>
    private static void GetCurrentBestData(Category eBoard, App.DifficultyLevel eDifficulty, out float fBestTime, out int nBestMudCount, out float fFastestTime, out int nFastestMudCount)
    {
        fBestTime = m_aBestBoardData[(int)eDifficulty][(int)eBoard].m_fTime;
        nBestMudCount = m_aBestBoardData[(int)eDifficulty][(int)eBoard].m_nMudCount;
        fFastestTime = m_aBestBoardData[(int)eDifficulty][(int)eBoard].m_fFastestTime;
        nFastestMudCount = m_aBestBoardData[(int)eDifficulty][(int)eBoard].m_nFastestMudCount;
    }

    /// <summary>
    /// Writes all four values, queues the board for upload and marks settings for saving, so every
    /// new record is both sent and saved.
    /// </summary>
    private static void SetCurrentBestData(Category eBoard, App.DifficultyLevel eDifficulty, float fNewTime, int nNewMudCount, float fNewFastestTime, int nNewFastestMudCount)
    {
        m_aBestBoardData[(int)eDifficulty][(int)eBoard].m_fTime = fNewTime;
        m_aBestBoardData[(int)eDifficulty][(int)eBoard].m_nMudCount = nNewMudCount;
        m_aBestBoardData[(int)eDifficulty][(int)eBoard].m_fFastestTime = fNewFastestTime;
        m_aBestBoardData[(int)eDifficulty][(int)eBoard].m_nFastestMudCount = nNewFastestMudCount;
        AddBoardToPost(eBoard, eDifficulty);
        App.getInstance().m_bSerializeSettings = true;
    }

    /// <summary>
    /// A linear scan keeps at most one queue entry per board and difficulty; a repeat record adds
    /// nothing because the upload reads the current values.
    /// </summary>
    private static void AddBoardToPost(Category eBoard, App.DifficultyLevel eDifficulty)
    {
        for (int i = 0; i < m_lstLeaderboardScoresToUpload.Count; i++)
        {
            if (m_lstLeaderboardScoresToUpload[i].ContainsSameData(eBoard, eDifficulty))
            {
                return;
            }
        }
        m_lstLeaderboardScoresToUpload.Add(new LeaderboardScore(eBoard, eDifficulty));
    }

    #endregion //Best Data Handling

}

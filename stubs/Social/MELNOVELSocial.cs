// Stand-in for the platform social service wrapper MELNOVELSocial (leaderboard upload, sign-in): there is no service, so the player stays signed out unless a test calls StandInSetSignedIn.
using System.Collections.Generic;

public class MELNOVELSocial
{
	static MELNOVELSocial s_instance;

	/// <summary>
	/// Stand-in only: the last score posted to each leaderboard while signed in.
	/// </summary>
	public static readonly Dictionary<int, double> StandInLeaderboardScores = new Dictionary<int, double>();

	bool m_bSignedIn;

	public static MELNOVELSocial getInstance()
	{
		if (s_instance == null)
		{
			s_instance = new MELNOVELSocial();
		}
		return s_instance;
	}

	/// <summary>
	/// Stand-in only: signs the player in or out.
	/// </summary>
	public static void StandInSetSignedIn(bool bSignedIn)
	{
		getInstance().m_bSignedIn = bSignedIn;
	}

	public bool IsSignedIn()
	{
		return m_bSignedIn;
	}

	/// <summary>
	/// False, and nothing posted, while signed out.
	/// </summary>
	public bool UpdateLeaderboard(int nLeaderboard, double dScore)
	{
		if (!m_bSignedIn)
		{
			return false;
		}
		StandInLeaderboardScores[nLeaderboard] = dScore;
		return true;
	}
}

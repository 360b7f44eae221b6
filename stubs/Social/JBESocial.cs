// Stand-in for the platform social service wrapper JBESocial (achievements, leaderboard screens, sign-in): there is no service, so the player stays signed out unless a test calls StandInSetSignedIn.
using System.Collections.Generic;

public class JBESocial
{
	static JBESocial s_instance;

	/// <summary>
	/// Stand-in only: achievements unlocked while signed in, in order.
	/// </summary>
	public static readonly List<int> StandInUnlockedAchievements = new List<int>();

	bool m_bSignedIn;

	public static JBESocial getInstance()
	{
		if (s_instance == null)
		{
			s_instance = new JBESocial();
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
	/// The sign-in service can't be reached, so this leaves the player as they were.
	/// </summary>
	public void UserSignIn()
	{
	}

	/// <summary>
	/// The platform's own screens: nothing to show here.
	/// </summary>
	public void ShowAchievements()
	{
	}

	public void ShowLeaderboards()
	{
	}

	/// <summary>
	/// False, and nothing kept, while signed out.
	/// </summary>
	public bool UnlockAchievement(int nAchievement)
	{
		if (!m_bSignedIn)
		{
			return false;
		}
		if (!StandInUnlockedAchievements.Contains(nAchievement))
		{
			StandInUnlockedAchievements.Add(nAchievement);
		}
		return true;
	}
}

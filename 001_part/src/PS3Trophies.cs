/*
 * Connects the game to the Sony NP trophy plugin. AwardTrophy forwards an award request when
 * trophies are available, and the plugin later reports outcomes through static events that Awake
 * subscribes to. Award results, registration and errors all go to one handler that logs only the
 * message type. The info events read the plugin's cached game, group, trophy and progress data and
 * log it field by field. Every log line passes through PS3TrophyLog, whose body is empty, so none
 * of this text is kept.
 */
using System;
using Sony.NP;
using UnityEngine;

public class PS3Trophies : MonoBehaviour {
	void PS3TrophyLog( string s )
	{
	}

	/// <summary>
	/// The plugin's events are static, so these handlers receive results for awards requested from
	/// anywhere, not only those requested through this component.
	/// </summary>
	void Awake()
	{
		Sony.NP.Trophies.OnAlreadyAwardedTrophy += this.OnSomeEvent;
		Sony.NP.Trophies.OnAwardedTrophy += this.OnSomeEvent;
		Sony.NP.Trophies.OnAwardTrophyFailed += this.OnSomeEvent;
		Sony.NP.Trophies.OnGotGameInfo += this.OnTrophyGotGameInfo;
		Sony.NP.Trophies.OnGotGroupInfo += this.OnTrophyGotGroupInfo;
		Sony.NP.Trophies.OnGotProgress += this.OnTrophyGotProgress;
		Sony.NP.Trophies.OnGotTrophyInfo += this.OnTrophyGotTrophyInfo;
		Sony.NP.Trophies.OnPackageRegistered += this.OnSomeEvent;
		Sony.NP.Trophies.OnRegisterPackageFailed += this.OnSomeEvent;
		Sony.NP.Trophies.OnTrophyError += this.OnSomeEvent;
		Sony.NP.Trophies.OnUnlockedPlatinum += this.OnSomeEvent;
	}

	/// <summary>
	/// The index is passed to the plugin unchanged and nothing is returned. Whether the award
	/// succeeded is known only when OnAwardedTrophy, OnAlreadyAwardedTrophy or OnAwardTrophyFailed
	/// fires.
	/// </summary>
	public void AwardTrophy( int index )
	{
		PS3TrophyLog( "PS3Trophies AwardTrophy: " + index );

		// When the plugin reports trophies as unavailable, the request is dropped, not queued for
		// later.
		bool useTrophies = Sony.NP.Trophies.TrophiesAreAvailable;

		if ( useTrophies )
		{
			Sony.NP.Trophies.AwardTrophy( index );
		}
		else
		{
			PS3TrophyLog( "PS3Trophies not available" );
		}
	}

	void OnSomeEvent( Messages.PluginMessage msg )
	{
		PS3TrophyLog( "PS3Trophies Event: " + msg.type );
	}

	/// <summary>
	/// Each line calls GetCachedGameInfo again rather than keeping one result. The values come from
	/// the cache the plugin filled before raising the event.
	/// </summary>
	void OnTrophyGotGameInfo( Messages.PluginMessage msg )
	{
		PS3TrophyLog( "PS3Trophies Got Game Info!" );
		PS3TrophyLog( "title: " + Sony.NP.Trophies.GetCachedGameInfo().title );
		PS3TrophyLog( "desc: " + Sony.NP.Trophies.GetCachedGameInfo().description );
		PS3TrophyLog( "numTrophies: " + Sony.NP.Trophies.GetCachedGameInfo().numTrophies );
		PS3TrophyLog( "numGroups: " + Sony.NP.Trophies.GetCachedGameInfo().numGroups );
		PS3TrophyLog( "numBronze: " + Sony.NP.Trophies.GetCachedGameInfo().numBronze );
		PS3TrophyLog( "numSilver: " + Sony.NP.Trophies.GetCachedGameInfo().numSilver );
		PS3TrophyLog( "numGold: " + Sony.NP.Trophies.GetCachedGameInfo().numGold );
		PS3TrophyLog( "numPlatinum: " + Sony.NP.Trophies.GetCachedGameInfo().numPlatinum );
	}

	void OnTrophyGotGroupInfo( Messages.PluginMessage msg )
	{
		PS3TrophyLog( "PS3Trophies Got Group List!" );
		Trophies.GroupDetails[] groupDetails = Sony.NP.Trophies.GetCachedGroupDetails();
		Trophies.GroupData[] groupData = Sony.NP.Trophies.GetCachedGroupData();

		PS3TrophyLog( "Groups: " + groupDetails.Length );

		// groupData is read with the same index as groupDetails, so it must have at least as many
		// entries.
		for ( int loop = 0 ; loop < groupDetails.Length ; loop++ )
		{
			PS3TrophyLog( " " + loop + ": " + groupDetails[loop].groupId + ", " + groupDetails[loop].title + ", " + groupDetails[loop].description + ", " + groupDetails[loop].numTrophies + ", " + groupDetails[loop].numPlatinum + ", " + groupDetails[loop].numGold + ", " + groupDetails[loop].numSilver + ", " + groupDetails[loop].numBronze );
			PS3TrophyLog( " " + loop + ": " + groupData[loop].groupId + ", " + groupData[loop].unlockedTrophies + ", " + groupData[loop].unlockedPlatinum + ", " + groupData[loop].unlockedGold + ", " + groupData[loop].unlockedSilver + ", " + groupData[loop].unlockedBronze + ", " + groupData[loop].progressPercentage );
		}
	}

	void OnTrophyGotTrophyInfo( Messages.PluginMessage msg )
	{
		PS3TrophyLog( "PS3Trophies Got Trophy List!" );
		Trophies.TrophyDetails[] trophyDetails = Sony.NP.Trophies.GetCachedTrophyDetails();
		Trophies.TrophyData[] trophyData = Sony.NP.Trophies.GetCachedTrophyData();

		PS3TrophyLog( "Trophies: " + trophyDetails.Length );

		// Likewise, trophyDetails and trophyData are paired by position, so both arrays must list
		// trophies in the same order and trophyData must be at least as long.
		for ( int loop = 0 ; loop < trophyDetails.Length ; loop++ )
		{
			PS3TrophyLog( " " + loop + ": " + trophyDetails[loop].name + ", " + trophyDetails[loop].trophyId + ", " + trophyDetails[loop].trophyGrade + ", " + trophyDetails[loop].groupId + ", " + trophyDetails[loop].hidden + ", " + trophyData[loop].unlocked + ", " + trophyData[loop].timestamp );
		}
	}

	void OnTrophyGotProgress( Messages.PluginMessage msg )
	{
		PS3TrophyLog( "PS4Trophies Got Progress!" );
		// A single snapshot of the overall unlock counts and percentage, taken from the plugin's
		// cache.
		Trophies.TrophyProgress trophyProgress = Sony.NP.Trophies.GetCachedTrophyProgress();

		PS3TrophyLog( "progressPercentage: " + trophyProgress.progressPercentage );
		PS3TrophyLog( "unlockedTrophies: " + trophyProgress.unlockedTrophies );
		PS3TrophyLog( "unlockedPlatinum: " + trophyProgress.unlockedPlatinum );
		PS3TrophyLog( "unlockedGold: " + trophyProgress.unlockedGold );
		PS3TrophyLog( "unlockedSilver: " + trophyProgress.unlockedSilver );
		PS3TrophyLog( "unlockedBronze: " + trophyProgress.unlockedBronze );
	}
}

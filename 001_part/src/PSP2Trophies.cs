/*
 * Listens for Sony NP trophy events and logs the cached trophy data the plugin reports. It also
 * lets the game award a trophy by index. Awake wires the four info events (game, group, trophy
 * list, progress) to handlers that each read the plugin's matching cached data when the event
 * fires. Award outcomes, including failures, repeats and platinum unlocks, all go to one logging
 * handler. AwardTrophy forwards to the plugin only when trophies are available, and the result
 * comes back asynchronously through those events.
 */
using UnityEngine;

public class PSP2Trophies : MonoBehaviour
{
    void PSP2TrophyLog(string s)
    {
    }

    /// <summary>
    /// Awake
    /// </summary>
    void Awake()
    {
        // register events for trophies
		Sony.NP.Trophies.OnGotGameInfo += new Sony.NP.Messages.EventHandler(OnTrophyGotGameInfo);
		Sony.NP.Trophies.OnGotGroupInfo += new Sony.NP.Messages.EventHandler(OnTrophyGotGroupInfo);
		Sony.NP.Trophies.OnGotTrophyInfo += new Sony.NP.Messages.EventHandler(OnTrophyGotTrophyInfo);
		Sony.NP.Trophies.OnGotProgress += new Sony.NP.Messages.EventHandler(OnTrophyGotProgress);
		
		// Award success and every failure mode share OnSomeEvent, so this class passes no
		// per-award result on to the game.
		Sony.NP.Trophies.OnAwardedTrophy += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Sony.NP.Trophies.OnAwardTrophyFailed += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Sony.NP.Trophies.OnAlreadyAwardedTrophy += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Sony.NP.Trophies.OnUnlockedPlatinum += new Sony.NP.Messages.EventHandler(OnSomeEvent);
    }

    /// <summary>
    ///     Award a trophy
    /// </summary>
    /// <param name="index">Trophy index ( trophyid = index + 1 )</param>
    public void AwardTrophy(int index)
    {
        PSP2TrophyLog("PSP2 Trophies AwardTrophy: " + index);
        // When trophies are unavailable the award is dropped without retry, and the caller is not
        // told because the method returns void.
        bool bTrophies = Sony.NP.Trophies.TrophiesAreAvailable;
        if (bTrophies == true)
        {
            Sony.NP.Trophies.AwardTrophy(index);
        }
        else
        {
            PSP2TrophyLog("PSP2 Trophies not available");
        }
    }
	
	private void OnSomeEvent(Sony.NP.Messages.PluginMessage msg)
	{
        PSP2TrophyLog("PSP2 Trophies Event: " + msg.type);
	}
	
	void OnTrophyGotGameInfo(Sony.NP.Messages.PluginMessage msg)
	{
        PSP2TrophyLog( "PSP2 Trophies Got Game Info!" );
        
		// GetCachedGameInfo is called afresh for each field rather than kept in a local.
		PSP2TrophyLog( "title: " + Sony.NP.Trophies.GetCachedGameInfo().title );
		PSP2TrophyLog( "desc: " + Sony.NP.Trophies.GetCachedGameInfo().description  );
		PSP2TrophyLog( "numTrophies: " + Sony.NP.Trophies.GetCachedGameInfo().numTrophies );
		PSP2TrophyLog( "numGroups: " + Sony.NP.Trophies.GetCachedGameInfo().numGroups );
		PSP2TrophyLog( "numBronze: " + Sony.NP.Trophies.GetCachedGameInfo().numBronze );
		PSP2TrophyLog( "numSilver: " + Sony.NP.Trophies.GetCachedGameInfo().numSilver );
		PSP2TrophyLog( "numGold: " + Sony.NP.Trophies.GetCachedGameInfo().numGold );
		PSP2TrophyLog( "numPlatinum: " + Sony.NP.Trophies.GetCachedGameInfo().numPlatinum );
	}
	       
	void OnTrophyGotGroupInfo(Sony.NP.Messages.PluginMessage msg)
	{
        PSP2TrophyLog( "PSP2 Trophies Got Group List!" );
        
        Sony.NP.Trophies.GroupDetails[] groupDetails =  Sony.NP.Trophies.GetCachedGroupDetails( );
        // Group details and group data are read as two parallel arrays indexed together.
        Sony.NP.Trophies.GroupData[] groupData = Sony.NP.Trophies.GetCachedGroupData( );
        
		PSP2TrophyLog("Groups: " + groupDetails.Length);
        // The loop length comes from groupDetails only, so groupData must have at least as many
        // entries. A shorter array would throw IndexOutOfRangeException at groupData[i].
        for(int i = 0; i< groupDetails.Length; i++)
        {
            PSP2TrophyLog(" " + i + ": " 
						 + groupDetails[i].groupId + ", " 
						 + groupDetails[i].title + ", "
						 + groupDetails[i].description + ", "
						 + groupDetails[i].numTrophies + ", " 
						 + groupDetails[i].numPlatinum + ", "
						 + groupDetails[i].numGold + ", "
						 + groupDetails[i].numSilver + ", "
						 + groupDetails[i].numBronze );
						 
			PSP2TrophyLog(" " + i + ": "
						 + groupData[i].groupId + ", "
						 + groupData[i].unlockedTrophies + ", "
						 + groupData[i].unlockedPlatinum + ", "
						 + groupData[i].unlockedGold + ", "
						 + groupData[i].unlockedSilver + ", "
						 + groupData[i].unlockedBronze + ", "
						 + groupData[i].progressPercentage );
        }        
	}
	
	void OnTrophyGotTrophyInfo(Sony.NP.Messages.PluginMessage msg)
	{
        PSP2TrophyLog( "PSP2 Trophies Got Trophy List!" );
        
        Sony.NP.Trophies.TrophyDetails[] trophyDetails = Sony.NP.Trophies.GetCachedTrophyDetails( );
		Sony.NP.Trophies.TrophyData[] trophyData = Sony.NP.Trophies.GetCachedTrophyData();
        
        PSP2TrophyLog("Trophies: " + trophyDetails.Length );
        // The same precondition holds here: trophyData needs at least as many entries as
        // trophyDetails.
        for(int i = 0; i< trophyDetails.Length; i++)
        {
            PSP2TrophyLog(" " + i + ": "
						 + trophyDetails[i].name + ", " 
						 + trophyDetails[i].trophyId + ", "
						 + trophyDetails[i].trophyGrade + ", "
						 + trophyDetails[i].groupId + ", "
						 + trophyDetails[i].hidden + ", "
						 + trophyData[i].unlocked + ", "
						 + trophyData[i].timestamp );
						 
		}
	}
	
	void OnTrophyGotProgress(Sony.NP.Messages.PluginMessage msg)
	{
        PSP2TrophyLog("PS4Trophies Got Progress!");
        
        // Progress arrives as a single TrophyProgress value, logged field by field.
        Sony.NP.Trophies.TrophyProgress trophyProgress = Sony.NP.Trophies.GetCachedTrophyProgress();
        PSP2TrophyLog("progressPercentage: " + trophyProgress.progressPercentage);
        PSP2TrophyLog("unlockedTrophies: " + trophyProgress.unlockedTrophies);
        PSP2TrophyLog("unlockedPlatinum: " + trophyProgress.unlockedPlatinum);
        PSP2TrophyLog("unlockedGold: " + trophyProgress.unlockedGold);
        PSP2TrophyLog("unlockedSilver: " + trophyProgress.unlockedSilver);
        PSP2TrophyLog("unlockedBronze: " + trophyProgress.unlockedBronze);        
	}
}

using UnityEngine;

public class PSP2NP : MonoBehaviour
{
    public PSP2Trophies trophies = null;

    void PSP2NPLog(string s)
    {
    }

    void Awake()
    {
        Sony.NP.Main.OnNPInitialized += new Sony.NP.Messages.EventHandler(OnNPInitialized);

#if UNITY_PSP2
        PSP2NPLog("PSP2NP Initializing NP");
        Sony.NP.Main.enableInternalLogging = true;
        Sony.NP.Main.OnLog += new Sony.NP.Messages.EventHandler(OnLog);
        Sony.NP.Main.OnLogWarning += new Sony.NP.Messages.EventHandler(OnLogWarning);
        Sony.NP.Main.OnLogError += new Sony.NP.Messages.EventHandler(OnLogError);

		int flags = Sony.NP.Main.kNpToolkitCreate_CacheTrophyIcons;

        Sony.NP.Main.Initialize(flags);
#endif

        Sony.NP.System.OnSysEvent += new Sony.NP.Messages.EventHandler(OnSomeEvent);
        Sony.NP.System.OnSysResume += new Sony.NP.Messages.EventHandler(OnSomeEvent);
        Sony.NP.System.OnConnectionUp += new Sony.NP.Messages.EventHandler(OnSomeEvent);
        Sony.NP.System.OnConnectionDown += new Sony.NP.Messages.EventHandler(OnSomeEvent);
        Sony.NP.System.OnSysNpMessageArrived += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		
#if UNITY_PSP2
		Sony.NP.Messaging.OnSessionInviteMessageRetrieved += new Sony.NP.Messages.EventHandler(OnMessagingSessionInviteRetrieved);
#endif
		
		
#if UNITY_PSP2
        Sony.NP.User.OnSignedIn += new Sony.NP.Messages.EventHandler(OnSignedIn);
        Sony.NP.User.OnSignedOut += new Sony.NP.Messages.EventHandler(OnSomeEvent);
        Sony.NP.User.OnSignInError += new Sony.NP.Messages.EventHandler(OnSignInError);
		
		// Create the trophies system
		trophies = gameObject.AddComponent<PSP2Trophies>();
#endif
    }

    void Update()
    {
        Sony.NP.Main.Update();
    }

    private void OnNPInitialized(Sony.NP.Messages.PluginMessage msg)
    {
		// Title ID 1
		byte[] npToolkitWithICONSNPCOMMUNICATIONIDandSceNpIDlong1624 = { 0x00 /* NP_TOOLKIT_CONFIGURATION_PLACEHOLDER */ };
		byte[] npCommunicationIdData1366 = { 0x00 /* NP_COMMUNICATION_ID_PLACEHOLDER */ };
    }

    private System.Collections.IEnumerator WaitForNpSystemToInitialize()
    {
        yield return new WaitForSeconds(10);
    }
	
	void OnLog( Sony.NP.Messages.PluginMessage msg )
	{
		PSP2NPLog( msg.Text );
	}

    void OnLogWarning( Sony.NP.Messages.PluginMessage msg)
	{
		PSP2NPLog( "PSP2NP WARNING: " + msg.Text );		
	}
	
    void OnLogError( Sony.NP.Messages.PluginMessage msg)
	{
		PSP2NPLog( "PSP2NP ERROR: " + msg.Text );
	}
	
	void OnSignedIn(Sony.NP.Messages.PluginMessage msg)
	{
		PSP2NPLog("PSP2NP Signed In");
		CheckLeaderboardSignIn();
	}

	void OnSomeEvent(Sony.NP.Messages.PluginMessage msg)
	{
		PSP2NPLog("PSP2NP Event: " + msg.type);
	}

	void OnSignInError(Sony.NP.Messages.PluginMessage msg)
	{
		Sony.NP.ResultCode error = new Sony.NP.ResultCode();
		Sony.NP.User.GetLastSignInError( out error);
		
		PSP2NPLog(error.className + ": " + error.lastError + ", sce error 0x" + error.lastErrorSCE.ToString("X8"));
		CheckLeaderboardSignIn();
	}
	
	void CheckLeaderboardSignIn()
	{
	}

    void OnMessagingSessionInviteRetrieved(Sony.NP.Messages.PluginMessage msg)
    {
        PSP2NPLog("PS3NP OnMessagingSessionInviteRetrieved: " + msg.type);
    }
	
	void OnServerInitialized(NetworkPlayer player)
	{
        PSP2NPLog(" Network.isServer: " + Network.isServer);
        PSP2NPLog(" Network.isClient: " + Network.isClient);
        PSP2NPLog(" Network.peerType: " + Network.peerType);		
	}

    void OnPlayerConnected(NetworkPlayer player)
    {
        PSP2NPLog("PS4NP Player connected from " + player.ipAddress + ":" + player.port);
    }

    void OnPlayerDisconnected(NetworkPlayer player)
    {
        PSP2NPLog("PS4NP Player disconnected " + player);
    }

    void OnConnectedToServer()
    {
        PSP2NPLog("PSP2NP Connected to server...");

        PSP2NPLog(" Network.isServer: " + Network.isServer);
        PSP2NPLog(" Network.isClient: " + Network.isClient);
        PSP2NPLog(" Network.peerType: " + Network.peerType);
    }

    void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        PSP2NPLog("PSP2NP Disconnected from server " + info);
    }

    void OnFailedToConnect(NetworkConnectionError error)
    {
        PSP2NPLog("PSP2NP Could not connect to server: " + error);
    }	
}

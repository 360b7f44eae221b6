/*
 * Starts the Sony NP toolkit and keeps it updated. Awake subscribes the initialization and log
 * handlers, initializes the toolkit with trophy icon caching, then subscribes system, messaging
 * and user events, and adds a PS3Trophies component to the same GameObject. Update calls
 * Main.Update every frame. Most handlers only log through PS3NPLog. Both sign-in success and
 * sign-in failure lead to CheckLeaderboardSignIn. The Unity networking messages at the end also
 * only log.
 */
using UnityEngine;
using Sony.NP;

/// <summary>
/// Manage NP sign in and basic NP features
/// </summary>
public class PS3NP : MonoBehaviour
{
	#region Public

	/// <summary>
	/// Trophy widget
	/// </summary>
	public PS3Trophies trophies;

	#endregion
	
	#region Private interface
	void PS3NPLog(string s)
	{
	}
	
	void Awake ()
	{
		// Assign event handlers
		Main.OnNPInitialized                    += new Sony.NP.Messages.EventHandler(OnNPInitialized);

		// Initialize NP toolkit
		PS3NPLog("PS3NP Initializing NP");
		// The log handlers are attached before Initialize, so any log message raised during
		// initialization can reach them.
		Main.enableInternalLogging = true;
		Main.OnLog                              += new Sony.NP.Messages.EventHandler(OnLog);
		Main.OnLogWarning                       += new Sony.NP.Messages.EventHandler(OnLogWarning);
		Main.OnLogError                         += new Sony.NP.Messages.EventHandler(OnLogError);
		// Trophy icon caching is the only creation flag passed to Initialize.
		int config = 
			Sony.NP.Main.kNpToolkitCreate_CacheTrophyIcons; 
		Main.Initialize(config);

		// Register remaining event handlers
		Sony.NP.System.OnSysEvent               += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Sony.NP.System.OnSysResume              += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Sony.NP.System.OnConnectionUp           += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Sony.NP.System.OnConnectionDown         += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Sony.NP.System.OnSysNpMessageArrived    += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		Messaging.OnSessionInviteMessageRetrieved      += new Sony.NP.Messages.EventHandler(OnMessagingSessionInviteRetrieved);
		User.OnSignedIn                         += new Sony.NP.Messages.EventHandler(OnSignedIn);
		User.OnSignedOut                        += new Sony.NP.Messages.EventHandler(OnSomeEvent);
		User.OnSignInError                      += new Sony.NP.Messages.EventHandler(OnSignInError);

		// This overwrites the public field, so any reference assigned in the inspector is replaced
		// by a new component on this GameObject.
		trophies = gameObject.AddComponent<PS3Trophies>();
		
	} 
	
	void Update ()
	{
		// Update NP Toolkit 2
		Main.Update();
	}

	void OnNPInitialized(Sony.NP.Messages.PluginMessage msg)
	{
		PS3NPLog("PS3NP Begin sign in");
	}

	void OnLog(Sony.NP.Messages.PluginMessage msg)
	{
		PS3NPLog(msg.Text);
	}

	void OnLogWarning(Sony.NP.Messages.PluginMessage msg)
	{
		PS3NPLog("PS3NP WARNING: " + msg.Text);
	}

	void OnLogError(Sony.NP.Messages.PluginMessage msg)
	{
		PS3NPLog("PS3NP ERROR: " + msg.Text);
	}
	
	void OnSignedIn(Sony.NP.Messages.PluginMessage msg)
	{
		PS3NPLog("PS3NP Signed In");
		CheckLeaderboardSignIn();
	}
	
	void OnSomeEvent(Sony.NP.Messages.PluginMessage msg)
	{
		PS3NPLog("PS3NP Event: " + msg.type);
	}
	
	void OnSignInError(Sony.NP.Messages.PluginMessage msg)
	{
		Sony.NP.ResultCode data = new Sony.NP.ResultCode();
		// GetLastSignInError fills data through its out parameter; the new instance is only an
		// initial value.
		User.GetLastSignInError(out data);
		PS3NPLog(data.className + ": " +  data.lastError + ", sce error 0x" +  data.lastErrorSCE.ToString("X8"));


		// Called on failure as well as from OnSignedIn, so both sign-in outcomes go through the
		// same follow-up.
		CheckLeaderboardSignIn();
	}
	
	void CheckLeaderboardSignIn()
	{
	}

	void OnMessagingSessionInviteRetrieved(Sony.NP.Messages.PluginMessage msg)
	{
		PS3NPLog("PS3NP OnMessagingSessionInviteRetrieved: " + msg.type);
	}
	
	/// <summary>
	/// These methods are Unity's legacy networking messages, which Unity calls by name on
	/// MonoBehaviours of the object.
	/// </summary>
	void OnServerInitialized(NetworkPlayer player)
    {
		PS3NPLog(" Network.isServer: " + Network.isServer);
		PS3NPLog(" Network.isClient: " + Network.isClient);
		PS3NPLog(" Network.peerType: " + Network.peerType);
    }
	
    void OnPlayerConnected(NetworkPlayer player) {
        PS3NPLog("PS4NP Player connected from " + player.ipAddress +":" + player.port);
    }

    void OnPlayerDisconnected(NetworkPlayer player) {
        PS3NPLog("PS4NP Player disconnected " + player);
    }

    void OnConnectedToServer() {
        PS3NPLog("PS4NP Connected to server...");
    	PS3NPLog(" Network.isServer: " + Network.isServer);
		PS3NPLog(" Network.isClient: " + Network.isClient);
		PS3NPLog(" Network.peerType: " + Network.peerType);
    }

    void OnDisconnectedFromServer(NetworkDisconnection info) {
        PS3NPLog("PS3NP Disconnected from server " + info);
    }

    void OnFailedToConnect(NetworkConnectionError error) {
        PS3NPLog("PS3NP Could not connect to server: " + error);
    }
	
	#endregion
}

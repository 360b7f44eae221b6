/*
 * Drives an interactive directory object through a state machine. Activation fades a vignette on
 * Abe's camera, centred on a shockwave emitter. The DirectoryType then picks what follows: playing
 * a chime-bell tune, whistling a native password, switching straight off, or blending across to a
 * separate directory camera that shows info panels, a computer screen or a native map. For the
 * screen types, the overlay material's alpha and two DirectoryFadeEffect components cross-fade
 * between the cameras while the app camera is switched and gameplay is paused; the reverse chain
 * restores both before the fade-out to Idle. DirectoryObjectState saves the in-use and
 * tune-completed flags, and restoring a directory that was in use sends it back to Idle with Abe's
 * camera and gameplay restored.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu ("Scripts/Mechanical/DirectoryStoryStone/DirectoryStoryStone")]
public class DirectoryStoryStone : JAWStateMachine
{
	/// <summary>
	/// Save data for one directory. IO handles a version number, then the two flags, then the base
	/// state, so reading and writing must keep this order.
	/// </summary>
	public class DirectoryObjectState : StateMachineObjectState
	{
		const int nVersion = 0;
		public bool m_bSavedInUse;
		public bool m_bSavedTuneCompleted;
		
		public DirectoryObjectState() { }
		/// <summary>
		/// Copy constructor used by Clone, so a snapshot keeps its own flag values.
		/// </summary>
		public DirectoryObjectState(DirectoryObjectState state) : base(state)
		{
			m_bSavedInUse = state.m_bSavedInUse;
			m_bSavedTuneCompleted = state.m_bSavedTuneCompleted;
		}
		
		public override ScriptedObjectState Clone()
		{
			return new DirectoryObjectState(this);
		}
		
		public override void IO()
		{
			int nIOVersion = nVersion;
			IOStream.IO(ref nIOVersion);
			IOStream.IO(ref m_bSavedInUse);
			IOStream.IO(ref m_bSavedTuneCompleted);
			
			base.IO();
		}
		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.DirectoryObjectState;
		}
	}
	
	/// <summary>
	/// Chooses the behaviour in Start, InUseExecute and the sound choices. Unity stores serialized
	/// enum fields as their integer value, so reordering these entries changes the type that
	/// existing scene objects get.
	/// </summary>
	public enum DirectoryType
	{
		Password_ChimeBells,
		Password_Native,
		InfoStone,
		InfoComputer,
		PowerDown,
		NativeMap,
		LastMudokon,
	}
	
	#region private variables
	/// <summary>
	/// Taken from the info panel, computer panel or native map in Start. It stays null for the
	/// other types, and the render texture helpers then do nothing.
	/// </summary>
	private DirectoryRenderTextureManger m_cRenderTextureManager;
	
	//camera info
	private Abe m_abe;
	/// <summary>
	/// Shockwave emitter position in normalized screen units (0 to 1 on each axis). ActivateExecute
	/// computes it each frame, and infoTextBlendInEnter reuses it to centre the panel vignette.
	/// </summary>
	private Vector2 m_abeScreenPos;
	/// <summary>
	/// Added to Abe's camera in ActivateEnter, faded up there and faded down in DeactivateExecute.
	/// </summary>
	private DirectoryFadeEffect m_camVig;
	/// <summary>
	/// Added to the directory camera in infoTextBlendInEnter and used only by the text blend
	/// states.
	/// </summary>
	private DirectoryFadeEffect m_camVigPanel;
	private Camera m_abeCam;
	private Camera m_dirCam;
	/// <summary>
	/// 1-based index of the shown panel. It stays within 1..m_iNumPanels for info stones and is 1
	/// or 2 for computers; ActivateEnter resets it to 1 when an info panel exists.
	/// </summary>
	private int m_iCurrentPanel = 1;
	public Transform m_overlay;
	private Material m_overlayMaterial;
	/// <summary>
	/// Distance ahead of the directory camera where the overlay sits. Start replaces it with that
	/// camera's near clip plane plus 0.1, so the quad lies just past the plane.
	/// </summary>
	private float m_dirCamOffset = 0.15f;
	/// <summary>
	/// Same for Abe's camera. For example, a near plane of 0.3 places the overlay 0.4 units ahead.
	/// </summary>
	private float m_abeCamOffset = 0.3f;
	
	//directory panel info
	private directoryPanelController m_directoryPanel;
	public DirectoryComputerPanelController m_directoryPanelComputer;
	public int m_iNumPanels;
	public bool m_bWindowedScreens = false;
	public GameObject m_cWindow1Object;
	public GameObject m_cWindow2Object;
	
	// tune/game timing
	private int m_tuneSequencePosition;
	/// <summary>
	/// A new timer is fetched for every beat, and the chime state only reads the latest one.
	/// </summary>
	private Timer m_playTuneTimer;
	/// <summary>
	/// Set once a chime tune has played to its end. It is saved and restored, and it is checked on
	/// leaving the chime state to raise the password event.
	/// </summary>
	private bool m_bTuneCompleted;
	public float m_whistleDelay = 1f;
	
	// say sequence timing
	private Timer m_saySequenceTimer;
	/// <summary>
	/// Index of the next password character. SaySequenceNext reads it before
	/// PasswordNativePlayExecute increments it.
	/// </summary>
	private int m_saySequencePosition;
	
	// whistling particles
	public GameObject m_cWhistle1Particle;
	public GameObject m_cWhistle2Particle;
	public Transform m_cParticleSpawnPoint;
	#endregion
	
	#region designer serialized variables
	[SerializeField] private Transform m_cMatchTargetPositionLeft;
	/// <summary>
	/// Falls back to this object's own transform when no target is assigned; the right-hand target
	/// below does the same.
	/// </summary>
	public Transform MatchTargetPositionLeft { get { return m_cMatchTargetPositionLeft ? m_cMatchTargetPositionLeft : transform; } set { m_cMatchTargetPositionLeft = value; } }
	
	[SerializeField] private Transform m_cMatchTargetPositionRight;
	public Transform MatchTargetPositionRight { get { return m_cMatchTargetPositionRight ? m_cMatchTargetPositionRight : transform; } set { m_cMatchTargetPositionRight = value; } }
	
	[SerializeField] private DirectoryType m_iDirectoryType;
	public DirectoryType DirectoryTypeValue { get { return m_iDirectoryType; } set { m_iDirectoryType = value; } }
	
	[SerializeField] private ChimeBells m_ChimeBell;
	public ChimeBells ChimeBell { get { return m_ChimeBell; } set { m_ChimeBell = value; } }
	
	[SerializeField] private MudokonNative m_Native;
	public MudokonNative Native { get { return m_Native; } set { m_Native = value; } }
	
	[SerializeField] private float m_fFadeTime;
	public float FadeTime { get { return m_fFadeTime; } set { m_fFadeTime = value; } }
	
	[SerializeField] private float m_fIntensity = 50.0f;
	public float VignetteIntensity { get { return m_fIntensity; } set { m_fIntensity = value; } }
	
	/// <summary>
	/// True from DirectoryStoryStoneActivate until DeactivateExit or a restore. It is saved so that
	/// a load taken mid-use can undo the camera switch and the pause.
	/// </summary>
	[SerializeField] private bool m_bInUse;
	public bool InUse { get { return m_bInUse; } set { m_bInUse = value; } }
	
	[SerializeField] private Transform m_tInfoPanel;
	public Transform InfoPanel { get { return(m_tInfoPanel); } set { m_tInfoPanel = value; } }
	
	[SerializeField] private float m_fBlendTime;
	public float BlendTime { get { return(m_fBlendTime); } set { m_fBlendTime = value; } }
	
	[SerializeField] private float m_fTextBlendTime;
	public float TextBlendTime { get { return m_fTextBlendTime; } set { m_fTextBlendTime = value; } }
	
	[SerializeField] private float m_fCameraZoom;
	public float CameraZoom { get { return m_fCameraZoom; } set { m_fCameraZoom = value; } }
	
	[SerializeField] private float m_fCameraZoomTime;
	public float CameraZoomTime { get { return m_fCameraZoomTime; } set { m_fCameraZoomTime = value; } }
	
	[SerializeField] private float m_fCameraZoomHeight = 1.5f;
	public float CameraZoomHeight { get { return m_fCameraZoomHeight; } set { m_fCameraZoomHeight = value; } }
	
	[SerializeField] private float m_fCameraZoomOffset = 1.0f;
	public float CameraZoomOffset { get { return m_fCameraZoomOffset; } set { m_fCameraZoomOffset = value; } }
	
	public NativeMapController m_cNativeMap;
	
	#endregion
	
	//timers for sequence handling
	Timer m_FadeInTimer;
	/// <summary>
	/// Timers for the Abe-camera vignette. Each is fetched on state entry and removed when its fade
	/// completes.
	/// </summary>
	Timer m_FadeOutTimer;
	
	//debounce for input
	bool deBounce = false;
	/// <summary>
	/// deBounce limits one navigation press to one page change until the input is released.
	/// pageTurn records that a left/right transition began, so the stop sound plays once the panel
	/// settles.
	/// </summary>
	bool pageTurn = false;
	
	/// <summary>
	/// m_blendInTimer times both the info blend in and the info blend out.
	/// </summary>
	Timer m_blendInTimer;
	Timer m_blendOutTimer;
	
	Timer m_textBlendInTimer;
	Timer m_textBlendOutTimer;
	
	/// <summary>
	/// Registry of live directories: Awake adds each instance and OnDestroy removes it.
	/// </summary>
	public static List< DirectoryStoryStone > m_lstDirectoryStoryStone = new List< DirectoryStoryStone >( 8 );
	
	public void Awake()
	{
		m_lstDirectoryStoryStone.Add( this );
		
		base.Awake();
	}
	
	void OnDestroy()
	{
		m_lstDirectoryStoryStone.Remove( this );
		
   		base.OnDestroy();
	}
	
   	///////////////////////////////////////////////////////////////////////////
   	//
	// Start
	//
	///////////////////////////////////////////////////////////////////////////
	public override void Start()
	{
		// declare state machine
		Dictionary<SMStates, JAWState> smStates = new Dictionary<SMStates, JAWState>(MyStateMachineComparer.Instance);
			// Every state this class passes to SetState is registered here. Init starts in
			// DirectoryIdle, so nothing happens until DirectoryStoryStoneActivate is called.
			smStates.Add (SMStates.DirectoryIdle, new JAWState(IdleEnter, IdleExecute, IdleExit));
		   	smStates.Add (SMStates.DirectoryActivate, new JAWState(ActivateEnter, ActivateExecute, ActivateExit));
		   	smStates.Add (SMStates.DirectoryInfoBlendIn, new JAWState(infoBlendInEnter, infoBlendInExecute, infoBlendInExit));
		   	smStates.Add (SMStates.DirectoryTextBlendIn, new JAWState(infoTextBlendInEnter, infoTextBlendInExecute, infoTextBlendInExit));
		   	smStates.Add (SMStates.DirectoryInUse, new JAWState(InUseEnter, InUseExecute, InUseExit));
		   	smStates.Add (SMStates.DirectoryChimeBellsPlay, new JAWState(PasswordChimeBellsPlayEnter, PasswordChimeBellsPlayExecute, PasswordChimeBellsPlayExit));
		   	smStates.Add (SMStates.DirectoryNativePasswordPlay, new JAWState(PasswordNativePlayEnter, PasswordNativePlayExecute, PasswordNativePlayExit));
		   	smStates.Add (SMStates.DirectoryTextBlendOut, new JAWState(infoTextBlendOutEnter, infoTextBlendOutExecute, infoTextBlendOutExit));
		   	smStates.Add (SMStates.DirectoryInfoBlendOut, new JAWState(infoBlendOutEnter, infoBlendOutExecute, infoBlendOutExit));
			smStates.Add (SMStates.DirectoryDeactivate, new JAWState(DeactivateEnter, DeactivateExecute, DeactivateExit));
		Init(smStates, SMStates.DirectoryIdle);
	
		// Abe's camera and its overlay offset are set for every type, because activation always
		// fades on that camera.
		m_abeCam = App.getInstance().m_AbeCam.cCamera;
		m_abe = App.getInstance().m_Abe;
		m_abeCamOffset = m_abeCam.nearClipPlane + 0.1f;
		
		// Only the three screen types get a directory camera and overlay setup. The password and
		// power-down types leave m_dirCam, m_overlayMaterial and m_cRenderTextureManager null.
		switch(m_iDirectoryType)
		{
			case DirectoryType.InfoStone:
			{
				//get render texture manager if any
				m_cRenderTextureManager = m_tInfoPanel.GetComponent<DirectoryRenderTextureManger>();
				
				//get the camera
				m_dirCam = m_tInfoPanel.camera;
				m_dirCamOffset = m_dirCam.nearClipPlane + 0.1f;
				
				//get the panel controller
				if(m_iDirectoryType == DirectoryType.InfoStone)
				{
					// The panel controller is looked up under the directory camera and initialised
					// with the windowed-screen setting and the two window objects.
					m_directoryPanel = m_dirCam.GetComponentInChildren<directoryPanelController>();
					m_directoryPanel.Init(m_bWindowedScreens, m_cWindow1Object, m_cWindow2Object);
				}
				
				//activate overlay only for info directories
				if(m_overlay != null)
				{
					m_overlay.gameObject.SetActive(true);
					// Reading renderer.material gives this renderer its own material instance, so
					// the alpha changes made here and in the blend states affect only this
					// overlay.
					m_overlayMaterial = m_overlay.renderer.material;
					
					//reset alpha to 0 so overlay is hidden
					Color overlayColor = m_overlayMaterial.color;;
					overlayColor.a = 0;
					m_overlayMaterial.color = overlayColor;
				}
				break;
			}
			case DirectoryType.InfoComputer:
			{
				// Unity's object-to-bool conversion makes this an assigned-and-alive check.
				// Without a computer panel, the camera and render texture manager stay null.
				if(m_directoryPanelComputer == true)
				{
					//get render texture manager if any
					m_cRenderTextureManager = m_directoryPanelComputer.GetComponent<DirectoryRenderTextureManger>();
					
					//get the camera
					m_dirCam = m_directoryPanelComputer.m_cCamera;
					// As with the info stone, the overlay offset sits just beyond the near plane.
					// m_tInfoPanel is then pointed at the computer panel, so the shared
					// m_tInfoPanel null checks in the blend states also pass for computers.
					m_dirCamOffset = m_dirCam.nearClipPlane + 0.1f;
					
					//set panel from computer type
					m_tInfoPanel = m_directoryPanelComputer.transform;
				}
				
				//activate overlay only for info directories
				if(m_overlay != null)
				{
					m_overlay.gameObject.SetActive(true);
					m_overlayMaterial = m_overlay.renderer.material;
					
					//reset alpha to 0 so overlay is hidden
					Color overlayColor = m_overlayMaterial.color;;
					overlayColor.a = 0;
					m_overlayMaterial.color = overlayColor;
				}
				break;
			}
			case DirectoryType.NativeMap:
			{
				//get render texture manager if any
				m_cRenderTextureManager = m_cNativeMap.GetComponent<DirectoryRenderTextureManger>();
				
				//get the camera
				m_dirCam = m_cNativeMap.m_cCamera;
				// The native map has no m_tInfoPanel; the blend states accept m_cNativeMap in its
				// place.
				m_dirCamOffset = m_dirCam.nearClipPlane + 0.1f;
				
				//activate overlay only for info directories
				if(m_overlay != null)
				{
					m_overlay.gameObject.SetActive(true);
					m_overlayMaterial = m_overlay.renderer.material;
					
					//reset alpha to 0 so overlay is hidden
					Color overlayColor = m_overlayMaterial.color;;
					overlayColor.a = 0;
					m_overlayMaterial.color = overlayColor;
				}
				break;
			}
		}
		
		// The directory always starts out not in use, whatever value was serialized.
		m_bInUse = false;
		
		base.Start();
	}
	
	
	//functions to control rendertextures
	void InitDirectoryRenderTextures()
	{
		if(m_cRenderTextureManager != null)
		{
			m_cRenderTextureManager.EnableAllRenderTextures();
		}
	}
	void UnInitDirectoryRenderTextures()
	{
		if(m_cRenderTextureManager != null)
		{
			m_cRenderTextureManager.DisableAllRenderTextures();
		}
	}
	
	
	/// <summary>
	/// Returns the directory to Idle. Both vignettes are zeroed and flagged finished, the overlay
	/// is reparented to the directory camera and hidden, and a native map's screen is reset.
	/// RestoreState calls this only after it has restored Abe's camera and unpaused.
	/// </summary>
	public void ResetDirectory()
	{
		if(m_camVig != null)
		{
			m_camVig.intensity = 0;
			m_camVig.m_bHasFinished = true;
		}
		
		if(m_camVigPanel != null)
		{
			m_camVigPanel.intensity = 0;
			m_camVigPanel.m_bHasFinished = true;
		}
		
		//reset directory camera positions
		if(m_dirCam != null && m_overlay != null)
		{
			// Puts the overlay back in front of the directory camera along its forward direction,
			// the same spot infoTextBlendInEnter uses.
			Vector3 camOffsetPos = m_dirCam.transform.position;
			camOffsetPos += m_dirCam.transform.forward * m_dirCamOffset;
			
			//reset overlay position
			m_overlay.transform.position = camOffsetPos;	
			m_overlay.transform.rotation = m_dirCam.transform.rotation;
			m_overlay.transform.parent = m_dirCam.transform;
		}
		
		if(m_overlayMaterial != null)
		{
			//reset alpha to 0 so overlay is hidden
			Color overlayColor = m_overlayMaterial.color;;
			overlayColor.a = 0;
			m_overlayMaterial.color = overlayColor;
		}
		
		ReInitStateMachine(SMStates.DirectoryIdle);
		
		if(m_iDirectoryType == DirectoryType.NativeMap)
		{
			m_cNativeMap.ResetMapScreen(true);
		}
	}
	
	/// <summary>
	/// Creates the save object on first use, copies the two flags, then lets the base class store
	/// its data. It always reports success.
	/// </summary>
	public override bool StoreState ()
	{
		if(ObjectState == null)
			ObjectState = new DirectoryObjectState();
		
		DirectoryObjectState state = ObjectState as DirectoryObjectState;
		
		state.m_bSavedInUse          = m_bInUse;
		state.m_bSavedTuneCompleted  = m_bTuneCompleted;
		
		base.StoreState();
			
		return true;
	}
	
	public override void RestoreState (bool bForceRestore = false)
	{		
		// An object that resets on level load keeps its fresh state unless the restore is forced.
		if(!bForceRestore && WillResetOnLevelLoad())
			return;
		
		DirectoryObjectState state = ObjectState as DirectoryObjectState;
		
		// The base state is restored before the flags. The state object is cast to
		// DirectoryObjectState, so it must have come from StoreState.
		base.RestoreState(false);
		
		m_bTuneCompleted = state.m_bSavedTuneCompleted;
		
		// A directory that was in use, either now or when saved, is not resumed. The Abe camera
		// and gameplay are restored, and the directory returns to Idle.
		if(InUse || state.m_bSavedInUse)
		{
			App.getInstance().SetCamera(m_abeCam);
			App.getInstance().UnPauseGamePlay(true);
			
			ResetDirectory();
			
			InUse = false;
		}
	}
	
	/// <summary>
	/// Updating the saved state is the same as storing it.
	/// </summary>
	public override bool UpdateState ()
	{
		return StoreState ();
	}
	
	
	#region STATE_PasswordChimeBellsPlay
	/// <summary>
	/// Starting the timer with zero makes the first Execute call fire the first beat at once.
	/// </summary>
	void PasswordChimeBellsPlayEnter()
	{
		m_tuneSequencePosition = 0;
		
		m_playTuneTimer = TimerManager.GetTimer();
		m_playTuneTimer.Start(0);					// immediately play first bell
	}
	
	void PasswordChimeBellsPlayExecute()
	{
		if( m_playTuneTimer != null && m_playTuneTimer.State == Timer.TimerState.Expired )
		{	
			m_playTuneTimer.Reset();
			PlayTuneNextBeat();
		}
	}
	
	void PasswordChimeBellsPlayExit()
	{
		// m_bTuneCompleted stays true once set (only a restore can change it), so later plays of
		// the tune also raise the password event.
		if(m_ChimeBell && m_bTuneCompleted)
			ScriptedInputEvent( ScriptedEvent.ScriptedEventMethod.PasswordDirectoryActivated, ScriptedEvent.ScriptedEventMask.Abe );
	}
	
	/// <summary>
	/// Runs once per beat. Each call first strikes the bell at the previous position, then either
	/// finishes or advances and waits beatDelay. Tune characters are digits, with '1' mapping to
	/// bell 0. For the tune "12": the first call strikes nothing and moves to position 1. After
	/// beatDelay it strikes bell 0 (hi) and moves to 2. After another beatDelay it strikes bell 1
	/// (med), finds the end and deactivates.
	/// </summary>
	void PlayTuneNextBeat()
	{
		// exit last bell
		if( m_tuneSequencePosition > 0 )
		{
			int exitBell = m_ChimeBell.tuneSequence[ m_tuneSequencePosition-1 ] - ((int)'1');
			StrikeBell(exitBell);
		}
		
		if( m_tuneSequencePosition >= m_ChimeBell.tuneSequence.Length ) 
		{
			// tune complete so move to next state
			m_bTuneCompleted = true;
			SetState(SMStates.DirectoryDeactivate, false, false);
		}
		else 
		{
			// play next bell
			int bell = m_ChimeBell.tuneSequence[ m_tuneSequencePosition ] - ((int)'1');
		
			m_tuneSequencePosition++;
			
			// A fresh timer is fetched for each beat; PasswordChimeBellsPlayExecute resets the
			// expired one before calling here.
			m_playTuneTimer = TimerManager.GetTimer();
			m_playTuneTimer.Start( m_ChimeBell.beatDelay );
		}
	}
	
	void StrikeBell( int bellIndex )
	{
		// Only indices 0 to 2 have a sound. Index 3, anything above it, and negative values from
		// characters below '1' are all silent.
		if( bellIndex <= 3 ) 
		{
			switch(bellIndex)
			{
				case 0:
					AkSoundEngine.PostEvent( "Play_chimelock_hi", gameObject );
					break;
				case 1:
					AkSoundEngine.PostEvent( "Play_chimelock_med", gameObject );
					break;
				case 2:
					AkSoundEngine.PostEvent( "Play_chimelock_low", gameObject );
					break;
				default:
					break;
			}
		}	
	}
	#endregion
	
	#region STATE_PasswordNativePlay
	/// <summary>
	/// Starts the whistle clock, so the first character is said once m_whistleDelay has elapsed.
	/// </summary>
	void PasswordNativePlayEnter()
	{
		m_saySequencePosition = 0;
		m_saySequenceTimer = TimerManager.GetTimer();
		m_saySequenceTimer.Start();
	}
	
	void PasswordNativePlayExecute()
	{
		// The timer restarts before each whistle, which keeps whistles m_whistleDelay apart. With
		// password "12" and a delay of 1: whistle 1 plays at about 1s, whistle 2 at 2s, and at 3s
		// the end is reached and the directory deactivates.
		if(m_saySequenceTimer.CountdownDuration >= m_whistleDelay)
		{
			m_saySequenceTimer.Start();
			
			SaySequenceNext();
			++m_saySequencePosition;
		}
	}

	void PasswordNativePlayExit()
	{
		// Hands the timer back when the state ends, including when SaySequenceNext switches to
		// Deactivate.
		TimerManager.RemoveTimer(m_saySequenceTimer);
	}
	
	/// <summary>
	/// '1' selects the first whistle sound and particle; any other character selects the second.
	/// </summary>
	void SaySequenceNext()
	{
		if(m_saySequencePosition >= m_Native.password.Length)
		{
			// password complete so move to next state
			AkSoundEngine.PostEvent("Play_Abe_Farts", gameObject );
			SetState(SMStates.DirectoryDeactivate, false, false);
		}
		else if(m_Native.password[m_saySequencePosition] == '1')
		{
			AkSoundEngine.PostEvent("Play_vox_abe_whistle_01", gameObject );
			
			if(m_cParticleSpawnPoint != null && m_cWhistle1Particle != null)
			{
				Instantiate(m_cWhistle1Particle, m_cParticleSpawnPoint.position, m_cParticleSpawnPoint.rotation);
			}
		}
		else
		{
			AkSoundEngine.PostEvent("Play_vox_abe_whistle_02", gameObject );
			
			if(m_cParticleSpawnPoint != null && m_cWhistle2Particle != null)
			{
				Instantiate(m_cWhistle2Particle, m_cParticleSpawnPoint.position, m_cParticleSpawnPoint.rotation);
			}
		}
	}
	#endregion
	
	#region STATE_DirectoryActivate
	/// <summary>
	/// A new vignette component is added to Abe's camera on each activation; DeactivateExit later
	/// flags it finished.
	/// </summary>
	void ActivateEnter()
	{
		m_FadeInTimer = TimerManager.GetTimer();
		m_FadeInTimer.Start();
		
		//add a fade effect to the abe camera
		m_camVig = m_abeCam.gameObject.AddComponent<DirectoryFadeEffect>();
		
		// Panels restart at page 1 on each activation.
		if(m_tInfoPanel)
		{
			m_iCurrentPanel = 1;
			if(m_iDirectoryType == DirectoryType.InfoStone)
			{
				m_directoryPanel.SendMessage("resetPanel");
			}
			if(m_iDirectoryType == DirectoryType.InfoComputer)
			{
				m_directoryPanelComputer.SendMessage("resetPanel");
			}
		}
		
		//activate the shockwave
		Shockwave shockwave = GetComponent<Shockwave>();
		if(shockwave != null)
		{
			shockwave.CreateShockwave();
		}
	}
	
	void ActivateExecute()
	{
		// This state reads the Shockwave component every frame, so activation needs one on this
		// object. The emitter's pixel position is divided by the screen size. For example,
		// (960,540) on a 1920x1080 screen becomes (0.5,0.5).
		Vector3 point = GetComponent<Shockwave>().emitter.transform.position;
		
		m_abeScreenPos = m_abeCam.WorldToScreenPoint(point);
		m_abeScreenPos.x /= Screen.width;
		m_abeScreenPos.y /= Screen.height;
		
		m_camVig.AbePosition = m_abeScreenPos;
		
		// Fraction of the fade elapsed, clamped to 1. With FadeTime 2 and 1s elapsed, the vignette
		// is at 25 of the default 50.
		float tempTimer = Mathf.Clamp01(m_FadeInTimer.CountdownDuration / FadeTime);
		
		m_camVig.intensity = Mathf.Lerp(0, VignetteIntensity, tempTimer);
		
		if(m_FadeInTimer.CountdownDuration > m_fFadeTime)
		{
			TimerManager.RemoveTimer(m_FadeInTimer);
			
			// Screen types go to the info blend only when they have a panel or a map; otherwise
			// they switch straight off. Password and power-down types go to InUse, which picks
			// their action.
			if(m_iDirectoryType == DirectoryType.InfoStone || m_iDirectoryType == DirectoryType.InfoComputer || m_iDirectoryType == DirectoryType.NativeMap)
			{	
				if(m_tInfoPanel != null || m_cNativeMap != null)
				{
					SetState(SMStates.DirectoryInfoBlendIn, false, false);
				}
				else
				{
					SetState(SMStates.DirectoryDeactivate, false, false);
				}
			}
			else
			{
				SetState(SMStates.DirectoryInUse, false, false);
			}
		}
	}
	
	void ActivateExit()
	{
		// The panels are told to activate as this state is left, whichever state follows.
		if(m_directoryPanel)
		{
			m_directoryPanel.SendMessage("setActive");
		}
		if(m_iDirectoryType == DirectoryType.InfoComputer)
		{
			m_directoryPanelComputer.SendMessage("setActive");
		}
	}
	#endregion
	
	#region STATE_DirectoryDeactivate
	/// <summary>
	/// Starts the reverse vignette fade on Abe's camera, tells the panels to deactivate, and plays
	/// the zoom-out sound for the type.
	/// </summary>
	void DeactivateEnter()
	{
		if(m_directoryPanel)
		{
			m_directoryPanel.SendMessage("setInactive");
		}

		m_FadeOutTimer = TimerManager.GetTimer();
		m_FadeOutTimer.Start();
		
		if(m_iDirectoryType == DirectoryType.InfoComputer)
		{
			m_directoryPanelComputer.SendMessage("setInactive");
		}
		
		if(m_iDirectoryType == DirectoryType.InfoStone)
		{
			AkSoundEngine.PostEvent("Play_story_stone_zoom", gameObject );
		}
		else if(m_iDirectoryType == DirectoryType.NativeMap)
		{
			AkSoundEngine.PostEvent("Play_temple_map_zoom", gameObject );
		}
		else
		{
			AkSoundEngine.PostEvent("Play_directory_zoom", gameObject );
		}
	}
	
	void DeactivateExecute()
	{
		// Intensity falls linearly from VignetteIntensity to 0 over m_fFadeTime; halfway through,
		// it is at half.
		float tempTimer = Mathf.Clamp01(m_FadeOutTimer.CountdownDuration / m_fFadeTime);
		
		m_camVig.intensity = Mathf.Lerp(VignetteIntensity, 0, tempTimer);
		
		if(m_FadeOutTimer.CountdownDuration > m_fFadeTime)
		{	
			SetState(SMStates.DirectoryIdle, false, false);
			TimerManager.RemoveTimer(m_FadeOutTimer);
		}
	}
	void DeactivateExit()
	{
		// Clearing InUse ends the in-use period, and the Abe-camera vignette is flagged as
		// finished.
		InUse = false;
		m_camVig.m_bHasFinished = true;
	}
	#endregion
	
	#region STATE_DirectoryIdle
	/// <summary>
	/// Idle does nothing; the directory waits here for DirectoryStoryStoneActivate or a reset.
	/// </summary>
	void IdleEnter()
	{
	}
	
	void IdleExecute()
	{
	}
	
	void IdleExit()
	{	
	}
	#endregion
	
	#region STATE_DirectoryInUse
	void InUseEnter()
	{
		if(m_iDirectoryType == DirectoryType.InfoStone)
		{
			AkSoundEngine.PostEvent("Play_story_stone_access", gameObject );
		}
		else if(m_iDirectoryType == DirectoryType.NativeMap)
		{
			AkSoundEngine.PostEvent("Play_temple_map_open", gameObject );
		}
		else
		{
			AkSoundEngine.PostEvent("Play_Directory_Access", gameObject );
		}
	}
	
	/// <summary>
	/// Runs every frame while in use. Password types leave at once for their playback state, or
	/// deactivate if the chime bell or native is unassigned. PowerDown deactivates straight away.
	/// Screen types handle input until they are closed.
	/// </summary>
	void InUseExecute()
	{
		switch(m_iDirectoryType)
		{
		case DirectoryType.Password_ChimeBells:
			if(m_ChimeBell)
			{
				SetState(SMStates.DirectoryChimeBellsPlay, false, false);
			}
			else
			{
				SetState(SMStates.DirectoryDeactivate, false, false);
			}
			break;
		case DirectoryType.Password_Native:
			if(m_Native)
			{
				SetState(SMStates.DirectoryNativePasswordPlay, false, false);
			}
			else
			{
				SetState(SMStates.DirectoryDeactivate, false, false);
			}
			break;
		case DirectoryType.InfoStone:
			if(m_tInfoPanel)
			{
				// Input is ignored while a page transition runs. On the first frame after a
				// left/right turn ends, the stop sound plays.
				if(!m_directoryPanel.isTransitioning)
				{
		            if(pageTurn)
		            {
		            	pageTurn = false;
		            	AkSoundEngine.PostEvent("Play_story_stone_stop_impact", gameObject );
		            }
					
					if(InputManager.MenuBack())
					{
						SetState(SMStates.DirectoryTextBlendOut, false, false);
					}
					
					// Accept moves forward without wrapping and closes on the last page; it does
					// not set deBounce.
					if( InputManager.MenuAccept() || InputManager.MenuInteractButton() )
		            {
						if(m_iCurrentPanel < m_iNumPanels)
						{
							m_iCurrentPanel++;
		            		m_directoryPanel.startTransition(180, m_iCurrentPanel);
						}
						else
						{
							SetState(SMStates.DirectoryTextBlendOut, false, false);
						}
		            }
					
					// Left and right wrap around: with 3 panels, right from 3 shows 1 and left
					// from 1 shows 3. A single-panel stone ignores them.
					if(m_iNumPanels != 1)
					{
						if(!deBounce)
						{
							if(InputManager.MenuRight())
							{
								m_iCurrentPanel++;
								
								if(m_iCurrentPanel > m_iNumPanels)
								{
									m_iCurrentPanel = 1;
								}
								
								pageTurn = true;
								AkSoundEngine.PostEvent("Play_story_stone_page_turn", gameObject );
								m_directoryPanel.startTransition(180, m_iCurrentPanel);
								
								deBounce = true;
							}
							if(InputManager.MenuLeft())
							{
								m_iCurrentPanel--;
								
								if(m_iCurrentPanel < 1)
								{
									m_iCurrentPanel = m_iNumPanels;
								}
								
								pageTurn = true;
								AkSoundEngine.PostEvent("Play_story_stone_page_turn", gameObject );
								m_directoryPanel.startTransition(-180, m_iCurrentPanel);
								
								deBounce = true;
							}
						}
					}
					
					// deBounce is cleared only once navigation input is released, so holding a
					// direction turns just one page.
					if(InputManager.NoMenuNavigationInput())
					{
						deBounce = false;
					}
				}				
			}
			else //if panel not found
			{
				SetState(SMStates.DirectoryTextBlendOut, false, false);
			}
			
			break;
			
		case DirectoryType.InfoComputer:
			if(m_directoryPanelComputer != null)
			{
				if( InputManager.MenuBack() )
				{
					SetState(SMStates.DirectoryTextBlendOut, false, false);
				}
				
				if(!deBounce)
				{
					
					// The computer shows two pages. The first press of any navigation, interact or
					// accept input goes to page 2; a later press closes the panel once no
					// transition is running.
					if (InputManager.MenuNavigationInput() || InputManager.MenuInteractButton() || InputManager.MenuAccept())
		            {
						if(m_directoryPanelComputer.m_bIsTransitioning == false)
						{
							if(m_iCurrentPanel == 1)
							{
								m_iCurrentPanel = 2;
								
								AkSoundEngine.PostEvent("Play_directory_ui_beep", gameObject );
								m_directoryPanelComputer.DoTransition(m_iCurrentPanel);
								deBounce = true;
							}
							else
							{
								//close panel
								SetState(SMStates.DirectoryTextBlendOut, false, false);
							}
						}
		            }
				}
				
				// Here, release also requires the interact button to be up, so one held press
				// cannot both open page 2 and close the panel.
				if (InputManager.NoMenuNavigationInput() && !InputManager.MenuInteractButton())
	            {
					deBounce = false;
	            }
			}
			else //if panel not found
			{
				SetState(SMStates.DirectoryTextBlendOut, false, false);
			}
			
			break;
		case DirectoryType.PowerDown:
			SetState(SMStates.DirectoryDeactivate, false, false);
			break;
		case DirectoryType.NativeMap:
			// The map may refuse to be left; back is honoured only when the map allows it.
			if(m_cNativeMap.CanLeaveMap())
			{
				if(InputManager.MenuBack())
				{
					m_cNativeMap.LeaveMapScreen();
					SetState(SMStates.DirectoryTextBlendOut, false, false);
				}	
			}
			break;
		}
	}
	
	void InUseExit()
	{
		// The close sound plays whenever InUse is left, including when moving on to the password
		// playback states.
		if(m_iDirectoryType == DirectoryType.InfoStone)
		{
			AkSoundEngine.PostEvent("Play_story_stone_close", gameObject );
		}
		else if(m_iDirectoryType == DirectoryType.NativeMap)
		{
			AkSoundEngine.PostEvent("Play_temple_map_close", gameObject );
		}
		else
		{
			AkSoundEngine.PostEvent("Play_Directory_Exit", gameObject );
		}
	}
	#endregion

    #region Interactions

    /// <summary>
    /// Marks the directory in use and begins the activation fade.
    /// </summary>
    void DirectoryStoryStoneActivate()
    {
    	m_bInUse = true;
        SetState(SMStates.DirectoryActivate, false, false);
    }

    #endregion
	
	//used to fade n/c zoom levels overlaid over directory screens
	#region infoBlendIn
	void infoBlendInEnter()
	{
		// Render textures are enabled first, so the directory view is live before the cameras
		// swap. The overlay is placed just ahead of Abe's camera and parented to it so that it
		// follows the camera.
		if(m_tInfoPanel != null || m_cNativeMap != null)
		{
			//enable render textures
			InitDirectoryRenderTextures();
			
			//create and start a timer
			m_blendInTimer = TimerManager.GetTimer();
			m_blendInTimer.Start();
			
			//position overlay and parent to camera
			Vector3 camOffsetPos = m_abeCam.transform.position;
			camOffsetPos += m_abeCam.transform.forward * m_abeCamOffset;
			
			//reset overlay position
			m_overlay.transform.position = camOffsetPos;	
			m_overlay.transform.rotation = m_abeCam.transform.rotation;
			m_overlay.transform.parent = m_abeCam.transform;
		}
	}
	
	void infoBlendInExecute()
	{
		if(m_tInfoPanel != null || m_cNativeMap != null)
		{
			//timer animation
			float tempTimer = Mathf.Clamp01(m_blendInTimer.CountdownDuration / m_fBlendTime);
			// Overlay alpha rises from 0 to 1 over m_fBlendTime, covering Abe's view; halfway
			// through, it is 0.5.
			float overlayAlpha = Mathf.Lerp(0.0f, 1.0f, tempTimer);
			
			//set alpha on overlay
			Color overlayColor = m_overlayMaterial.color;;
			overlayColor.a = overlayAlpha;
			m_overlayMaterial.color = overlayColor;
			
			if(m_blendInTimer.CountdownDuration > m_fBlendTime)
			{
				TimerManager.RemoveTimer(m_blendInTimer);
				SetState(SMStates.DirectoryTextBlendIn,false,false);
			}
		}
	}
	
	void infoBlendInExit()
	{
	}
	#endregion
	
	#region infoBlendOut
	void infoBlendOutEnter()
	{
		// Reuses m_blendInTimer and moves the overlay back in front of Abe's camera, since
		// infoTextBlendOutExit has just returned the app to that camera.
		if(m_tInfoPanel != null || m_cNativeMap != null)
		{
			//create and start a timer
			m_blendInTimer = TimerManager.GetTimer();
			m_blendInTimer.Start();
			
			//position overlay and parent to camera
			Vector3 camOffsetPos = m_abeCam.transform.position;
			camOffsetPos += m_abeCam.transform.forward * m_abeCamOffset;
		
			//reset overlay position
			m_overlay.transform.position = camOffsetPos;	
			m_overlay.transform.rotation = m_abeCam.transform.rotation;
			m_overlay.transform.parent = m_abeCam.transform;
		}
	}
	
	void infoBlendOutExecute()
	{
		//timer animation
		float tempTimer = Mathf.Clamp01(m_blendInTimer.CountdownDuration / m_fBlendTime);
		// Overlay alpha falls from 1 to 0, uncovering Abe's view, before the vignette fade-out in
		// Deactivate.
		float overlayAlpha = Mathf.Lerp(1.0f, 0.0f, tempTimer);
		
		//set alpha on overlay
		Color overlayColor = m_overlayMaterial.color;;
		overlayColor.a = overlayAlpha;
		m_overlayMaterial.color = overlayColor;
		
		if(m_blendInTimer.CountdownDuration > m_fBlendTime)
		{
			TimerManager.RemoveTimer(m_blendInTimer);
			
			SetState(SMStates.DirectoryDeactivate, false, false);
		}
	}
	
	void infoBlendOutExit()
	{
		//reset position if we have a panel to reset
		if(m_tInfoPanel != null || m_cNativeMap != null)
		{
			//position overlay and parent to camera
			Vector3 camOffsetPos = m_dirCam.transform.position;
			// The overlay moves to the directory camera's position, offset along the world z axis
			// rather than the camera's forward direction, and stays parented to Abe's camera.
			camOffsetPos.z += m_dirCamOffset;
		
			//reset overlay position
			m_overlay.transform.position = camOffsetPos;
			m_overlay.transform.rotation = m_dirCam.transform.rotation;
		}
	}
	#endregion
	
	#region infoTextBlendIn
	void infoTextBlendInEnter()
	{
		if(m_tInfoPanel != null || m_cNativeMap != null)
		{	
			//create and start a timer
			m_textBlendInTimer = TimerManager.GetTimer();
			// The overlay moves onto the directory camera, then the app camera is switched, and
			// only then is gameplay paused, as the comment below requires.
			m_textBlendInTimer.Start();
			
			//position overlay and parent to camera
			Vector3 camOffsetPos = m_dirCam.transform.position;
			camOffsetPos += m_dirCam.transform.forward * m_dirCamOffset;
			
			//reset overlay position
			m_overlay.transform.position = camOffsetPos;	
			m_overlay.transform.rotation = m_dirCam.transform.rotation;
			m_overlay.transform.parent = m_dirCam.transform;
			
			//set the applications camera before pausing scripted events
			App.getInstance().SetCamera(m_dirCam);
			
			//apply a specific post process effect
			m_camVigPanel = m_dirCam.gameObject.AddComponent<DirectoryFadeEffect>();
			// The panel vignette starts at full intensity, centred where the Abe vignette was, so
			// both cameras show the same frame at the cut.
			m_camVigPanel.AbePosition = m_abeScreenPos;
			m_camVigPanel.intensity = VignetteIntensity;
			
			if(m_iDirectoryType == DirectoryType.NativeMap)
			{
				m_cNativeMap.EnterMapScreen();
			}
			
			//start pause
			App.getInstance().PauseGamePlay(App.PauseType.Directory,false);
		}
	}
	
	void infoTextBlendInExecute()
	{
		if(m_tInfoPanel != null || m_cNativeMap != null)
		{		
			//timer animation
			float tempTimer = Mathf.Clamp01(m_textBlendInTimer.CountdownDuration / m_fTextBlendTime);
			// Over m_fTextBlendTime, the overlay alpha and the panel vignette both fall to 0,
			// revealing the directory screen; InUse follows.
			float overlayAlpha = Mathf.Lerp(1.0f, 0.0f, tempTimer);
			
			//set alpha on overlay
			Color overlayColor = m_overlayMaterial.color;;
			overlayColor.a = overlayAlpha;
			m_overlayMaterial.color = overlayColor;
			
			m_camVigPanel.intensity = Mathf.Lerp(VignetteIntensity, 0, tempTimer);
			
			if(m_textBlendInTimer.CountdownDuration > m_fTextBlendTime)
			{
				TimerManager.RemoveTimer(m_textBlendInTimer);
				
				SetState(SMStates.DirectoryInUse,false,false);
			}
		}
	}
	
	void infoTextBlendInExit()
	{
	}
	#endregion
	
	#region infoTextBlendOut
	void infoTextBlendOutEnter()
	{
		if(m_tInfoPanel != null || m_cNativeMap != null)
		{	
			//create and start a timer
			m_textBlendOutTimer = TimerManager.GetTimer();
			m_textBlendOutTimer.Start();
		}
	}
	
	void infoTextBlendOutExecute()
	{		
		//timer animation
		float tempTimer = Mathf.Clamp01(m_textBlendOutTimer.CountdownDuration / m_fTextBlendTime);
		// Mirror of the text blend in: overlay alpha rises to 1 and the panel vignette returns to
		// full, hiding the screen before the cameras swap back.
		float overlayAlpha = Mathf.Lerp(0.0f, 1.0f, tempTimer);
		
		//set alpha on overlay
		Color overlayColor = m_overlayMaterial.color;;
		overlayColor.a = overlayAlpha;
		m_overlayMaterial.color = overlayColor;
		
		m_camVigPanel.intensity = Mathf.Lerp(0, VignetteIntensity, tempTimer);
		
		if(m_textBlendOutTimer.CountdownDuration > m_fTextBlendTime)
		{
			TimerManager.RemoveTimer(m_textBlendOutTimer);
			
			SetState(SMStates.DirectoryInfoBlendOut,false,false);
		}
	}
	
	void infoTextBlendOutExit()
	{
		//reset position if we have a panel to reset
		if(m_tInfoPanel != null || m_cNativeMap != null)
		{
			//reset camera rendering
			UnInitDirectoryRenderTextures();
			
			// Render textures are disabled and the panel vignette is flagged finished. The app
			// then returns to Abe's camera and gameplay resumes, and InfoBlendOut uncovers Abe's
			// view.
			m_camVigPanel.m_bHasFinished = true;
			
			App.getInstance().SetCamera(m_abeCam);
			App.getInstance().UnPauseGamePlay(false);
		}
	}
	#endregion
}

/*
 * Moving security laser that sweeps back and forth between sweepStart and sweepReturn and raises a
 * detection event when a qualifying body is in its trigger. Start sets the timing, taken from
 * difficulty values when the laser is an obstacle, builds the procedural beam mesh and textures
 * and starts the mechanical sound loop. Update advances a four-phase cycle, moves the object,
 * refreshes the mesh and checks the tracked body. The trigger callbacks set and clear m_player,
 * and ScannerTripped fires a vibration and a scripted event and then clears it. Live scanners sit
 * in the static m_lstScanners list, and timing, tracked body and audio flags are saved and
 * restored.
 */
using UnityEngine;
using System.Collections.Generic;
using static SaveLoad;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class ScannerLaser : ScriptedObject
{
	#region Scanner fields
    /// <summary>
    /// When true, no mesh or textures are built and the mesh is never updated, though sweeping and
    /// detection still run.
    /// </summary>
    public bool bDontDraw = false;
	[SerializeField] private Transform    m_scanner;
	[SerializeField] private Transform    m_laserEnd;
	[SerializeField] private Transform    m_sweepStart;
	[SerializeField] private Transform    m_sweepReturn;
	public bool m_bHasMechanicalSound = false;
	
	// adding difficulty values to sweeping motion timings:
	public bool m_bIsObstacle = false;
	/// <summary>
	/// Used in place of the serialized durations only when m_bIsObstacle is set.
	/// </summary>
	public DifficultyValuesFloat m_cSweepDuration;
	public DifficultyValuesFloat m_cPauseDuration;
	
	
	/// <summary>
	/// Checked in each Update; once set, it trips the scanner that frame, and ScannerTripped clears
	/// it again.
	/// </summary>
	public bool m_bTrippedByExplosion = false; // used to turn scanner on after it's been tripped by an explosion.
	

	[SerializeField] private Color        m_laserColor      = Color.red;
	[SerializeField] private float        m_laserIntensity  = 2.0f;
	[SerializeField] private float        m_beamIntensity   = 0.2f;
	[SerializeField] private float        m_laserSpread     = 1.0f;
	[SerializeField] private float        m_fadeOff         = 0.2f;
	
	[SerializeField] private float        m_sweepDuration   = 1.0f;
	[SerializeField] private float        m_pauseDuration   = 1.0f;

    private float                         m_sweepTime;
	/// <summary>
	/// Width in texels of the one-row spread texture.
	/// </summary>
	private const int                     m_spreadResolution = 64;
	private const int                     m_beamResolution = 128;
	private Texture2D                     m_spreadTexture;
	private MeshRenderer                  m_meshRenderer;
	private MeshFilter 					  cMeshFilter;
	private bool m_hasPlayedStop;
	public bool m_bWillClearShrykull;

	private float m_sweepSpeed;
	/// <summary>
	/// Static registry filled in Awake and emptied in OnDestroy, so it holds the scanners that
	/// currently exist.
	/// </summary>
	static public List<ScannerLaser> m_lstScanners = new List<ScannerLaser>( 32 );
	private bool m_bPlayingContactAudio;

	#endregion

	#region Properties
    public Transform scanner
    {
        get { return m_scanner; }
        set { m_scanner = value; }
    }

    public Color laserColor
    {
        get { return m_laserColor; }
        set { m_laserColor = value; }
    }

    public float laserIntensity
    {
        get { return m_laserIntensity; }
        // Clamped to 0..1 only when written through this property.
        set { m_laserIntensity = Mathf.Clamp01(value); }
    }

    public float beamIntensity
    {
        get { return m_beamIntensity; }
        // Clamped to 0..8 when written through this property.
        set { m_beamIntensity = Mathf.Clamp(value, 0.0f, 8.0f); }
    }

    public Transform laserEnd
    {
        get { return m_laserEnd; }
        set { m_laserEnd = value; }
    }

    public float laserSpread
    {
        get { return m_laserSpread; }
        set { m_laserSpread = value; }
    }

    public float fadeOff
    {
        get { return m_fadeOff; }
        set { m_fadeOff = Mathf.Clamp01(value); }
    }

    public Transform sweepStart
    {
        get { return m_sweepStart; }
        set { m_sweepStart = value; }
    }

    public Transform sweepReturn
    {
        get { return m_sweepReturn; }
        set { m_sweepReturn = value; }
    }

    public float sweepDuration
    {
        get { return m_sweepDuration; }
        set { m_sweepDuration = value; }
    }

    public float pauseDuration
    {
        get { return m_pauseDuration; }
        set { m_pauseDuration = value; }
    }
	#endregion

	void CreateSpreadTexture()
	{
		// The last two arguments turn off mipmaps and mark the texture data as linear.
		m_spreadTexture = new Texture2D(m_spreadResolution, 1, TextureFormat.ARGB32, false, true);
		m_spreadTexture.wrapMode = TextureWrapMode.Clamp;
		m_spreadTexture.filterMode = FilterMode.Bilinear;
        for (int i = 0; i < m_spreadResolution; i++)
        {
			m_spreadTexture.SetPixel(i, 0, new Color(1.0f, 1.0f, 1.0f, 1.0f));
        }
		// Black end texels, with clamp wrapping and bilinear filtering, give a soft fall-off at
		// both edges of the white span.
		m_spreadTexture.SetPixel(0, 0, Color.black);
		m_spreadTexture.SetPixel(m_spreadResolution - 1, 0, Color.black);
		m_spreadTexture.Apply();
	}

    void CreateBeamTexture()
    {
        m_beamTexture = new Texture2D(m_beamResolution, 1, TextureFormat.ARGB32, false, true);
        m_beamTexture.wrapMode = TextureWrapMode.Repeat;
        m_beamTexture.filterMode = FilterMode.Bilinear;
        for (int i = 0; i < m_beamResolution; i++)
        {
            m_beamTexture.SetPixel(i, 0, new Color(0.0f, 0.0f, 0.0f, 1.0f));
        }
        // A single white texel in a black row of 128; with repeat wrapping this gives one thin
        // bright line per texture repeat.
        m_beamTexture.SetPixel(1, 0, new Color(1.0f, 1.0f, 1.0f, 1.0f));
        m_beamTexture.Apply();
    }

	void Awake()
	{
		base.Awake();
	    m_lstScanners.Add( this );
		// Each scanner gets its own material instance, so the sharedMaterial writes in
		// SetMaterialProperties affect only this scanner.
		this.renderer.material = new Material(Shader.Find("JAW/FX/ScannerLaser"));
        m_meshRenderer = GetComponent<MeshRenderer>();
     	cMeshFilter = GetComponent<MeshFilter>();
	}
	void OnDestroy()
	{
		m_lstScanners.Remove(this);
		base.OnDestroy();
	}
	
	/// <summary>
	/// MakeMesh fixes uvs 0 to 2, and UpdateMeshVertices derives 3 to 5 from them every frame.
	/// </summary>
	Vector2[] uvs = new Vector2[6];

	Vector3[] vertices = new Vector3[6];
	/// <summary>
	/// Builds a new six-vertex mesh: three outer corners with vertex alpha 0 and three inner points
	/// with alpha 1, so the beam fades toward its outline. Vertex positions come from the vertices
	/// array and are rewritten every frame by UpdateMeshVertices.
	/// </summary>
	void MakeMesh()
	{
		Mesh m = new Mesh();
		m.vertices = vertices;


		uvs[0]= new Vector2( 0f, 1f );
		uvs[1]= new Vector2( 1f, 0f );
		uvs[2]= new Vector2( 0f, 0f );
		m.uv = uvs;
		
		Color[] colors = new Color[6];
		colors[0] = new Color(1f,1f,1f, 0f);
		colors[1] = new Color(1f,1f,1f, 0f);
		colors[2] = new Color(1f,1f,1f, 0f);
		colors[3] = new Color(1f,1f,1f, 1f);
		colors[4] = new Color(1f,1f,1f, 1f);
		colors[5] = new Color(1f,1f,1f, 1f);
		m.colors = colors;
		
		// Seven triangles: six join the outer corners to the inner points, and the last fills the
		// inner triangle 3-4-5.
		m.triangles = new int[]
		{
			0,3,1,
			3,0,4,
			1,3,2,
			3,5,2,
			2,4,0,
			2,5,4,
			3,4,5
		};
		m.Optimize();
		cMeshFilter.sharedMesh  = m;
	}

	public float sideFade = 0.1f;
	public float endFade = 0.2f;
	/// <summary>
	/// Puts the outer triangle at the laser end, at the laser end raised by laserSpread, and at the
	/// scanner origin converted to local space, then pulls the inner points toward them using
	/// sideFade and endFade.
	/// </summary>
	void UpdateMeshVertices()
	{
		vertices[0] = laserEnd.localPosition;
		vertices[1] = laserEnd.localPosition + Vector3.up*laserSpread;
		vertices[2] = transform.InverseTransformPoint(scanner.position);
		
		// Example with sideFade 0.1 and endFade 0.2: vertex 3 is 0.8 × (0.1·v0 + 0.9·v1) + 0.2·v2,
		// near v1 and a fifth of the way toward the scanner; vertex 4 mirrors it near v0.
		vertices[3] = (vertices[0]*sideFade + vertices[1]*(1f-sideFade))*(1f-endFade) + vertices[2]*endFade;
		vertices[4] = (vertices[1]*sideFade + vertices[0]*(1f-sideFade))*(1f-endFade) + vertices[2]*endFade;
		// With sideFade 0.1, vertex 5 is 0.1 × the midpoint of the far edge plus 0.9 × the scanner
		// origin, so it sits close to the scanner.
		vertices[5] = (vertices[0]*0.5f + vertices[1]*0.5f)*sideFade + vertices[2]*(1f-sideFade);
		cMeshFilter.sharedMesh.vertices = vertices;
		
		
		// UVs use the same blend weights, so the texture coordinates follow the inner vertices.
		uvs[3] = (uvs[0]*sideFade + uvs[1]*(1f-sideFade))*(1f-endFade) + uvs[2]*endFade;
		uvs[4] = (uvs[1]*sideFade + uvs[0]*(1f-sideFade))*(1f-endFade) + uvs[2]*endFade;
		uvs[5] = (uvs[0]*0.5f + uvs[1]*0.5f)*sideFade + uvs[2]*(1f-sideFade);
		cMeshFilter.sharedMesh.uv = uvs;
		
		// Bounds are recalculated because the vertices move every frame; stale bounds could cull
		// the beam.
		cMeshFilter.sharedMesh.RecalculateBounds();
	}

	void Start()
    {
		m_player = null;
		
		// Temp code for scanner in boss level:
		if(m_bIsObstacle)
		{
			m_sweepDuration = m_cSweepDuration.GetDifficultyValue();
			m_pauseDuration = m_cPauseDuration.GetDifficultyValue();
		}
		
		// One cycle is a forward sweep, a pause, a return sweep and a second pause; with 1 s
		// sweeps and 1 s pauses it lasts 4 s.
		m_totalSweepDuration = 2.0f * (sweepDuration + pauseDuration);

		float sweepDistance = (sweepReturn.position - sweepStart.position).magnitude;
		// Speed is in units per second; at 3 or more the fast sound variants play, so a 6-unit
		// sweep over 2 s gives 3 and counts as fast.
		m_sweepSpeed = sweepDistance/m_sweepDuration;
		if(m_bHasMechanicalSound)
		{
			if(m_sweepSpeed >= 3)
			{
				AkSoundEngine.PostEvent("Play_motion_sensor_mechanical_loop_fast",this.gameObject);
			}
			else
			{
				AkSoundEngine.PostEvent("Play_motion_sensor_mechanical_loop_slow",this.gameObject);
			}
		}
		if(!bDontDraw)
		{
			MakeMesh();
			m_meshRenderer.castShadows = false;
			m_meshRenderer.receiveShadows = false;
			CreateSpreadTexture();
			CreateBeamTexture();
			SetMaterialProperties();
		}
		// TRACKER
		if( !GetComponent<AkGameObjectTracker>() )
			gameObject.AddComponent<AkGameObjectTracker>();
		base.Start();
	}
	void Update()
	{
		m_sweepTime += Time.deltaTime;
		// Subtracting the cycle length instead of zeroing keeps the leftover time, so a long frame
		// does not shift the cycle.
		if (m_sweepTime >= m_totalSweepDuration)
			m_sweepTime -= m_totalSweepDuration;

		float sweep;
		// With 1 s sweeps and 1 s pauses: 0–1 s moves from start to return, 1–2 s holds at return,
		// 2–3 s moves back, and 3–4 s holds at start. m_hasPlayedStop makes each loop or stop
		// sound post once per phase change instead of every frame.
		if (m_sweepTime < m_sweepDuration)
		{
			sweep = Interpolation.Linear(m_sweepTime, m_sweepDuration);
			if(m_hasPlayedStop && m_bHasMechanicalSound)
			{
				if(m_sweepSpeed >= 3)
				{
					AkSoundEngine.PostEvent("Play_motion_sensor_mechanical_loop_fast",this.gameObject);
				}
				else
				{
					AkSoundEngine.PostEvent("Play_motion_sensor_mechanical_loop_slow",this.gameObject);
				}
				m_hasPlayedStop = false;
			}
		}
		else if (m_sweepTime < m_sweepDuration + m_pauseDuration)
		{
			sweep = 1.0f;
			if(!m_hasPlayedStop && m_bHasMechanicalSound)
			{
				if(m_sweepSpeed >= 3)
				{
					AkSoundEngine.PostEvent("Play_security_laser_beam_stop_fast",this.gameObject);
				}
				else
				{
					AkSoundEngine.PostEvent("Play_security_laser_beam_stop_slow",this.gameObject);
				}
				m_hasPlayedStop = true;
			}
		}
		else if (m_sweepTime < m_sweepDuration * 2.0f + m_pauseDuration)
		{
			sweep = 1.0f - Interpolation.Linear(m_sweepTime - m_sweepDuration - m_pauseDuration, m_sweepDuration);
			if(m_hasPlayedStop && m_bHasMechanicalSound)
			{
				if(m_sweepSpeed >= 3)
				{
					AkSoundEngine.PostEvent("Play_motion_sensor_mechanical_loop_fast",this.gameObject);
				}
				else
				{
					AkSoundEngine.PostEvent("Play_motion_sensor_mechanical_loop_slow",this.gameObject);
				}
				m_hasPlayedStop = false;
			}

		}
		else
		{
			sweep = 0.0f;
			if(!m_hasPlayedStop && m_bHasMechanicalSound)
			{
				if(m_sweepSpeed >= 3)
				{
					AkSoundEngine.PostEvent("Play_security_laser_beam_stop_fast",this.gameObject);
				}
				else
				{
					AkSoundEngine.PostEvent("Play_security_laser_beam_stop_slow",this.gameObject);
				}
				m_hasPlayedStop = true;
			}

		}

		// The position lerps between the endpoints using sweep as the fraction; if either endpoint
		// is missing, the object stays where it is.
		if (sweepStart != null && sweepReturn != null)
			transform.position = Vector3.Lerp(sweepStart.position, sweepReturn.position, sweep);
		
		if(!bDontDraw)
		{
			UpdateMeshVertices();
		}

		if(m_bTrippedByExplosion)
		{
			ScannerTripped();
		}
		// Only a character that is alive and not crouched or hanging trips the scanner, and a
		// pickup trips it only if it is not a coin and is still moving. ScannerTripped clears
		// m_player, so a body trips the scanner at most once per trigger entry.
		if(m_player != null)
		{
			Character character = m_player .GetComponent<Character>();
			PickUp pickUp = m_player.GetComponent<PickUp>();
			if (character != null)
			{
				if(!character.Dead && character.State != Character.States.Dead  && character.State != Character.States.Crouched && character.State != Character.States.Hang)
				{
					ScannerTripped();
				}
			}
			else if(pickUp != null)
			{
				if(!(pickUp is Coin) && !pickUp.rigidbody.IsSleeping())
				{
					ScannerTripped();
				}
			}
		}
	}
	
	private void ScannerTripped()
	{
		// vibrate!
		DoAbeDetetedByMotionSensorVibration();

		// Notifies scripted listeners of a scanner detection, using the Abe mask.
		ScriptedInputEvent( ScriptedEvent.ScriptedEventMethod.ScannerDetection,
				ScriptedEvent.ScriptedEventMask.Abe );

		m_player = null;
		m_bTrippedByExplosion = false;		
	}
	
	void SetMaterialProperties()
	{
		if (renderer != null)
		{
			renderer.sharedMaterial.SetColor("laserColor", laserColor);
			renderer.sharedMaterial.SetFloat("laserIntensity", laserIntensity);
			renderer.sharedMaterial.SetFloat("beamIntensity", beamIntensity);
			renderer.sharedMaterial.SetFloat("fadeOff", fadeOff);
			renderer.sharedMaterial.SetTexture("spreadTexture", m_spreadTexture);
            renderer.sharedMaterial.SetTexture("beamTexture", m_beamTexture);
		}
	}

	/// <summary>
	/// Restarts the cycle from the start position and rebuilds the mesh.
	/// </summary>
	public void ResetScanner()
	{
        m_sweepTime = 0.0f;
        m_totalSweepDuration = 2.0f * (sweepDuration + pauseDuration);
		if(!bDontDraw)
		{
			MakeMesh();
		}
	}

	#region Body detector
	private const float                   m_fastSweepSpeed = 3.0f;
	
	private float m_totalSweepDuration;

    private Texture2D m_beamTexture;
	private Transform                     m_player;


	/// <summary>
	/// Tracks Abe, or any pickup that is not a coin and is awake, as m_player; a later entry
	/// replaces an earlier one.
	/// </summary>
	void OnTriggerEnter( Collider collider )
	{
		PickUp cPickUp = collider.transform.GetComponent<PickUp>();
		// Exit skips the sleeping test, so a pickup that enters awake but leaves asleep still
		// clears m_player and stops the contact sound.
		if ((collider.transform.GetComponent< Abe >() != null) || ((cPickUp != null && !(cPickUp is Coin) && !cPickUp.rigidbody.IsSleeping())))
		{
			m_player = collider.transform;
			AkSoundEngine.PostEvent("Play_security_laser_contact", this.gameObject);
			m_bPlayingContactAudio = true;
			// When m_bWillClearShrykull is set, Abe entering this scanner also clears his
			// Shrykull.
			if(this.m_bWillClearShrykull && ( m_player == App.abe.transform ) )
			{
				App.abe.ClearShrykull();
			}
		}
	}
	void OnTriggerExit( Collider collider )
	{
		PickUp cPickUp = collider.transform.GetComponent<PickUp>();
		if ( (collider.transform.GetComponent< Abe >() != null) || ((cPickUp != null && !(cPickUp is Coin))))
		{
			m_player = null;
			AkSoundEngine.PostEvent("Stop_security_laser_contact", this.gameObject);
			m_bPlayingContactAudio = false;
		}
	}
	
	#endregion
	
	#region Serialization
	public class ScannerLaserObjectState : ScriptedObjectState
	{
		private const int nVersion = 0;
		
		public bool m_bSavedTrippedByExplosion;

		public float m_fSavedTotalSweepDuration;
		public float m_fSavedSweepTime;
		public bool m_bSavedHasPlayedStop;		
		
		public float m_fSavedSweepSpeed;
		public int m_nSavedPlayerReference;
		public bool m_bSavedPlayingContactAudio;
        public ScannerLaserObjectState() : base() { }
        private ScannerLaserObjectState( ScannerLaserObjectState state ) : base( state )
		{
			m_bSavedTrippedByExplosion = state.m_bSavedTrippedByExplosion;
			m_fSavedTotalSweepDuration = state.m_fSavedTotalSweepDuration;
			m_fSavedSweepTime = state.m_fSavedSweepTime;
			m_bSavedHasPlayedStop = state.m_bSavedHasPlayedStop;
			m_fSavedSweepSpeed = state.m_fSavedSweepSpeed;
			m_nSavedPlayerReference = state.m_nSavedPlayerReference;
			m_bSavedPlayingContactAudio = state.m_bSavedPlayingContactAudio;
		}
        public override ScriptedObjectState Clone()
		{ 
			return new ScannerLaserObjectState(this);
		}
		public override void IO()
		{
			// The version is written first; the order of these IO calls defines the saved layout.
			int savedObjectVersion = nVersion;
			IOStream.IO( ref savedObjectVersion );
			
			IOStream.IO( ref m_bSavedTrippedByExplosion );
			IOStream.IO( ref m_fSavedTotalSweepDuration );
			IOStream.IO( ref m_fSavedSweepTime );
			IOStream.IO( ref m_bSavedHasPlayedStop );	
			IOStream.IO( ref m_fSavedSweepSpeed );
			IOStream.IO( ref m_nSavedPlayerReference );
			IOStream.IO( ref m_bSavedPlayingContactAudio );
			base.IO();
		}
		public override ClassID GetClassID()
		{
			return ClassID.ScannerLaserObjectState;
		}
	};
	
	public override bool StoreState () 
	{	
		ObjectState = new ScannerLaserObjectState();
		ScannerLaserObjectState objectState = ObjectState as ScannerLaserObjectState;	

		objectState.m_bSavedTrippedByExplosion = m_bTrippedByExplosion;
		objectState.m_fSavedTotalSweepDuration = m_totalSweepDuration;
		objectState.m_fSavedSweepTime = m_sweepTime;
		objectState.m_bSavedHasPlayedStop = m_hasPlayedStop;	
		objectState.m_fSavedSweepSpeed = m_sweepSpeed;
		// The tracked body is saved as a transform reference and resolved back into a transform in
		// RestoreState.
		objectState.m_nSavedPlayerReference = Savable.GetTransformReference(m_player);
		objectState.m_bSavedPlayingContactAudio = m_bPlayingContactAudio;
		
		base.StoreState();
		return true;
	}

	public override void RestoreState (bool bForceRestore = false) 
	{
		if( !bForceRestore && WillResetOnLevelLoad() )
			return;
		
		ScannerLaserObjectState objectState = ObjectState as ScannerLaserObjectState;
	
		base.RestoreState(false);
		
		m_bTrippedByExplosion = objectState.m_bSavedTrippedByExplosion;
		m_totalSweepDuration = objectState.m_fSavedTotalSweepDuration;
		m_sweepTime = objectState.m_fSavedSweepTime;
		m_hasPlayedStop = objectState.m_bSavedHasPlayedStop;
		m_sweepSpeed = objectState.m_fSavedSweepSpeed;
		m_player = Savable.GetTransform( objectState.m_nSavedPlayerReference );
		m_bPlayingContactAudio = objectState.m_bSavedPlayingContactAudio;
		
		// The contact sound is always stopped first and replayed only if it was playing at save
		// time, so the audio matches the restored state.
		AkSoundEngine.PostEvent("Stop_security_laser_contact", this.gameObject);
		if(m_bPlayingContactAudio)
		{
			AkSoundEngine.PostEvent("Play_security_laser_contact", this.gameObject);
		}
	}

	public override bool UpdateState () { return StoreState(); }
	#endregion

	#region vibration
	/// <summary>
	/// Starts the device vibration for a motion-sensor alarm.
	/// </summary>
	protected void DoAbeDetetedByMotionSensorVibration()
	{
		App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.MotionSensorAlarmTirggered);
	}
	#endregion
}

/*
 * Draws height-based fog as one quad that fills the far end of its parent camera's view, and sends
 * its settings to the quad's material every frame. Initialize finds the parent camera on Start,
 * and again on each editor frame until it succeeds, resets the local transform and calls
 * CreatePlane. Update rebuilds the quad whenever the camera's field of view, aspect or far clip
 * changes. There are two sets of fog settings, the normal properties and the Return fields, and
 * the SetX methods and SetMaterialProperties pick between them from the App's m_bReturnToZulag
 * flag. Start captures initial and current values, LateUpdate writes the current snapshot back
 * while the properties sit at their initial values, and StoreState and RestoreState move both sets
 * through FogPlaneObjectState.
 */
using UnityEngine;

public class FogPlane : ScriptedObject
{
	public Color fogColor
	{
		get{ return m_fogColor; }
		set{ m_fogColor = value; }
	}
	
	public float fogDensity
	{
		get{ return m_fogDensity; }
		// Negative densities are clamped to 0; the material later receives a tenth of this value.
		set{ m_fogDensity = Mathf.Max( 0, value ); }
	}
	
	public float startDistance
	{
		get{ return m_startDistance; }
		set{ m_startDistance = Mathf.Max( 0, value ); }
	}
	
	public float height
	{
		get{ return m_height; }
		set{ m_height = value; }
	}

	public float heightFadeOff
	{
		get{ return m_heightFadeOff; }
		// Clamped at 0; the shader receives its reciprocal as inverseFadeOff.
		set{ m_heightFadeOff = Mathf.Max( 0, value ); }
	}

	public float zOffset
	{
		get{ return m_zOffset; }
		// Added to the camera's far clip distance to place the quad, so changing it makes Update
		// rebuild the mesh.
		set{ m_zOffset = value; }
	}

	public void SetColour(Color cColour)
	{	// To be called from the Sector Visibility Volumes
		// While the flag is set, the value goes only to the Return field, bypassing the property's
		// clamp, and the normal setting is left untouched; SetMaterialProperties shows it only on
		// planes with m_bZulagReturnable.
		if (App.getInstance().m_bReturnToZulag)
		{
			m_fogColorReturn = cColour;
		}
		else
		{
			fogColor = cColour;
		}
	}

	public void SetDensity(float fDensity)
	{	// To be called from the Sector Visibility Volumes
		if (App.getInstance().m_bReturnToZulag)
		{
			m_fogDensityReturn = fDensity;
		}
		else
		{
			fogDensity = fDensity;
		}
	}

	public void SetStartDistance(float fDistance)
	{	// To be called from the Sector Visibility Volumes
		if (App.getInstance().m_bReturnToZulag)
		{
			m_startDistanceReturn = fDistance;
		}
		else
		{
			startDistance = fDistance;
		}
	}

	public void SetHeight(float fheight)
	{	// To be called from the Sector Visibility Volumes
		if (App.getInstance().m_bReturnToZulag)
		{
			m_heightReturn = fheight;
		}
		else
		{
			height = fheight;
		}
	}

	public void SetHeightFadeOff(float fHeightFadeOff)
	{	// To be called from the Sector Visibility Volumes
		if (App.getInstance().m_bReturnToZulag)
		{
			m_heightFadeOffReturn = fHeightFadeOff;
		}
		else
		{
			heightFadeOff = fHeightFadeOff;
		}
	}

	void CreatePlane()
	{
		// Needs the camera found by Initialize; without one nothing is built.
		if ( m_camera != null )
		{
			MeshFilter kMeshFilterComponent = GetComponent<MeshFilter>();
			if ( kMeshFilterComponent == null )
			{
				kMeshFilterComponent = gameObject.AddComponent<MeshFilter>();
			}
			
			MeshRenderer kMeshRendererComponent = GetComponent<MeshRenderer>();
			if ( kMeshRendererComponent == null )
			{
				kMeshRendererComponent = gameObject.AddComponent<MeshRenderer>();
				// Only a renderer created here gets shadows switched off; an existing renderer
				// keeps its settings.
				kMeshRendererComponent.castShadows = false;
				kMeshRendererComponent.receiveShadows = false;
			}
			
			
			// A material already on the renderer is kept, so one assigned in the editor is used
			// instead of the shader looked up here.
			if ( kMeshRendererComponent.sharedMaterial == null )
			{
				kMeshRendererComponent.sharedMaterial = new Material( Shader.Find( "JAW/Fog Plane" ) );
			}
	
			// Store these for updating
			m_currentFieldOfView = m_camera.fieldOfView;
			m_currentAspect = m_camera.aspect;
			// Update compares these three cached values against the camera to decide whether to
			// rebuild.
			m_currentFarClip = ( m_camera.farClipPlane + zOffset );
				   
			Mesh planeMesh = new Mesh();
			
			// These are the half extents of the frustum at the far distance: with a 60 degree FOV,
			// far clip 1000, zOffset 0 and aspect 16:9, halfFov is 30, the half height is 1000 *
			// tan 30° ≈ 577.4 and the half width ≈ 1026.4.
			float halfFov = m_currentFieldOfView * 0.5f;
	
			// heights of the four Vertices
			float heightFrustum = m_currentFarClip * Mathf.Tan( Mathf.Deg2Rad * ( halfFov ) );
			
			// widths of the four Vertices
			float widthFrustum = heightFrustum * m_currentAspect;
			
			Vector3[] vertices = new Vector3[4];
			vertices[0].x = -widthFrustum;
			vertices[0].y = -heightFrustum;
			// All four corners sit one unit in front of that distance in the camera's local space,
			// which Initialize makes the plane's own space by resetting its transform.
			vertices[0].z = m_currentFarClip - 1.0f;
			vertices[1].x = widthFrustum;
			vertices[1].y = -heightFrustum;
			vertices[1].z = m_currentFarClip - 1.0f;
			vertices[2].x = widthFrustum;
			vertices[2].y = heightFrustum;
			vertices[2].z = m_currentFarClip - 1.0f;
			vertices[3].x = -widthFrustum;
			vertices[3].y = heightFrustum;
			vertices[3].z = m_currentFarClip - 1.0f;
			
			// The two triangles, 0-3-1 and 1-3-2, are wound clockwise as seen from the camera
			// looking down +z, which Unity renders as front faces.
			int[] triangles = new int[6];
			
			// back to front first quad
			triangles[0] = 0;
			triangles[1] = 3;
			triangles[2] = 1;
			
			// seconed quad
			triangles[3] = 1;
			triangles[4] = 3;
			triangles[5] = 2;
			
			planeMesh.vertices = vertices;
			planeMesh.triangles = triangles;
			
			GetComponent<MeshFilter>().sharedMesh = planeMesh;
			
			planeMesh.Optimize();
		}
	}
	
	void Initialize()
	{
		// Runs only until a camera is found, so later per-frame editor calls do nothing;
		// RestoreState clears m_camera to force the lookup again.
		if ( m_camera == null && transform.parent != null)
		{
			m_camera = transform.parent.GetComponent<Camera>();
			
			if ( m_camera != null )
			{
				// Adds depth-texture rendering to the camera's mode without clearing its other
				// flags.
				m_camera.depthTextureMode |= DepthTextureMode.Depth;
				
				// An identity local transform puts the quad's camera-space vertices exactly on the
				// camera's frustum.
				transform.localRotation = Quaternion.identity;
				transform.localPosition = Vector3.zero;
				transform.localScale = Vector3.one;
			
				CreatePlane();				
				SetMaterialProperties();
			}
		}
	}
	
	void Start()
	{
		// Store Initial Values
		m_initalColor = fogColor;
		m_initalDensity = fogDensity;
		m_initalDistance = startDistance;
		m_initalHeight = height;
		m_initalFadeOff = heightFadeOff;
		
		// Store Values can be changed via properties
		m_currentColor = fogColor;
		m_currentDensity = fogDensity;
		m_currentDistance = startDistance;
		m_currentHeight = height;
		m_currentFadeOff = heightFadeOff;
		
		// Initialize comes last; a parent without a Camera leaves the plane unbuilt until a later
		// editor Update or a RestoreState retries.
		Initialize();
	}
	
	/// <summary>
	/// Compares all five properties exactly against the values captured in Start; any single
	/// difference returns false.
	/// </summary>
	public bool isInitalValues()
	{
		if (fogColor != m_initalColor)
			return false;
			
		if (fogDensity != m_initalDensity)
			return false;
			
		if (startDistance != m_initalDistance)
			return false;
			
		if (height != m_initalHeight)
			return false;
			
		if (heightFadeOff != m_initalFadeOff)
			return false;
			
		return true;
	}

	void Update()
	{
		if ( m_camera == null )
		{
		}
		
		// In the editor the camera lookup and the material upload run every frame, so a newly
		// added parent camera or a changed field shows at once.
		if ( Application.isEditor )
		{
			Initialize();
			SetMaterialProperties();
		}

		if ( m_camera != null )
		{
			// A rebuild happens when the mesh is gone or any cached camera value differs; e.g.
			// changing the far clip from 1000 to 500 rebuilds the quad at z 499.
			if ( GetComponent<MeshFilter>().sharedMesh == null 
			    || m_currentFieldOfView != m_camera.fieldOfView 
			    || m_currentAspect != m_camera.aspect 
			    || m_currentFarClip != ( m_camera.farClipPlane + zOffset ) )
			{
				CreatePlane();
			}
		}
		
		// Store Values can be changed via properties
		m_currentColor = fogColor;
		m_currentDensity = fogDensity;
		m_currentDistance = startDistance;
		m_currentHeight = height;
		m_currentFadeOff = heightFadeOff;
	}

	void LateUpdate()
	{
		// Run If Values are still the initial ones
		if (isInitalValues())
		{
			// Writes back the snapshot taken at the end of Update or in RestoreState; e.g. if
			// density was 8 at that snapshot and another script then set all five properties back
			// to their Start values, density returns to 8 here.
			fogColor = m_currentColor;
			fogDensity = m_currentDensity;
			startDistance = m_currentDistance;
			height = m_currentHeight;
			heightFadeOff = m_currentFadeOff;		
		}

		// Runs every frame after the write-back, so the material reflects the values settled for
		// this frame.
		SetMaterialProperties();
	}

	public void SetMaterialProperties()
	{
		// Nothing is sent unless the component has a renderer that holds a material.
		if ( renderer != null && renderer.sharedMaterial != null )
		{
			// Return values apply only when the App exists, this plane opted in through
			// m_bZulagReturnable and the App's flag is set.
			if ( App.getInstance() != null && m_bZulagReturnable && App.getInstance().m_bReturnToZulag == true )
			{
				renderer.sharedMaterial.SetColor("fogColor", m_fogColorReturn);
				
				// Density is scaled to a tenth for the shader, e.g. 5 becomes 0.5, and fade-off is
				// sent as its reciprocal, e.g. 10 becomes 0.1.
				renderer.sharedMaterial.SetFloat("fogDensity", m_fogDensityReturn * 0.1f);
				
				renderer.sharedMaterial.SetFloat("startDistance", m_startDistanceReturn);
				
				renderer.sharedMaterial.SetFloat("height", m_heightReturn);

				renderer.sharedMaterial.SetFloat("inverseFadeOff", 1.0f / m_heightFadeOffReturn);
			}
			else
			{
				renderer.sharedMaterial.SetColor("fogColor", fogColor);
				
				renderer.sharedMaterial.SetFloat("fogDensity", fogDensity * 0.1f);
				
				renderer.sharedMaterial.SetFloat("startDistance", startDistance);
				
				renderer.sharedMaterial.SetFloat("height", height);

				renderer.sharedMaterial.SetFloat("inverseFadeOff", 1.0f / heightFadeOff);		
			}
		}
	}

	public override bool StoreState()
	{
		// Each call replaces the previous state object with a fresh one holding both the normal
		// and the Return settings.
		ObjectState = new FogPlaneObjectState();
		FogPlaneObjectState tState = ObjectState as FogPlaneObjectState;

        tState.m_savedFogColor = fogColor;
		tState.m_savedFogDensity = fogDensity;
		tState.m_savedStartDistance = startDistance;
		tState.m_savedHeight = height;
		tState.m_savedHeightFadeOff = heightFadeOff;

        tState.m_cSavedFogColorReturn = m_fogColorReturn;
        tState.m_fSavedFogDensityReturn = m_fogDensityReturn;
        tState.m_fSavedStartDistanceReturn = m_startDistanceReturn;
        tState.m_fSavedHeightReturn = m_heightReturn;
        tState.m_fSavedHeightFadeOffReturn = m_heightFadeOffReturn;

		// The base class stores its own part after the fog fields are filled.
		base.StoreState();

		return true;
	}
	
	public override void RestoreState(bool bForceRestore = false)
	{
		if( !bForceRestore)
    	{
			// Unless the restore is forced, objects that reset on level load keep their scene
			// values and skip the restore.
			if( WillResetOnLevelLoad() )
			{
				return;
			}
		}

        FogPlaneObjectState tState = ObjectState as FogPlaneObjectState;

		// The base state is restored first, without forcing.
		base.RestoreState(false);
		
		// Assigned through the properties, so the clamps apply again.
		fogColor = tState.m_savedFogColor;
		fogDensity = tState.m_savedFogDensity;
		startDistance = tState.m_savedStartDistance;
		height = tState.m_savedHeight;
		heightFadeOff = tState.m_savedHeightFadeOff;

		// The current snapshot is set to the restored values so LateUpdate cannot write pre-load
		// values back.
		m_currentColor = fogColor;
		m_currentDensity = fogDensity;
		m_currentDistance = startDistance;
		m_currentHeight = height;
		m_currentFadeOff = heightFadeOff;

        // False only when IO read a stream older than version 1, which has no Return values; in
        // every other case the saved Return values are applied.
        if (tState.m_bRestoreSaveVersion1Values == true)
        {
            m_fogColorReturn = tState.m_cSavedFogColorReturn;
            m_fogDensityReturn = tState.m_fSavedFogDensityReturn;
            m_startDistanceReturn = tState.m_fSavedStartDistanceReturn;
            m_heightReturn = tState.m_fSavedHeightReturn;
            m_heightFadeOffReturn = tState.m_fSavedHeightFadeOffReturn;
        }
		
		// Force cached camera to be nil it could be bad after loading
		m_camera = null;

		// With m_camera cleared, Initialize looks up the parent camera again, resets the transform
		// and rebuilds the quad and the material.
		Initialize();
	}

	public override bool UpdateState()
	{
		// Updating takes a whole new snapshot rather than patching the existing one.
		return StoreState();
	}

	public override void StreamVolumeActive(bool active)
	{
	}

	/// <summary>
	/// Save state for a FogPlane: holds the normal and Return fog settings and serializes them
	/// through IOStream.
	/// </summary>
	public class FogPlaneObjectState : ScriptedObjectState
	{
		private const int            nVersion      = 0;

		public Color             	m_savedInitalFogColor;
		public float					m_savedInitalFogDensity;
		public float					m_savedInitalStartDistance;
		public float					m_savedInitalHeight;
		public float					m_savedInitalHeightFadeOff;

		public Color             	m_savedFogColor;
		public float					m_savedFogDensity;
		public float					m_savedStartDistance;
		public float					m_savedHeight;
		public float					m_savedHeightFadeOff;

        public Color                m_cSavedFogColorReturn;
        public float                m_fSavedFogDensityReturn;
        public float                m_fSavedStartDistanceReturn;
        public float                m_fSavedHeightReturn;
        public float                m_fSavedHeightFadeOffReturn;
        public bool                 m_bRestoreSaveVersion1Values = true; ///////////////////////////////////////////////NOTE : - IO needs to read back inorder to cancel skipping setting vars

        public FogPlaneObjectState()
		{

		}
        /// <summary>
        /// Copy constructor used by Clone; it copies the normal and Return settings after the base
        /// state.
        /// </summary>
        private FogPlaneObjectState(FogPlaneObjectState state)
            : base(state)
		{
            m_savedFogColor = state.m_savedFogColor;
            m_savedFogDensity = state.m_savedFogDensity;
            m_savedStartDistance = state.m_savedStartDistance;
            m_savedHeight = state.m_savedHeight;
            m_savedHeightFadeOff = state.m_savedHeightFadeOff;

            m_cSavedFogColorReturn = state.m_cSavedFogColorReturn;
            m_fSavedFogDensityReturn = state.m_fSavedFogDensityReturn;
            m_fSavedStartDistanceReturn = state.m_fSavedStartDistanceReturn;
            m_fSavedHeightReturn = state.m_fSavedHeightReturn;
            m_fSavedHeightFadeOffReturn = state.m_fSavedHeightFadeOffReturn;
        }

        public override ScriptedObjectState  Clone()
		{
            return new FogPlaneObjectState(this);
		}

		public override void	IO()
		{
			int     nVersion = 0;

			// A version number of 0 is written first on save and consumed on load.
			IOStream.IO(ref nVersion);

			IOStream.IO(ref m_savedInitalFogColor);
			IOStream.IO(ref m_savedInitalFogDensity);
			IOStream.IO(ref m_savedInitalStartDistance);
			IOStream.IO(ref m_savedInitalHeight);
			IOStream.IO(ref m_savedInitalHeightFadeOff);

			IOStream.IO(ref m_savedFogColor);
			IOStream.IO(ref m_savedFogDensity);
			IOStream.IO(ref m_savedStartDistance);
			IOStream.IO(ref m_savedHeight);
			IOStream.IO(ref m_savedHeightFadeOff);
            // Fields are written and read in this fixed order; the Return block depends on the
            // stream's own version, so streams below version 1 hold only the initial and normal
            // blocks.
            if (IOStream.GetCurrentVersion() >= 1)
            {
                IOStream.IO(ref m_cSavedFogColorReturn);
                IOStream.IO(ref m_fSavedFogDensityReturn);
                IOStream.IO(ref m_fSavedStartDistanceReturn);
                IOStream.IO(ref m_fSavedHeightReturn);
                IOStream.IO(ref m_fSavedHeightFadeOffReturn);
                m_bRestoreSaveVersion1Values = true;
            }
            else if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
            {//an older stream has no Return values, so RestoreState must not set them from this state
                m_bRestoreSaveVersion1Values = false;
            }
			
			// The base class data follows the fog fields in the stream.
			base.IO();
		}
		
		public override SaveLoad.ClassID	GetClassID()
		{
			return (SaveLoad.ClassID.FogPlaneObjectState);
		}
	}

	/// <summary>
	/// Property values captured in Start and compared by isInitalValues.
	/// </summary>
	private Color m_initalColor = Color.white;
	private float m_initalDensity;
	private float m_initalDistance;
	private float m_initalHeight;
	private float m_initalFadeOff;

	/// <summary>
	/// Snapshot of the properties from the end of Update or from RestoreState, written back in
	/// LateUpdate.
	/// </summary>
	private Color m_currentColor = Color.white;
	private float m_currentDensity;
	private float m_currentDistance;
	private float m_currentHeight;
	private float m_currentFadeOff;

	/// <summary>
	/// Backing fields serialized by the editor; the defaults give density 5, start distance 15 and
	/// fade-off 10.
	/// </summary>
	[SerializeField]
	private Color m_fogColor = Color.white;
	[SerializeField]
	private float m_fogDensity = 5.0f;
	[SerializeField]
	private float m_startDistance = 15.0f;

	[SerializeField]
	private float m_heightFadeOff = 10.0f; 
	[SerializeField]
	private float m_height = 0.0f;
	[SerializeField]
	private float m_zOffset = 0.0f;

	/// <summary>
	/// Camera on the parent, found by Initialize; it is null until found and again after
	/// RestoreState.
	/// </summary>
	private Camera m_camera = null;

	/// <summary>
	/// Camera values used for the last built quad; the far clip includes zOffset.
	/// </summary>
	private float m_currentFieldOfView;
	private float m_currentAspect;
	private float m_currentFarClip;

    public bool m_bZulagReturnable = false; // Used to determine if this object should return to zulag.
	/// <summary>
	/// Fog settings used instead of the normal ones while the App's return flag is set; the SetX
	/// methods write them, and they are saved from stream version 1 on.
	/// </summary>
	public Color m_fogColorReturn;
    public float m_fogDensityReturn;
    public float m_startDistanceReturn;
    public float m_heightReturn;
    public float m_heightFadeOffReturn;
}

/*
 * While a chosen activator object is inside this box trigger, each frame maps its position along
 * the box's local x axis (or y when m_bVertical is set) to a blend factor. It lerps leftSettings
 * toward rightSettings by that factor and writes the enabled properties to the fog plane. On exit
 * it snaps the fog to the end settings on the side of the box centre where the activator left.
 * Start must cache the box collider before Update or OnTriggerExit read its centre and size.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class FogPlaneTrigger : MonoBehaviour
{
	/// <summary>
	/// The setters clamp density, startDistance and heightFadeOff to zero or above, while color and
	/// height are unclamped; values set in the inspector go straight into the serialized fields
	/// without passing these setters.
	/// </summary>
	[System.Serializable]
	public class FogPlaneSettings
	{	
		[SerializeField]
		private float m_height	 				= 0;
		[SerializeField]
		private Color m_color 					= Color.white;
		[SerializeField]
		private float m_density 				= 5f;
		[SerializeField]
		private float m_startDistance 			= 15f;
		[SerializeField]
		private float m_heightFadeOff 			= 10f;
		
		public Color color
		{
			get{ return m_color; }
			set{ m_color = value; }
		}
		
		public float density
		{
			get{ return m_density; }
			// A negative input is stored as 0, e.g. -3 becomes 0.
			set{ m_density = Mathf.Max (0.0f, value); }
		}
		
		public float startDistance
		{
			get{ return m_startDistance; }
			set{ m_startDistance = Mathf.Max (0.0f, value); }
		}
		
		public float height
		{
			get{ return m_height; }
			set{ m_height = value; }
		}
		
		public float heightFadeOff
		{
			get{ return m_heightFadeOff; }
			set{ m_heightFadeOff = Mathf.Max (0.0f, value); }
		}
	}

	//--------------------------------------------------
	#region SERIALIZED_FIELDS
	//--------------------------------------------------
	[SerializeField]
	private FogPlane m_fogPlane					= null;
	[SerializeField]
	private Transform m_activator				= null;
	[SerializeField]
	private Interpolation.Method m_interpolator	= Interpolation.Method.Linear;

	[SerializeField]
	private bool m_enableColor 					= true;
	[SerializeField]
	private bool m_enableDensity 				= true;
	[SerializeField]
	private bool m_enableStartDistance 			= false;
	[SerializeField]
	private bool m_enableHeight					= false;
	[SerializeField]
	private bool m_enableHeightFadeOff 			= false;
	#endregion
	private BoxCollider m_boxCollider			= null;
	/// <summary>
	/// Set on entering and cleared on leaving; Update blends only while it is true.
	/// </summary>
	private bool m_active						= false;

	/// <summary>
	/// False blends along local x, true along local y, where "left" then means the lower y end of
	/// the box.
	/// </summary>
	public 	bool	m_bVertical 				= false;


	//--------------------------------------------------
	#region VARIABLES
	//--------------------------------------------------
	public FogPlaneSettings leftSettings 		  	= new FogPlaneSettings();
	public FogPlaneSettings rightSettings 		  	= new FogPlaneSettings();
	#endregion
	#region
	//--------------------------------------------------
	#region GETTERS SETTERS
	//--------------------------------------------------
	public FogPlane fogPlane
	{
		get{ return m_fogPlane; }
		set{ m_fogPlane = value; }
	}
	
	public Transform activator
	{
		get{ return m_activator; }
		set{ m_activator = value; }
	}

	//--------------------------------------------------
	#region SHADER_SETTINGS
	//--------------------------------------------------
	public Interpolation.Method interpolator
	{
		get{ return m_interpolator; }
		set{ m_interpolator = value; }
	}
	
	public bool enableColor
	{
		get{ return m_enableColor; }
		set{ m_enableColor = value; }
	}

	public bool enableDensity
	{
		get{ return m_enableDensity; }
		set{ m_enableDensity = value; }
	}
	
	public bool enableStartDistance
	{
		get{ return m_enableStartDistance; }
		set{ m_enableStartDistance = value; }
	}
	
	public bool enableHeight
	{
		get{ return m_enableHeight; }
		set{ m_enableHeight = value; }
	}

	public bool enableHeightFadeOff
	{
		get{ return m_enableHeightFadeOff; }
		set{ m_enableHeightFadeOff = value; }
	}
	
	#endregion
	#endregion
	#endregion

	
	//--------------------------------------------------
	#region FUNCTIONS
	//--------------------------------------------------
	private void Start()
	{
		m_boxCollider = GetComponent<BoxCollider>();
	}
	
	/// <summary>
	/// Writes only the properties whose enable flag is set, so disabled ones keep whatever value
	/// the fog plane already holds, then pushes them once with SetMaterialProperties; it does
	/// nothing when no fog plane is assigned.
	/// </summary>
	private void UpdateFogPlane(FogPlaneSettings settings)
	{
		if (m_fogPlane != null)
		{
			if (m_enableColor)
			{
				m_fogPlane.SetColour(settings.color);
			}
			
			if (m_enableDensity)
			{
				m_fogPlane.SetDensity(settings.density);
			}
			
			if (m_enableStartDistance)
			{
				m_fogPlane.SetStartDistance(settings.startDistance);
			}
			
			if (m_enableHeight)
			{
				m_fogPlane.SetHeight(settings.height);
			}
			
			if (m_enableHeightFadeOff)
			{
				m_fogPlane.SetHeightFadeOff(settings.heightFadeOff);
			}

			m_fogPlane.SetMaterialProperties();
		}
	}
	
	/// <summary>
	/// Every field is blended whatever the enable flags; UpdateFogPlane does the filtering.
	/// Mathf.Lerp and Color.Lerp clamp t to 0..1, so for left density 5, right density 1 and t 0.25
	/// the result is 4.
	/// </summary>
	private FogPlaneSettings BlendSettings(float t)
	{
		FogPlaneSettings settings =  new FogPlaneSettings();
		settings.color			= Color.Lerp(leftSettings.color, rightSettings.color, t);
		settings.density		= Mathf.Lerp(leftSettings.density, rightSettings.density, t);
		settings.startDistance 	= Mathf.Lerp(leftSettings.startDistance, rightSettings.startDistance, t);
		settings.height 		= Mathf.Lerp(leftSettings.height, rightSettings.height, t);
		settings.heightFadeOff	= Mathf.Lerp(leftSettings.heightFadeOff, rightSettings.heightFadeOff, t);
		return settings;
	}
	
	private void Update()
	{
		if (m_active)
		{
			//Horizontal Change
			if(!m_bVertical)
			{
				// m_boxCollider stays null until Start has run, so this guard also covers frames
				// before Start.
				if (activator != null && m_boxCollider != null)
				{
					// InverseTransformPoint puts the activator into the same local space as the
					// collider's centre and size, including this object's scale.
					Vector3 local = transform.InverseTransformPoint(activator.position);
					// Example: centre.x 0 and size.x 10 give min -5 and max 5; an activator at
					// local x 2.5 passes 7.5 and 10 to the interpolation function.
					float min = m_boxCollider.center.x - m_boxCollider.size.x * 0.5f;
					float max = m_boxCollider.center.x + m_boxCollider.size.x * 0.5f;
					
					// The function is picked by the enum's integer value, so the enum order must
					// line up with the Functions array.
					float t = Interpolation.Functions[(int)interpolator].Invoke(local.x - min, max - min);
					UpdateFogPlane(BlendSettings(t));
				}
			}
			else //Vertical Change
			{
				if (activator != null && m_boxCollider != null)
				{
					Vector3 local = transform.InverseTransformPoint(activator.position);
					float min = m_boxCollider.center.y - m_boxCollider.size.y * 0.5f;
					float max = m_boxCollider.center.y + m_boxCollider.size.y * 0.5f;
					
					float t = Interpolation.Functions[(int)interpolator].Invoke(local.y - min, max - min);
					UpdateFogPlane(BlendSettings(t));
				}
			}
		}
	}
	
	/// <summary>
	/// Only the activator's own collider starts blending; other colliders entering the box are
	/// ignored.
	/// </summary>
	private void OnTriggerEnter(Collider collider)
	{
		if (collider != null && activator != null && collider.gameObject == activator.gameObject)
		{
			m_active = true;
		}
	}
	
	private void OnTriggerExit(Collider collider)
	{
		if (collider != null && activator != null && collider.gameObject == activator.gameObject)
		{
			// Snapping to an end's settings replaces the last blended frame, which may be an
			// in-between value when the activator moves fast.
			if(!m_bVertical)
			{
				m_active = false;
				
				Vector3 local = transform.InverseTransformPoint(activator.position);
				float min = m_boxCollider.center.x - m_boxCollider.size.x * 0.5f;
				float max = m_boxCollider.center.x + m_boxCollider.size.x * 0.5f;
				
				// With min -5 and max 5 the midpoint is 0, so leaving at local x -5.2 applies
				// leftSettings.
				if (local.x < (min + max) * 0.5f)
				{
					UpdateFogPlane(leftSettings);
				}
				else
				{
					UpdateFogPlane(rightSettings);
				}
			}
			else
			{
				m_active = false;
				
				Vector3 local = transform.InverseTransformPoint(activator.position);
				float min = m_boxCollider.center.y - m_boxCollider.size.y * 0.5f;
				float max = m_boxCollider.center.y + m_boxCollider.size.y * 0.5f;
				
				// The same midpoint test on the y axis; leaving below the centre applies
				// leftSettings.
				if (local.y < (min + max) * 0.5f)
				{
					UpdateFogPlane(leftSettings);
				}
				else
				{
					UpdateFogPlane(rightSettings);
				}
			}
		}
	}
	#endregion
}

/*
 * Blends a directional light's colour and intensity as an activator crosses this box trigger along
 * its local X axis. Each frame, Update checks whether the activator's collider bounds overlap this
 * collider's bounds. While they overlap, the activator's local X runs through the chosen
 * interpolation function, and the result mixes leftSettings into rightSettings. On the frame the
 * overlap ends, the light takes one side's settings outright. StoreState and RestoreState save and
 * put back the light's current colour and intensity.
 */
using UnityEngine;
using AddComponentMenu = UnityEngine.AddComponentMenu;
using RequireComponent = UnityEngine.RequireComponent;
using SerializeField = UnityEngine.SerializeField;

[AddComponentMenu("Scripts/Lighting/DirectionalLightPlaneTrigger")]
[RequireComponent(typeof(BoxCollider))]
public class DirectionalLightPlaneTrigger : ScriptedObject
{
	public UnityEngine.Light DLightPlane
	{
		get
		{
			return m_dLight;
		}
		set
		{
			m_dLight = value;
		}
	}

	public Transform activator
	{
		get
		{
			return m_activator;
		}
		set
		{
			m_activator = value;
		}
	}

	public Interpolation.Method interpolator
	{
		get
		{
			return m_interpolator;
		}
		set
		{
			m_interpolator = value;
		}
	}

	public bool enableColor
	{
		get
		{
			return m_enableColor;
		}
		set
		{
			m_enableColor = value;
		}
	}

	public bool enableIntensity
	{
		get
		{
			return m_enableIntensity;
		}
		set
		{
			m_enableIntensity = value;
		}
	}
	
	[System.Serializable]
	public class DLightSettings
	{
		public Color color
		{
			get
			{
				return m_color;
			}
			set
			{
				m_color = value;
			}
		}

		public float intensity
		{
			get
			{
				return m_intensity;
			}
			set
			{
				m_intensity = value;
			}
		}
		
		[SerializeField]
		private Color m_color = Color.white;
		[SerializeField]
		private float m_intensity = 1.0f;
	}

	/// <summary>
	/// Puts this object on the trigger physics layer before the base ScriptedObject setup runs.
	/// </summary>
	private void Awake()
	{
		gameObject.layer = PhysicsMasks.TriggerLayer;
		base.Awake();
	}

	private void Start()
	{
		// Cached for the local X extent; the blending branch in Update is skipped while this is
		// still null.
		m_boxCollider = GetComponent<BoxCollider>();
	}

	/// <summary>
	/// A channel whose enable flag is off keeps whatever value the light already had, and nothing
	/// is written when no light is assigned.
	/// </summary>
	private void UpdateDLightPlane(DLightSettings settings)
	{
		if(m_dLight != null)
		{
			if (m_enableColor)
			{
				m_dLight.color = settings.color;
			}

			if (m_enableIntensity)
			{
				m_dLight.intensity = settings.intensity;
			}
		}
	}

	/// <summary>
	/// Color.Lerp and Mathf.Lerp clamp t to 0..1, so t of 0 gives leftSettings and 1 gives
	/// rightSettings; t of 0.25 between intensities 1 and 3 gives 1.5.
	/// </summary>
	private DLightSettings BlendSettings(float t)
	{
		DLightSettings settings = new DLightSettings();
		settings.color = Color.Lerp(leftSettings.color, rightSettings.color, t);
		settings.intensity = Mathf.Lerp(leftSettings.intensity, rightSettings.intensity, t);
		
		return settings;
	}

	private void Update()
	{
		if(activator != null)
		{
			// The activator must carry a Collider; the test compares world-space bounding boxes,
			// not exact shapes.
			if(collider.bounds.Intersects(activator.GetComponent<Collider>().bounds))
			{
				m_active = true;
			}
			else if(m_active)
			{
				m_active = false;
			
				Vector3 activatorLocalPosition = transform.InverseTransformPoint(activator.position);

				float minX = m_boxCollider.center.x - m_boxCollider.size.x * 0.5f;
				float maxX = m_boxCollider.center.x + m_boxCollider.size.x * 0.5f;

				// The exit side is judged against the box centre: an activator leaving with local
				// X below the midpoint gets leftSettings, otherwise rightSettings.
				if (activatorLocalPosition.x < (minX + maxX) * 0.5f)
				{
					UpdateDLightPlane(leftSettings);
				}
				else
				{
					UpdateDLightPlane(rightSettings);
				}
			}
		}
		
		if (m_active && 
		    activator != null && 
		    m_boxCollider != null )
		{
			Vector3 activatorLocalPosition = transform.InverseTransformPoint(activator.position);

			float minX = m_boxCollider.center.x - m_boxCollider.size.x * 0.5f;
			float maxX = m_boxCollider.center.x + m_boxCollider.size.x * 0.5f;

			// Example: centre.x 0 and size.x 4 give minX -2 and maxX 2, so an activator at local x
			// 1 passes offset 3 and width 4, and the function's result becomes the blend factor.
			float localX = Interpolation.Functions[(int)interpolator](activatorLocalPosition.x - minX, maxX - minX);
			
			UpdateDLightPlane(BlendSettings(localX));
		}
	}
	
	public override bool StoreState()
	{
		// A fresh state object replaces any earlier one, capturing the light as it is at this
		// moment.
		ObjectState = new LightTriggerObjectState();
		
		LightTriggerObjectState state = ObjectState as LightTriggerObjectState;
		state.m_savedLightColour = m_dLight.color;
		state.m_savedLightIntensity = m_dLight.intensity;

		base.StoreState();
		return true;
	}

	public override void RestoreState(bool bForceRestore = false)
	{
		// Unless forced, an object that resets on level load keeps its scene values instead of the
		// saved ones.
		if (!bForceRestore && WillResetOnLevelLoad())
		{
			return;
		}
		
		LightTriggerObjectState state = ObjectState as LightTriggerObjectState;
		
		base.RestoreState(false);
		
		m_dLight.color = state.m_savedLightColour;
		m_dLight.intensity = state.m_savedLightIntensity;
	}

	public override bool UpdateState()
	{
		return StoreState();
	}

	public class LightTriggerObjectState : ScriptedObjectState
	{
		private const int nVersion = 0;
		
		public Color m_savedLightColour;
		public float m_savedLightIntensity;
		
		public LightTriggerObjectState()
		{
		}
		
		private LightTriggerObjectState(LightTriggerObjectState state)
			: base(state)
		{
			m_savedLightColour = state.m_savedLightColour;
			m_savedLightIntensity = state.m_savedLightIntensity;
		}
		
		public override ScriptedObjectState Clone()
		{
			return new LightTriggerObjectState(this);
		}
		
		public override void IO()
		{
			int nCurrentVersion = nVersion;
			// The version value passes through the stream before the fields; its value afterwards
			// is not used here.
			IOStream.IO(ref nCurrentVersion);
			
			IOStream.IO(ref m_savedLightColour);
			IOStream.IO(ref m_savedLightIntensity);
			
			base.IO();
		}
		
		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.LightTriggerObjectState;
		}
	}
	
	[SerializeField]
	private UnityEngine.Light m_dLight			= null;
	[SerializeField]
	private Transform m_activator				= null;
	[SerializeField]
	private Interpolation.Method m_interpolator = Interpolation.Method.Linear;
	[SerializeField]
	private bool m_enableColor = true;
	[SerializeField]
	private bool m_enableIntensity = true;
	
	public DLightSettings leftSettings = new DLightSettings();
	public DLightSettings rightSettings = new DLightSettings();

	private BoxCollider m_boxCollider			= null;
	
	private bool m_active						= false;
}

/*
 * Sets the intensity of two lights from where an activator is across this object's box trigger.
 * While the activator's bounds overlap the box, every frame feeds its local x position through the
 * chosen interpolation function. Each light is then blended between its left and right intensity.
 * When the activator leaves, both lights jump to their left or right values, depending on which
 * half it left from. Only the two intensities are saved.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[AddComponentMenu("Scripts/Lighting/LightToggle")]

public class LightToggle : ScriptedObject {

	[System.Serializable]
	public class DLightSettings {
		[SerializeField]
		private float		m_intensityLeft		= 1.0f;
		[SerializeField]
		private float		m_intensityRight	= 1.0f;
		private float		m_intensity		= 1.0f;

		public float intensityLeft
		{
			get { return m_intensityLeft; }
			set { m_intensityLeft = value; }
		}

		public float intensityRight
		{
			get { return m_intensityRight; }
			set { m_intensityRight = value; }
		}

		public float intensity
		{
			get { return m_intensity; }
			set { m_intensity = value; }
		}
	}

	public class LightToggleObjectState : ScriptedObjectState
	{
		public float	m_savedLight1Intensity = 0.0f;
		public float	m_savedLight2Intensity = 0.0f;
	
		public LightToggleObjectState() {}

		private LightToggleObjectState(LightToggleObjectState state) : base(state)
		{
			m_savedLight1Intensity = state.m_savedLight1Intensity;
			m_savedLight2Intensity = state.m_savedLight2Intensity;
		}

		public override ScriptedObjectState Clone()
		{
			return new LightToggleObjectState(this);
		}
	}

    [SerializeField]
    private Light m_dLight1;

	public Light DLight1
	{
		get { return m_dLight1; }
		set { m_dLight1 = value; }
	}

    [SerializeField]
    private Light m_dLight2;

	public Light DLight2
	{
		get { return m_dLight2; }
		set { m_dLight2 = value; }
	}
	

	public Transform Activator
	{
		get { return m_activator; }
		set { m_activator = value; }
	}

	[SerializeField]
	private Transform m_activator;

	/// <summary>
	/// When true, the blending follows Activator. When false, it follows the player's transform.
	/// </summary>
	public bool isActivator
	{
		get { return m_bactivator; }
		set { m_bactivator = value; }
	}

	[SerializeField]
    private bool											m_bactivator;

    public DLightSettings Settings1 = new DLightSettings();
    public DLightSettings Settings2 = new DLightSettings();

    private BoxCollider m_boxCollider;

    private bool m_active = false;

	// interpolation category
	public Interpolation.Method interpolator
	{
		get { return m_interpolator; }
		set { m_interpolator = value; }
	}

    [SerializeField]
    private Interpolation.Method m_interpolator = Interpolation.Method.Linear;

	private void Awake()
	{
	    gameObject.layer = PhysicsMasks.TriggerLayer;
	    
	    base.Awake();
	}

	private void Start()
	{
        // While this is null, Update skips the blending.
        m_boxCollider = GetComponent<BoxCollider>();
    }

	private void UpdateLightToggle(DLightSettings settings, Light light)
	{
	    light.intensity = settings.intensity;
	}

    private DLightSettings BlendSettings1(float t)
    {
        // Mathf.Lerp clamps t to the range 0 to 1. Example: with left 1 and right 3, t 0.5 gives
        // 2, and t 1.4 gives 3.
        DLightSettings result = new DLightSettings();

        result.intensity = Mathf.Lerp(Settings1.intensityLeft, Settings1.intensityRight, t);

        return result;
    }

    private DLightSettings BlendSettings2(float t)
    {
        DLightSettings result = new DLightSettings();

        result.intensity = Mathf.Lerp(Settings2.intensityLeft, Settings2.intensityRight, t);

        return result;
    }

	private void Update()
    {
        if (m_activator != null)
        {
            // Compares the world-space axis-aligned bounds of both colliders, so a rotated box is
            // tested by the box that encloses it.
            if (collider.bounds.Intersects(m_activator.GetComponent<Collider>().bounds))
            {
                m_active = true;
            }
            else
            {
                // Runs only on the frame the overlap ends.
                if (m_active)
                {
                    m_active = false;

                    // Puts the activator into this transform's local space, so its x can be
                    // compared with the collider's local center and size.
                    Vector3 decal = transform.InverseTransformPoint(m_activator.position);

					// Example: with center x 0 and size x 4, the edges are -2 and 2 and the
					// midpoint is 0. Leaving at local x -2.5 selects the left values.
					float minx = m_boxCollider.center.x - m_boxCollider.size.x * 0.5f;
					float maxx = m_boxCollider.center.x + m_boxCollider.size.x * 0.5f;

					if(decal.x < (minx + maxx) * 0.5f)
                    {
						DLightSettings settings = new DLightSettings();

						settings.intensity = Settings1.intensityLeft;
						UpdateLightToggle(settings, m_dLight1);
						settings.intensity = Settings2.intensityLeft;
						UpdateLightToggle(settings, m_dLight2);
					}
					else
					{
						DLightSettings settings = new DLightSettings();
						settings.intensity = Settings1.intensityRight;
						UpdateLightToggle(settings, m_dLight1);
						settings.intensity = Settings2.intensityRight;
						UpdateLightToggle(settings, m_dLight2);
					}
                }
            }
        }

		// Only the block above sets m_active, and it needs the Activator field. The blending below
		// then follows whichever transform isActivator picks.
		if(m_active)
		{
			if(m_boxCollider == null)
			{
				return;
			}

			Transform m_activator = isActivator ? Activator : App.Player.transform;

			if(m_activator != null)
			{
				Vector3 decal = transform.InverseTransformPoint(m_activator.position);

				float minx = m_boxCollider.center.x - m_boxCollider.size.x * 0.5f;
				float maxx = m_boxCollider.center.x + m_boxCollider.size.x * 0.5f;

				// Passes the offset from the left edge and the box width. For example, with edges
				// -2 and 2 and local x 1, the arguments are 3 and 4.
				float pos = Interpolation.Functions[(int)interpolator](decal.x - minx, maxx - minx);

				UpdateLightToggle(BlendSettings1(pos), m_dLight1);
				UpdateLightToggle(BlendSettings2(pos), m_dLight2);
			}
		}
	}

	public override bool StoreState()
	{
		ObjectState = new LightToggleObjectState();

		LightToggleObjectState state = ObjectState as LightToggleObjectState;

		// Saves whatever intensities the last blend or exit jump set.
		state.m_savedLight1Intensity = m_dLight1.intensity;
		state.m_savedLight2Intensity = m_dLight2.intensity;

		base.StoreState();

		return true;
	}

	public override void RestoreState(bool bForceRestore = false)
   	{
		// Does not restore when the object will reset on level load, unless the restore is forced.
		if(!bForceRestore && WillResetOnLevelLoad())
		{
			return;
		}

		LightToggleObjectState state = ObjectState as LightToggleObjectState;

		m_dLight1.intensity = state.m_savedLight1Intensity;
		m_dLight2.intensity = state.m_savedLight2Intensity;

		base.RestoreState(false);
	}

  	public override bool UpdateState()
   	{
		return StoreState();
	}
}

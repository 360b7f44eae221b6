/*
 * Registers this object as an optional light with the app while it exists.
 * ZulagReturnLightSettings sets its Light's colour and intensity only when the app's
 * return-to-Zulag flag is set at Start.
 */
using UnityEngine;

public class OptionalLight : MonoBehaviour
{
	// Use this for initialization
    public virtual void Awake()
    {
	    App.getInstance().RegisterOptionalLight(gameObject);
	}

	public virtual void OnDestroy()
	{
	    App.getInstance().UnregisterOptionalLight(gameObject);
	}
}
public class ZulagReturnLightSettings : MonoBehaviour
{
	private Light m_cLight;
	public Color m_colColour;
	public float m_fIntensity;

	void Start ()
	{
		m_cLight = GetComponent<Light>();

		if ((m_cLight != null) && (App.getInstance().m_bReturnToZulag))
		{
			m_cLight.color = m_colColour;
			m_cLight.intensity = m_fIntensity;
		}
	}
}

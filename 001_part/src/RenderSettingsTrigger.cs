/*
 * On entry, pushes scene render settings toward the values on this component. Each setting has its
 * own Set_ flag. fog, fogMode and skybox switch at once. Colours and strengths are tweened from
 * their values at entry to the targets over TweenTime. Update blends target plus the captured gap
 * times a factor falling from 1 to 0, so settings whose flag is off keep whatever value they
 * already had.
 */
using System;
using UnityEngine;

public class RenderSettingsTrigger : MonoBehaviour
{
    public float TweenTime;

    public bool fog;
    public FogMode fogMode;
    public Color fogColor;
    public float fogDensity;
    public float fogStartDistance;
    public float fogEndDistance;
    public Color ambientLight;
    public float haloStrength;
    public float flareStrength;
    public Material skybox;

    protected bool m_bEnabled = true;
    public bool Enabled
    {
        get { return m_bEnabled; }
        set { m_bEnabled = value; }
    }

    public bool Set_fog;
    public bool Set_fogMode;
    public bool Set_fogColor;
    public bool Set_fogDensity;
    public bool Set_fogStartDistance;
    public bool Set_fogEndDistance;
    public bool Set_ambientLight;
    public bool Set_haloStrength;
    public bool Set_flareStrength;
    public bool Set_skybox;


    /// <summary>
    /// These are current-minus-target gaps recorded on entry for the tweened settings. fog, fogMode
    /// and skybox have no gap because they are applied immediately.
    /// </summary>
    Color Delta_fogColor;
    float Delta_fogDensity;
    float Delta_fogStartDistance;
    float Delta_fogEndDistance;
    Color Delta_ambientLight;
    float Delta_haloStrength;
    float Delta_flareStrength;

    float EnterTime;
    bool Tweening;


    void Update()
    {
        if (Tweening == true)
        {
            float elapsed = Time.time - EnterTime;
            float nTerp = 0;
            if (elapsed < TweenTime)
            {
                // For example, take ambientLight with a start of grey 0.6, a target of 0.2 and a
                // TweenTime of 4. The gap is 0.4 per channel. At two seconds nTerp is 0.5, so the
                // light is 0.2 + 0.2 = 0.4.
                nTerp = 1.0f - (Convert.ToSingle(elapsed) / TweenTime);
            }
            else
            {
                // When elapsed reaches TweenTime, nTerp is 0, so the final frame lands exactly on
                // the targets. A TweenTime of 0 or less applies them on the first Update.
                Tweening = false;
            }


            if (Set_fogColor)
                RenderSettings.fogColor = fogColor + (Delta_fogColor * nTerp);
            if (Set_fogDensity)
                RenderSettings.fogDensity = fogDensity + (Delta_fogDensity * nTerp);
            if (Set_fogStartDistance)
                RenderSettings.fogStartDistance = fogStartDistance + (Delta_fogStartDistance * nTerp);
            if (Set_fogEndDistance)
                RenderSettings.fogEndDistance = fogEndDistance + (Delta_fogEndDistance * nTerp);
            if (Set_ambientLight)
                RenderSettings.ambientLight = ambientLight + (Delta_ambientLight * nTerp);
            if (Set_haloStrength)
                RenderSettings.haloStrength = haloStrength + (Delta_haloStrength * nTerp);
            if (Set_flareStrength)
                RenderSettings.flareStrength = flareStrength + (Delta_flareStrength * nTerp);
        }
    }

    public virtual void OnTriggerEnter(Collider cCollider)
    {
        // Entering again during a tween does nothing, which keeps the gaps measured from the
        // pre-tween settings.
        if (Tweening == false)
        {
            Tweening = true;
            EnterTime = Time.time;

            // fog and fogMode are set before the gaps are read, but the gaps do not depend on
            // them.
            if (Set_fog)
                RenderSettings.fog = fog;
            if (Set_fogMode)
                RenderSettings.fogMode = fogMode;
            if (Set_fogColor)
                Delta_fogColor = RenderSettings.fogColor - fogColor;
            if (Set_fogDensity)
                Delta_fogDensity = RenderSettings.fogDensity - fogDensity;
            if (Set_fogStartDistance)
                Delta_fogStartDistance = RenderSettings.fogStartDistance - fogStartDistance;
            if (Set_fogEndDistance)
                Delta_fogEndDistance = RenderSettings.fogEndDistance - fogEndDistance;
            if (Set_ambientLight)
                Delta_ambientLight = RenderSettings.ambientLight - ambientLight;
            if (Set_haloStrength)
                Delta_haloStrength = RenderSettings.haloStrength - haloStrength;
            if (Set_flareStrength)
                Delta_flareStrength = RenderSettings.flareStrength - flareStrength;
            // The skybox material is swapped instantly and is not part of the tween.
            if (Set_skybox)
                RenderSettings.skybox = skybox;
        }
    }

}

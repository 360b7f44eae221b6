/*
 * Tweens the settings of a GlobalFog component on a camera, from their values at the moment of
 * entry to the values set on this component. OnTriggerEnter records the start time and, for each
 * field whose Set_ flag is on, the gap between the fog's current value and the target. Update then
 * writes the target plus that gap, scaled by a factor that falls from 1 to 0 over TweenTime.
 * Fields whose flag is off are never touched.
 */
using System;
using UnityEngine;

public class CameraFogTrigger : MonoBehaviour
{
    public Transform TargetCamera;
    public float TweenTime;
    public Color globalFogColor;
    public float startDistance;
    public float globalDensity;
    public float height;
    public float heightScale;

    public bool Set_globalFogColor;
    public bool Set_startDistance;
    public bool Set_globalDensity;
    public bool Set_height;
    public bool Set_heightScale;

    /// <summary>
    /// These are current-minus-target gaps captured on entry. Only the entries whose Set_ flag is
    /// on are ever written or read.
    /// </summary>
    private Color Delta_globalFogColor;
    private float Delta_startDistance;
    private float Delta_globalDensity;
    private float Delta_height;
    private float Delta_heightScale;

    private float EnterTime;
    private bool Tweening;

    protected bool m_bEnabled = true;
    public bool Enabled
    {
        get { return m_bEnabled; }
        set { m_bEnabled = value; }
    }


    void Update()
    {
        if (TargetCamera != null)
        {
            GlobalFog gf = TargetCamera.GetComponent<GlobalFog>();
            if (Tweening == true)
            {
                float elapsed = Time.time - EnterTime;
                float nTerp = 0;
                if (elapsed < TweenTime)
                {
                    // nTerp runs from 1 at entry down to 0 at TweenTime. With a start density of
                    // 0.05, a target of 0.01 and a TweenTime of 2, the density after one second is
                    // 0.01 + 0.04 × 0.5 = 0.03.
                    nTerp = 1.0f - (Convert.ToSingle(elapsed) / TweenTime);
                }
                else
                {
                    // Once elapsed reaches TweenTime, nTerp stays 0, so this last frame writes the
                    // exact targets before tweening stops. A TweenTime of 0 or less jumps straight
                    // to the targets.
                    Tweening = false;
                }


                if (Set_globalFogColor)
                    gf.globalFogColor = globalFogColor + (Delta_globalFogColor * nTerp);
                if (Set_startDistance)
                    gf.startDistance = startDistance + (Delta_startDistance * nTerp);
                if (Set_globalDensity)
                    gf.globalDensity = globalDensity + (Delta_globalDensity * nTerp);
                if (Set_height)
                    gf.height = height + (Delta_height * nTerp);
                if (Set_heightScale)
                    gf.heightScale = heightScale + (Delta_heightScale * nTerp);
            }
        }
    }

    public virtual void OnTriggerEnter(Collider cCollider)
    {
        // Entries that arrive while a tween is running are ignored, so the gaps are not recaptured
        // from a half-tweened fog.
        if (TargetCamera != null && Tweening == false)
        {
            Tweening = true;
            EnterTime = Time.time;
            GlobalFog gf = TargetCamera.GetComponent<GlobalFog>();
            if (Set_globalFogColor)
                Delta_globalFogColor = gf.globalFogColor - globalFogColor;
            if (Set_startDistance)
                Delta_startDistance = gf.startDistance - startDistance;
            if (Set_globalDensity)
                Delta_globalDensity = gf.globalDensity - globalDensity;
            if (Set_height)
                Delta_height = gf.height - height;
            if (Set_heightScale)
                Delta_heightScale = gf.heightScale - heightScale;
        }
    }
}

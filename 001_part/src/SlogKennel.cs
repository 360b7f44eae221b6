/*
 * Runs a slog kennel as a four-state machine: idle, a three-step warning light sequence, opening
 * (waiting on the door animation), and spawning. SlogKennelActivate starts the warning steps, each
 * lasting m_fActivationTime and lighting one row amber, after which the kennel opens and, once the
 * animator reaches its open state, enters spawning. While spawning, each expiry of m_timer prunes
 * dead slogs and instantiates a new one if fewer than m_numAtATime are alive, until the
 * difficulty-based total runs out and the kennel returns to idle. Light colours are changed by
 * swapping slot 1 of each light renderer's materials, and the child point light flashes during
 * spawning.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Mechanical/SlogKennel/SlogKennel")]
public partial class SlogKennel : JAWStateDriven
{
    /// <summary>
    /// Chooses where Start places the kennel relative to the spline marker and which spawn type
    /// each slog is given.
    /// </summary>
    public enum SlogKennelType
    {
        FrontFacing,
        LeftFacing,
        RightFacing
    }

    /// <summary>
    /// Hash of the animator state the door reaches when fully open; OpeningExecute compares the
    /// current state against it before moving to spawning.
    /// </summary>
    private static int m_nIdleState = UnityEngine.Animator.StringToHash("Base Layer.Slog_Kennel_Open");

    /// <summary>
    /// Holds the Animator that Start assigns to m_cAnimator, which receives the open trigger.
    /// </summary>
    public Transform m_cSlogKennelGeo;
    /// <summary>
    /// The closed-light renderer shows the idle, top warning and open colours; every light
    /// transform here needs at least two materials because slot 1 is overwritten.
    /// </summary>
    public Transform m_cClosedLight;
    public Transform m_cWarningLightLeft;
    public Transform m_cWarningLightRight;
    public Transform m_cOpenLightLeft;
    public Transform m_cOpenLightRight;

    /// <summary>
    /// Materials swapped into slot 1: off, amber for warning steps, solid amber while idle before
    /// activation, red while open and spawning.
    /// </summary>
    public Material m_matOffMaterial;
    public Material m_matAmberMaterial;
    public Material m_matSolidAmberMaterial;
    public Material m_matRedMaterial;

    /// <summary>
    /// Child point light flashed during spawning; its starting intensity becomes the flash peak.
    /// </summary>
    private Light m_light;

    // Slog Creation Parameters
    public DifficultyValuesInt  m_cNumSlogsToSpawn = new DifficultyValuesInt();
    /// <summary>
    /// Slogs still to spawn; read from difficulty in Start and decremented on every spawn, so zero
    /// prevents activation.
    /// </summary>
    private int m_numSlogs = 0;
    /// <summary>
    /// Cap on how many kennel slogs may be alive at once.
    /// </summary>
    public int m_numAtATime = 1;
    /// <summary>
    /// Spawn wait bounds, copied once from the difficulty values in Start.
    /// </summary>
    private float m_minTimeToSpawn;
    private float m_maxTimeToSpawn;
    public DifficultyValuesFloat  m_cSpawnTimeMin = new DifficultyValuesFloat();
    public DifficultyValuesFloat  m_cSpawnTimeMax = new DifficultyValuesFloat();

    /// <summary>
    /// Seconds for one half of a flash, either dimming or brightening.
    /// </summary>
    public float m_timeToFlash = 0.5f;
    /// <summary>
    /// Wait after opening begins before the first spawn attempt.
    /// </summary>
    public float m_spawnDelay = 2.0f;
    /// <summary>
    /// When set, the wait before the final slog is doubled.
    /// </summary>
    public bool  m_delayFinalSlog = false;

    private bool m_bLightsTransitioned = false;
    /// <summary>
    /// Set once by SlogKennelActivate; blocks re-activation and keeps the idle closed light dark
    /// after the run.
    /// </summary>
    private bool m_bHasBeenActivated = false;
    /// <summary>
    /// These flags record which light group is lit so StoreState can save them and RestoreState can
    /// relight one group.
    /// </summary>
    private bool m_bClosedLightOn = false;
    private bool m_bWarningTopLightsOn = false;
    private bool m_bWarningMiddleLightsOn = false;
    private bool m_bWarningBottomLightsOn = false;
    private bool m_bOpenLightsOn = false;    
    /// <summary>
    /// Times each warning step.
    /// </summary>
    private Timer m_cActivationTimer = TimerManager.GetTimer();
    public  float m_fActivationTime = 0.50f;
    /// <summary>
    /// Current warning step from 1 to 3: 1 lights the top row, 2 the middle, 3 the bottom.
    /// </summary>
    private int   m_nWarningSequence = 1;

    public SlogKennelType m_eType = SlogKennelType.FrontFacing;

    /// <summary>
    /// Offset from the spline point that Start uses to place the kennel.
    /// </summary>
    public float m_fDistanceFromSpline = 6.0f;
    
    // Whether the slog kennel is spawning slogs
    private bool m_spawningSlogs = false;

    /// <summary>
    /// Live slogs counted in m_slogs; raised on each spawn and lowered when a dead one is pruned.
    /// </summary>
    private int     m_numNow        = 0;
    private float   m_maxLightIntensity;
    /// <summary>
    /// Seconds into the current flash half.
    /// </summary>
    private float   m_flashTimer    = 0.0f;
    /// <summary>
    /// True while the current half dims toward zero, false while it brightens.
    /// </summary>
    private bool    m_isLightDimming   = true;
    /// <summary>
    /// Set on entering idle; SpawningExecute keeps flashing while it is set and clears it when a
    /// new dimming half starts.
    /// </summary>
    private bool    m_isLightStopping  = false;
    /// <summary>
    /// Spawn timer: started with m_spawnDelay on opening, then restarted after each spawn attempt.
    /// </summary>
    private Timer   m_timer         = TimerManager.GetTimer();

    // list of references to spawned slogs
    private List<Slog>  m_slogs = new List<Slog>();

    /// <summary>
    /// Spline anchor; Start moves it to its spline position and places the kennel from it.
    /// </summary>
    public BezierSplineGOController m_cSplineMarker;

    /// <summary>
    /// Front-facing kennels record a point one unit beyond the kennel on the same side of the
    /// spline; side-facing kennels record the kennel position itself.
    /// </summary>
    public Vector3 m_vecBackSplineSpawnPosition;

    void    Start()
    {
        // Difficulty values are read only here, once per kennel.
        m_numSlogs      = m_cNumSlogsToSpawn.GetDifficultyValue();
        m_minTimeToSpawn = m_cSpawnTimeMin.GetDifficultyValue();
        m_maxTimeToSpawn = m_cSpawnTimeMax.GetDifficultyValue();
        m_light = GetComponentInChildren<Light>();

        m_cSplineMarker.Search();

        m_cSplineMarker.transform.position = m_cSplineMarker.Position;

        // Captured before any flashing, so it is the peak the flash lerps back to.
        m_maxLightIntensity    = m_light.intensity;

        // Crossing the spline tangent with world up gives a horizontal vector perpendicular to the
        // path; a tangent of (0,0,1) gives (-1,0,0).
        Vector3 vecNormal = Vector3.Cross(m_cSplineMarker.BezierSplineGO.CalculateTangent(m_cSplineMarker.m_position.T), Vector3.up);

        switch (m_eType)
        {
            case SlogKennelType.FrontFacing:
                // Front kennels sit beside the path: with distance 6 and normal (-1,0,0) the
                // kennel is 6 units toward -x from the marker and the back spawn point 7.
                transform.position = m_cSplineMarker.Position + vecNormal.normalized * m_fDistanceFromSpline;

                m_vecBackSplineSpawnPosition = m_cSplineMarker.Position + vecNormal.normalized * (m_fDistanceFromSpline + 1);
                break;
            // Side kennels sit on the path itself, along the tangent direction for left-facing and
            // against it for right-facing.
            case SlogKennelType.LeftFacing:
                Vector3 vecTangent = m_cSplineMarker.BezierSplineGO.CalculateTangent(m_cSplineMarker.m_position.T);
                transform.position = m_cSplineMarker.Position + vecTangent.normalized * m_fDistanceFromSpline;

                m_vecBackSplineSpawnPosition = transform.position;
                break;
            case SlogKennelType.RightFacing:
                vecTangent = m_cSplineMarker.BezierSplineGO.CalculateTangent(m_cSplineMarker.m_position.T);
                transform.position = m_cSplineMarker.Position - vecTangent.normalized * m_fDistanceFromSpline;

                m_vecBackSplineSpawnPosition = transform.position;
                break;
        }

        // Each state is registered with its enter, execute and exit handlers, and Init receives
        // idle as the starting state before base.Start runs.
        Dictionary<JAWStateMachine.SMStates, JAWState> states = new Dictionary<JAWStateMachine.SMStates, JAWState>( MyStateMachineComparer.Instance );
        states.Add(JAWStateMachine.SMStates.SlogKennelIdle,      new JAWState(new System.Action(IdleEnter), new System.Action(IdleExecute), new System.Action(IdleExit)));
        states.Add(JAWStateMachine.SMStates.SlogKennelOpening,   new JAWState(new System.Action(OpeningEnter), new System.Action(OpeningExecute), new System.Action(OpeningExit)));
        states.Add(JAWStateMachine.SMStates.SlogKennelSpawning,  new JAWState(new System.Action(SpawningEnter), new System.Action(SpawningExecute), new System.Action(SpawningExit)));
        states.Add(JAWStateMachine.SMStates.SlogKennelWarning,   new JAWState(new System.Action(WarningEnter), new System.Action(WarningExecute), new System.Action(WarningExit)));
        Init(states, JAWStateMachine.SMStates.SlogKennelIdle);

        base.Start();

        // The animator is taken from the kennel geometry, not from this object.
        m_cAnimator = m_cSlogKennelGeo.GetComponent<Animator>();
    }

    private void OpenKennel()
    {
        SetState(JAWStateMachine.SMStates.SlogKennelOpening);
    }

    /// <summary>
    /// Starts the warning sequence at step 1; ignored once activated or when no slogs remain, so a
    /// kennel runs at most one sequence.
    /// </summary>
    public void SlogKennelActivate()
    {
        if ((m_numSlogs > 0) && (m_bHasBeenActivated == false))
        {
            m_bHasBeenActivated = true;

            m_nWarningSequence  = 1;

            SetState(JAWStateMachine.SMStates.SlogKennelWarning);
        }
    }

    private void SlogKennelDeActivate()
    {
        SetState(JAWStateMachine.SMStates.SlogKennelIdle);
    }

    /// <summary>
    /// Runs on each spawn-timer expiry while spawning: prunes dead slogs, spawns one if below the
    /// live cap, and restarts the timer unless the last slog has just been spawned.
    /// </summary>
    private void processSlogSpawn()
    {
        if (m_spawningSlogs)
        {
            // remove dead slogs
            for (int i = m_slogs.Count - 1; i >= 0; --i)
            {
                // Walking backward keeps the remaining indexes valid as entries are removed.
                if (m_slogs[i].Dead)
                {
                    m_slogs.Remove(m_slogs[i]);
                    --m_numNow;
                }
            }

            // Spawn Slog
            if (m_numNow < m_numAtATime)
            {
                // Spawns at the kennel's own transform; when the cap is already reached nothing
                // spawns, but the timer is still restarted below, so the cap is checked again next
                // interval.
                GameObject gameObject = Instantiate(GameSettings.getInstance().m_cSlogPrefab, transform.position, transform.rotation) as GameObject;
                Slog slog = gameObject.GetComponent<Slog>();

                // save
                slog.m_savable.ID   = Savable.generateNewSaveID();
                
                m_slogs.Add(slog);
                ++m_numNow;
                // m_numSlogs counts down the remaining total while m_numNow counts the living.
                --m_numSlogs;

                // Back-references tell the slog it came from this kennel.
                slog.m_bSpawnedFromKennel   = true;
                slog.m_cSpawningKennel      = this;

                // figure out the spawn type
                switch (m_eType)
                {
                    // Kennel facing maps one to one onto the slog's spawn type.
                    case SlogKennelType.FrontFacing:
                        slog.m_eKennelSpawnType = Slog.KennelSpawnType.FrontFacing;
                        break;
                    case SlogKennelType.LeftFacing:
                        slog.m_eKennelSpawnType = Slog.KennelSpawnType.LeftFacing;
                        break;
                    case SlogKennelType.RightFacing:
                        slog.m_eKennelSpawnType = Slog.KennelSpawnType.RightFacing;
                        break;
                }

                // no more slogs to spawn
                if (m_numSlogs == 0)
                {
                    // Going idle stops spawning and the return skips the timer restart, so no
                    // further attempts happen.
                    SlogKennelDeActivate();
                    return;
                }
            }

            // With one slog left and m_delayFinalSlog set the wait doubles: a random 1.5 drawn
            // between 1 and 2 becomes 3 seconds.
            if ((m_numSlogs == 1) && (m_delayFinalSlog))
            {
                m_timer.Start(calculateSpawnTime() * 2.0f);
            }
            else
            {
                m_timer.Start(calculateSpawnTime());
            }
        }
    }

    /// <summary>
    /// Uniform random wait between the difficulty-based minimum and maximum.
    /// </summary>
    private float calculateSpawnTime()
    {
        return Random.Range(m_minTimeToSpawn, m_maxTimeToSpawn);
    }

    #region states

    /// <summary>
    /// Stops spawning and lights the solid amber closed light only before the first activation, so
    /// a finished kennel stays dark.
    /// </summary>
    private void IdleEnter()
    {
        m_spawningSlogs     = false;
        m_isLightStopping   = true;

        if (!m_bHasBeenActivated)
        {
            StartClosedLights();
        }
    }

    private void IdleExecute()
    {
    }

    /// <summary>
    /// The closed light goes off as soon as any other state begins.
    /// </summary>
    private void IdleExit()
    {
        StopClosedLights();
    }

    /// <summary>
    /// Enables spawning, restarts the flash cycle on a dimming half, starts the first-spawn delay,
    /// triggers the door animation and lights every row red; the spawn timer already runs while the
    /// door opens.
    /// </summary>
    private void OpeningEnter()
    {
        m_spawningSlogs     = true;
        m_isLightDimming    = true;
        m_flashTimer        = 0.0f;
        m_timer.Start(m_spawnDelay);

        Animator.SetTrigger("tOpen");

        m_bLightsTransitioned = false;

        StartOpenLights();
    }

    /// <summary>
    /// Waits until the animator has finished any transition and reached the open state before
    /// switching to spawning.
    /// </summary>
    private void OpeningExecute()
    {
        if (Animator.IsInTransition(0))
        {
            return;
        }

        if (Animator.GetCurrentAnimatorStateInfo(0).nameHash == m_nIdleState)
        {
            SetState(JAWStateMachine.SMStates.SlogKennelSpawning);
        }
    }

    /// <summary>
    /// The open lights go off here, and SpawningEnter switches them straight back on.
    /// </summary>
    private void OpeningExit()
    {
        StopOpenLights();
    }

    private void SpawningEnter()
    {
        StartOpenLights();
    }

    /// <summary>
    /// Polls the spawn timer, then flashes the point light: each half lasts m_timeToFlash, so with
    /// 0.5 seconds and 0.25 elapsed on a dimming half the intensity is half its peak.
    /// </summary>
    private void SpawningExecute()
    {
        if (m_timer != null && m_timer.State == Timer.TimerState.Expired)
        {
            m_timer.Reset();
            processSlogSpawn();
        }

        if (m_spawningSlogs || m_isLightStopping)
        {
            m_flashTimer += Time.deltaTime;
            float fProgress = Mathf.Clamp01(m_flashTimer / m_timeToFlash);

            if (m_isLightDimming)
            {
                m_light.intensity = Mathf.Lerp(m_maxLightIntensity, 0.0f, fProgress);
            }
            else
            {
                m_light.intensity = Mathf.Lerp(0.0f, m_maxLightIntensity, fProgress);
            }

            // A half ends on the first frame past m_timeToFlash; progress is already clamped to 1
            // there, so intensity never overshoots.
            if (m_flashTimer > m_timeToFlash)
            {
                m_isLightDimming = !m_isLightDimming;
                m_flashTimer     = 0.0f;

                // The stopping flag clears at the start of each dimming half.
                if (m_isLightDimming)
                {
                    m_isLightStopping = false;
                }
            }
        }
    }

    private void SpawningExit()
    {
        StopOpenLights();
    }

    /// <summary>
    /// Lights the row for the current step and starts the step timer; steps 1, 2 and 3 light the
    /// top, middle and bottom rows.
    /// </summary>
    private void WarningEnter()
    {
        switch (m_nWarningSequence)
        {
            case 1:
                StartWarningTopLights();
                break;
            case 2:
                StartWarningMiddleLights();
                break;
            case 3:
                StartWarningBottomLights();
                break;
        }

        m_cActivationTimer.Start(m_fActivationTime);
    }

    private void WarningExecute()
    {
        // When a step expires, steps 1 and 2 advance and request warning again, while step 3 opens
        // the kennel, so the sequence spans about three activation periods.
        if (m_cActivationTimer.State == Timer.TimerState.Expired)
        {
            if (m_nWarningSequence >= 3)
            {
                OpenKennel();
            }
            else
            {
                ++m_nWarningSequence;
                // Requests the warning state again with the advanced step; WarningEnter reads
                // m_nWarningSequence to choose the row.
                SetState(JAWStateMachine.SMStates.SlogKennelWarning, true);
            }
        }
    }

    /// <summary>
    /// Turns every warning row off, whichever step was lit.
    /// </summary>
    private void WarningExit()
    {
        StopWarningTopLights();
        StopWarningMiddleLights();
        StopWarningBottomLights();
    }

    #endregion

    #region lights

    /// <summary>
    /// Each light method copies the renderer's materials array, replaces slot 1 and assigns it
    /// back, since editing the returned copy alone leaves the renderer unchanged; it also updates
    /// the flag that StoreState saves.
    /// </summary>
    private void StartClosedLights()
    {
        Material[] materials    = m_cClosedLight.renderer.materials;
        materials[1]            = m_matSolidAmberMaterial;
        m_cClosedLight.renderer.materials = materials;

        m_bClosedLightOn        = true;
    }

    /// <summary>
    /// The top warning row uses the same renderer as the idle closed light, so the two cannot show
    /// different colours at once.
    /// </summary>
    private void StartWarningTopLights()
    {
        Material[] materials    = m_cClosedLight.renderer.materials;
        materials[1]            = m_matAmberMaterial;
        m_cClosedLight.renderer.materials = materials;

        m_bWarningTopLightsOn   = true;
    }

    private void StartWarningMiddleLights()
    {
        Material[] materials    = m_cWarningLightLeft.renderer.materials;
        materials[1]            = m_matAmberMaterial;
        m_cWarningLightLeft.renderer.materials = materials;

        materials               = m_cWarningLightRight.renderer.materials;
        materials[1]            = m_matAmberMaterial;
        m_cWarningLightRight.renderer.materials = materials;

        m_bWarningMiddleLightsOn= true;
    }

    private void StartWarningBottomLights()
    {
        Material[] materials    = m_cOpenLightLeft.renderer.materials;
        materials[1]            = m_matAmberMaterial;
        m_cOpenLightLeft.renderer.materials = materials;

        materials               = m_cOpenLightRight.renderer.materials;
        materials[1]            = m_matAmberMaterial;
        m_cOpenLightRight.renderer.materials = materials;

        m_bWarningBottomLightsOn= true;
    }

    /// <summary>
    /// All five light renderers turn red.
    /// </summary>
    private void StartOpenLights()
    {
        Material[] materials    = m_cClosedLight.renderer.materials;
        materials[1]            = m_matRedMaterial;
        m_cClosedLight.renderer.materials = materials;

        materials               = m_cWarningLightLeft.renderer.materials;
        materials[1]            = m_matRedMaterial;
        m_cWarningLightLeft.renderer.materials  = materials;

        materials               = m_cWarningLightRight.renderer.materials;
        materials[1]            = m_matRedMaterial;
        m_cWarningLightRight.renderer.materials = materials;

        materials               = m_cOpenLightLeft.renderer.materials;
        materials[1]            = m_matRedMaterial;
        m_cOpenLightLeft.renderer.materials     = materials;

        materials               = m_cOpenLightRight.renderer.materials;
        materials[1]            = m_matRedMaterial;
        m_cOpenLightRight.renderer.materials    = materials;

        m_bOpenLightsOn = true;
    }

    private void StopClosedLights()
    {
        Material[] materials    = m_cClosedLight.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cClosedLight.renderer.materials = materials;

        m_bClosedLightOn        = false;
    }

    private void StopWarningTopLights()
    {
        Material[] materials    = m_cClosedLight.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cClosedLight.renderer.materials = materials;

        m_bWarningTopLightsOn   = false;
    }

    private void StopWarningMiddleLights()
    {
        Material[] materials    = m_cWarningLightLeft.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cWarningLightLeft.renderer.materials = materials;

        materials               = m_cWarningLightRight.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cWarningLightRight.renderer.materials = materials;

        m_bWarningMiddleLightsOn= false;
    }

    private void StopWarningBottomLights()
    {
        Material[] materials    = m_cOpenLightLeft.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cOpenLightLeft.renderer.materials     = materials;

        materials               = m_cOpenLightRight.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cOpenLightRight.renderer.materials    = materials;

        m_bWarningBottomLightsOn= false;
    }

    /// <summary>
    /// Turns all five off; RestoreState also calls this to clear the lights before relighting one
    /// group.
    /// </summary>
    private void StopOpenLights()
    {
        Material[] materials    = m_cClosedLight.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cClosedLight.renderer.materials = materials;

        materials               = m_cWarningLightLeft.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cWarningLightLeft.renderer.materials     = materials;

        materials               = m_cWarningLightRight.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cWarningLightRight.renderer.materials    = materials;

        materials               = m_cOpenLightLeft.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cOpenLightLeft.renderer.materials = materials;

        materials               = m_cOpenLightRight.renderer.materials;
        materials[1]            = m_matOffMaterial;
        m_cOpenLightRight.renderer.materials = materials;

        m_bOpenLightsOn = false;
    }

    #endregion

}

/*
 * Extends Character with the player-side features: possession targets with per-target countdowns,
 * chant birds flying to the player, a spirit ring, controller vibration and saving. The spirit
 * ring moves through three phases driven by UpdateSpiritRing. TransferSpiritRing sets a pulse
 * delay, and when that runs out a looping pulse is attached to the chest. Chanting while the pulse
 * exists turns the rest of the current pulse into a shockwave delay, and the shockwave spawns when
 * that delay runs out. StoreState copies all of this into a nested
 * ControllableCharacterObjectState, whose IO writes the fields in a fixed order. RestoreState
 * reads them back and recreates or destroys the spawned ring objects to match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ControllableCharacter : Character
{
    /// <summary>
    /// Birds currently flying toward the character. While the list is non-empty,
    /// StartChantBirdHoldChantTimer does nothing. It is saved and restored as a list of bird
    /// references.
    /// </summary>
    public List<ChantBird> m_lstChantBirdsFlyingToPlayer = new List<ChantBird>();

    public GameObject m_cPossessionEffectPrefab = null;

    public GameObject m_cPossessionEffectGameObject = null;

    public PossessionEffect m_cPossessionEffect = null;

    public Lever m_cLever = null;

    public bool m_bUsingLever = false;

    public Vector3 m_vecChantEffectPosition = Vector3.zero;

    /// <summary>
    /// Seconds passed to the hold-chant timer when StartChantBirdHoldChantTimer starts it.
    /// </summary>
    public float m_cHoldPlayerChantingForBirdsTime = 1.0f;

    /// <summary>
    /// Started by StartChantBirdHoldChantTimer once no birds are in flight, and stopped whenever a
    /// new bird is added to the list.
    /// </summary>
    protected Timer m_cHoldPlayerChantingForBirdsTimer = TimerManager.GetTimer();

    /// <summary>
    /// m_cDirectoryStoryStone stores the current directory stone that the player is close enough to for the player to start reading it.
    /// </summary>
    protected Transform m_cDirectoryStoryStone;

    /// <summary>
    /// Current pulley direction, which is saved and restored with the rest of the state.
    /// </summary>
    public PulleyAction m_ePulleyAction = PulleyAction.Idle;

    protected bool m_bCanAutoExitPulleyLift = true;

    protected float m_fPostPossessionWaitTime = 0;

    protected Timer m_cPostPossessionTimer = TimerManager.GetTimer();

    /// <summary>
    /// A non-null value makes IsPossessing true. CreatePossessionEffect hands it to the spawned
    /// effect as its possession target.
    /// </summary>
    protected Transform m_cPossessedTarget;

    /// <summary>
    /// Set by CreateSpiritRing and dropped to null once chanting turns the pulse into a shockwave.
    /// Together with a positive pulse delay, it decides hasSpiritRing.
    /// </summary>
    protected Pulse m_spiritRingPulse = null;

    /// <summary>
    /// The pulse's remaining time seen on the previous update. A later value larger than this means
    /// a new pulse cycle began, which triggers the pulse sound.
    /// </summary>
    private float m_spiritRingLastPulseTime = 0.0f;

    public SpiritRingTransfer m_cSpiritRingTransfer = null;

    private SpiritRingShockwave m_cSpiritRingShockwave = null;
    
    /// <summary>
    /// Seconds left until the pulse is created; any negative value means nothing is pending.
    /// Example: TransferSpiritRing(2) sets 2, and the pulse appears on the first update that takes
    /// it below 0.
    /// </summary>
    private float m_spiritRingPulseDelay = -1;
    
    /// <summary>
    /// Seconds left until the shockwave spawns; a negative value means none is pending. It is only
    /// counted down while the pulse delay is negative.
    /// </summary>
    private float m_spiritRingShockwaveDelay = -1;
    
    /// <summary>
    /// Restarted with 2.5 seconds each time chanting uses up the pulse.
    /// </summary>
    public Timer m_cPostSpiritRingTimer = TimerManager.GetTimer();
    
    /// <summary>
    /// Characters currently being possessed, one entry per Transform, each with its own running
    /// timer.
    /// </summary>
    public List<PossessionTargetInfo> m_lstPossessionTargets = new List<PossessionTargetInfo>();

    public enum PossessionTargetType
    {
        Slig = 0,
        ChimeBell = 1,
        SecurityOrb = 2
    }

    /// <summary>
    /// Value type, so the list holds copies. RemovePossessionTarget relies on List.Remove using the
    /// struct's default field-by-field equality to match the found copy against the stored entry.
    /// </summary>
    public struct PossessionTargetInfo
    {
        public Transform m_cTarget;
        public float m_fTimeToPossess;

        public Timer cPossessionTimer;

        /// <summary>
        /// Starts the countdown at once. The parameterless default used by CombinePossessionList
        /// gets no timer until it assigns one itself.
        /// </summary>
        public PossessionTargetInfo(Transform cTarget, float fTimeToPossess)
        {
            m_cTarget = cTarget;
            m_fTimeToPossess = fTimeToPossess;
            cPossessionTimer = TimerManager.GetTimer();
            cPossessionTimer.Start(fTimeToPossess);
        }
    }

    public Transform DirectoryStone
    {
        get { return m_cDirectoryStoryStone; }
    }

    /// <summary>
    /// True while a possessed target is held, whether or not any possession targets are still
    /// pending.
    /// </summary>
    public bool IsPossessing
    {
        get
        {
            if(m_cPossessedTarget == null)
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Adds every slig that is alive, active, on screen and has its centre point inside the given
    /// box. Each one uses its own possession duration, and sligs already in the list are skipped by
    /// AddPossessionTarget.
    /// </summary>
    public void AddSligsToPossessionTargetList(OOBB cPossessionRange)
    {
        for(int nSligIndex = 0; nSligIndex < Slig.m_sligs.Count; nSligIndex++)
        {
            if(Slig.m_sligs[nSligIndex].Dead == false && Slig.m_sligs[nSligIndex].Active == true && cPossessionRange.Contains(Slig.m_sligs[nSligIndex].CentrePoint))
            {
				if( Slig.m_sligs[nSligIndex].IsCharacterControllerOnScreen )
				{
					AddPossessionTarget(Slig.m_sligs[nSligIndex].transform, Slig.m_sligs[nSligIndex].m_fPossessionTimerDuration);
				}
            }
        }
    }

    /// <summary>
    /// Adds the chant bird to the list if we need to stop gamespeak when bird arrives
    /// </summary>
    public void AddChantBirdToList(ChantBird cBird)
    {
        // Duplicates are ignored, so the hold timer is only stopped when the bird is new.
        if(m_lstChantBirdsFlyingToPlayer.Contains(cBird) == false)
        {
            m_lstChantBirdsFlyingToPlayer.Add(cBird);

            m_cHoldPlayerChantingForBirdsTimer.Stop();
        }
    }

    public void RemoveChantBirdFromList(ChantBird cBird)
    {
        if(m_lstChantBirdsFlyingToPlayer.Contains(cBird))
        {
            m_lstChantBirdsFlyingToPlayer.Remove(cBird);
        }
    }

    /// <summary>
    /// The count is never negative, so this starts the timer only when no bird is in flight.
    /// Otherwise the call has no effect.
    /// </summary>
    public void StartChantBirdHoldChantTimer()
    {
        if(m_lstChantBirdsFlyingToPlayer.Count <= 0)
        {
            m_cHoldPlayerChantingForBirdsTimer.Start(m_cHoldPlayerChantingForBirdsTime);
        }
    }

    /// <summary>
    /// Linear search by Transform. A target already present returns early, keeping its existing
    /// timer, so re-adding it does not restart its countdown.
    /// </summary>
    public void AddPossessionTarget(Transform cTarget, float fPossessionTime)
    {
        for (int nPossessionTargetIndex = 0; nPossessionTargetIndex < m_lstPossessionTargets.Count; nPossessionTargetIndex++)
        {
            if(m_lstPossessionTargets[nPossessionTargetIndex].m_cTarget == cTarget)
            {
                return;
            }
        }

        m_lstPossessionTargets.Add(new PossessionTargetInfo(cTarget, fPossessionTime));
    }

    public bool HasPossessionTarget(Transform cTarget)
    {
        foreach (PossessionTargetInfo cPossessionTargetInfo in m_lstPossessionTargets)
        {
            if (cPossessionTargetInfo.m_cTarget == cTarget)
            {
                return true;
            }
        }

        return false;
    }

    public void RemovePossessionTarget(Transform cTarget)
    {
        // Nullable so that "not found" can be told apart from a found entry. Only the first match
        // is removed; AddPossessionTarget keeps the targets unique.
        PossessionTargetInfo? cPossessionTargetInfoToRemove = null;
        foreach (PossessionTargetInfo cPossessionTargetInfo in m_lstPossessionTargets)
        {
            if (cPossessionTargetInfo.m_cTarget == cTarget)
            {
                cPossessionTargetInfoToRemove = cPossessionTargetInfo;
                break;
            }
        }

        if(cPossessionTargetInfoToRemove != null)
        {
            m_lstPossessionTargets.Remove((PossessionTargetInfo)cPossessionTargetInfoToRemove);
        }
    }

    /// <summary>
    /// True while at least one possession target is pending.
    /// </summary>
    public bool TryingToPossess
    {
        get
        {
            if(m_lstPossessionTargets.Count == 0)
            {
                return false;
            }
            return true;
        }
    }

    protected void CreatePossessionEffect(Transform cTarget)
    {
        // The effect spawns at the character's position plus the chant offset in world axes.
        Vector3 vecEffectPos = transform.position;
        vecEffectPos += m_vecChantEffectPosition;

        // At most one effect exists at a time. Further calls do nothing until PossessionComplete
        // clears the GameObject reference.
        if(m_cPossessionEffectGameObject == null)
        {
            m_cPossessionEffectGameObject = (GameObject)Instantiate(m_cPossessionEffectPrefab, vecEffectPos, Quaternion.identity);
            m_cPossessionEffect = m_cPossessionEffectGameObject.GetComponent<PossessionEffect>();
            m_cPossessionEffect.m_cTargetTransform = cTarget;
            m_cPossessionEffect.m_cPossessionTargetTransform = m_cPossessedTarget;
        }
    }

    /// <summary>
    /// Destroys the effect object and clears the reference, so the next CreatePossessionEffect can
    /// spawn a fresh one.
    /// </summary>
    public void PossessionComplete()
    {
        Destroy(m_cPossessionEffectGameObject.gameObject);
        m_cPossessionEffectGameObject = null;
    }

    protected void ClearPossessionTargets()
    {
        // Each pending timer is handed back to TimerManager before the list is emptied.
        foreach(PossessionTargetInfo cPossessionTargetInfo in m_lstPossessionTargets)
        {
            TimerManager.RemoveTimer(cPossessionTargetInfo.cPossessionTimer);
        }

        m_lstPossessionTargets.Clear();
    }

    /// <summary>
    /// Returns true only when the character was forced into a mapped state. It checks whether the
    /// current or next state's name hash matches any of the given hashes. If none match and the
    /// current hash has an entry in m_dictStateHashes, it calls SetState with that entry. Example:
    /// given hashes A and B, a current hash C and a next hash D, with C mapped, it sets C's mapped
    /// state and returns true. If C were unmapped, or either hash were A, it would return false.
    /// </summary>
    protected bool EvaluateLogic(params int[] anStateHash)
    {
        bool bFound = false;
        for (int nStateIndex = 0; nStateIndex < anStateHash.Length; nStateIndex++)
        {
            int nState = anStateHash[nStateIndex];
            if(nState == m_cCurrentStateInfo.nameHash || nState == m_cNextStateInfo.nameHash)
            {
                bFound = true;
                break;
            }
        }

        if(!bFound && m_dictStateHashes.ContainsKey(m_cCurrentStateInfo.nameHash))
        {
            SetState(m_dictStateHashes[m_cCurrentStateInfo.nameHash], false, false);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Sets the current directory stone that we are close enough to read
    /// </summary>
    public void DirectoryStoryStoneInRange(Transform cDirectoryStoryStone)
    {
        m_cDirectoryStoryStone = cDirectoryStoryStone;
    }

    /// <summary>
    /// Set the current directory stone to null as we are not in range
    /// </summary>
    public void DirectoryStoryStoneOutRange()
    {
        m_cDirectoryStoryStone = null;
    }

    /// <summary>
    /// Property which lets us know if the input is in the direction the player is facing
    /// </summary>
    public bool InputInFacingDirection
    {
        // True only when the held direction equals the facing direction.
        get
        {
            if((FacingRight && InputManager.GetDirection == InputManager.Direction.Right) ||
               (!FacingRight && InputManager.GetDirection == InputManager.Direction.Left))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Property which lets us know if the input is not in the direction the player is facing
    /// </summary>
    public bool InputNotInFacingDirection
    {
        // True for any direction value other than the facing one, including values that are
        // neither Left nor Right. So it is broader than InputInOppositeFacingDirection.
        get 
        {
            if((FacingRight && InputManager.GetDirection != InputManager.Direction.Right) ||
               (!FacingRight && InputManager.GetDirection != InputManager.Direction.Left))
            {
                return true;
            }
            return false; 
        }
    }

    /// <summary>
    /// Property which lets us know if the input is in the opposite direction the player is facing
    /// </summary>
    public bool InputInOppositeFacingDirection
    {
        get
        {
            if((FacingRight && InputManager.GetDirection == InputManager.Direction.Left) ||
               (!FacingRight && InputManager.GetDirection == InputManager.Direction.Right))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A pulse delay of exactly 0 does not count here, although UpdateSpiritRing still treats 0 as
    /// pending.
    /// </summary>
    public bool hasSpiritRing
    {
        get
        {
            return (m_spiritRingPulse != null || m_spiritRingPulseDelay > 0.0f);
        }
    }

    /// <summary>
    /// Spawns the receive effect on the chest. UpdateSpiritRing creates the real pulse once
    /// transferDuration seconds of frame time have passed.
    /// </summary>
    public void TransferSpiritRing( float transferDuration )
    {
        Transform spiritRingTransferInstance = (Transform)Instantiate( GameSettings.receiveSpiritRingPrefab );
        
        if ( spiritRingTransferInstance != null )
        {
            spiritRingTransferInstance.parent        = m_Chest;
            spiritRingTransferInstance.localPosition = Vector3.zero;
            m_cSpiritRingTransfer                    = spiritRingTransferInstance.GetComponent<SpiritRingTransfer>();
        }
    
        m_spiritRingPulseDelay = transferDuration;
    }

    /// <summary>
    /// Same spawn as TransferSpiritRing, but it also applies a saved bubble radius and leaves the
    /// pulse delay unchanged. RestoreState sets that delay afterwards.
    /// </summary>
    private void RestoreSpiritRingTransfer(float fRadius)
    {
        Transform spiritRingTransferInstance = (Transform)Instantiate( GameSettings.receiveSpiritRingPrefab );
        
        if ( spiritRingTransferInstance != null )
        {
            spiritRingTransferInstance.parent        = m_Chest;
            spiritRingTransferInstance.localPosition = Vector3.zero;
            m_cSpiritRingTransfer                    = spiritRingTransferInstance.GetComponent<SpiritRingTransfer>();
            if (m_cSpiritRingTransfer.m_bubble != null)
            {
                m_cSpiritRingTransfer.m_bubble.radius = fRadius;
            }
        }
    }

    /// <summary>
    /// Hands an in-progress ring to another character. It moves the transfer object onto the
    /// receiver's chest and copies the three timing fields. It then sets this character's pulse
    /// delay to -1 so that its pending ring no longer counts for hasSpiritRing.
    /// </summary>
    public void TransferSpiritRingTransfer( ControllableCharacter cGiveTo )
    {
        cGiveTo.m_cSpiritRingTransfer                           = m_cSpiritRingTransfer;
        cGiveTo.m_cSpiritRingTransfer.transform.parent          = cGiveTo.m_Chest;
        cGiveTo.m_cSpiritRingTransfer.transform.localPosition   = Vector3.zero;
        cGiveTo.m_spiritRingPulseDelay                          = m_spiritRingPulseDelay;
        cGiveTo.m_spiritRingShockwaveDelay                      = m_spiritRingShockwaveDelay;
        cGiveTo.m_spiritRingLastPulseTime                       = m_spiritRingLastPulseTime;
        m_spiritRingPulseDelay                                  = -1.0f;
        
        m_cSpiritRingTransfer = null;
    }

    /// <summary>
    /// The three branches are exclusive and checked in order: pending pulse, pending shockwave,
    /// then chanting with a ring. Example: after TransferSpiritRing(1) and frames of 0.5s, the
    /// delay goes from 1 to 0.5 to -0.5, and the pulse is created on the second frame.
    /// </summary>
    protected void UpdateSpiritRing()
    {
        // The delay falls below zero exactly once, so CreateSpiritRing runs once. After that this
        // branch is skipped until the delay is set again.
        if ( m_spiritRingPulseDelay >= 0.0f )
        {
            m_spiritRingPulseDelay -= Time.deltaTime;
            
            if ( m_spiritRingPulseDelay < 0.0f )
            {
                CreateSpiritRing();
            }
        }
        else if ( m_spiritRingShockwaveDelay >= 0.0f )
        {
            // Only reached once the pulse delay is negative, so the pulse phase always finishes
            // before the shockwave countdown starts.
            m_spiritRingShockwaveDelay -= Time.deltaTime;
            
            if ( m_spiritRingShockwaveDelay < 0.0f )
            {
                // Radius 0 is the starting size; the restore path passes a saved radius instead.
                CreateSpiritRingShockwave( 0.0f );
                AkSoundEngine.PostEvent( "Play_spiritring_use", gameObject ); 
            }
        }
        else if ( m_eState == States.GamespeakChant && hasSpiritRing )
        {
            // The first branch handles every non-negative pulse delay, so here hasSpiritRing can
            // only be true through a non-null pulse. The shockwave is timed to fire when the
            // current pulse cycle ends.
            m_spiritRingShockwaveDelay = m_spiritRingPulse.pulseTimeRemaining;
            m_spiritRingPulse.destroy  = true;
            m_spiritRingPulse          = null;
            
            // Stopped before restarting, so repeated use always gets a full 2.5 seconds.
            m_cPostSpiritRingTimer.Stop(true);
            m_cPostSpiritRingTimer.Start(2.5f);
        }
        
        if ( m_spiritRingPulse != null )
        {
            // The remaining time rises only when a new cycle begins. The stored value starts at 0,
            // so the sound also plays on the first update after the pulse is created.
            if(m_spiritRingPulse.pulseTimeRemaining > m_spiritRingLastPulseTime)
            {
                AkSoundEngine.PostEvent( "Play_sprirtring_pulse", gameObject ); 
            }

            m_spiritRingLastPulseTime = m_spiritRingPulse.pulseTimeRemaining;
        }
    }

    /// <summary>
    /// Cancels any pending transfer and removes a live pulse, hiding it first.
    /// </summary>
    protected void DestroySpiritRing()
    {
        m_spiritRingPulseDelay = -1.0f;

        if ( m_spiritRingPulse != null )
        {
            HideSpiritRing();
            Destroy( m_spiritRingPulse.gameObject );
        }
    }

    /// <summary>
    /// Placed once at the chest position and not parented, so it stays where it spawned.
    /// </summary>
    private void CreateSpiritRingShockwave(float fBubbleRadius)
    {
        Transform cShockwave = (Transform)Instantiate( GameSettings.spiritRingShockwavePrefab );
        m_cSpiritRingShockwave = cShockwave.GetComponent<SpiritRingShockwave>();
        if ( m_cSpiritRingShockwave != null && m_cSpiritRingShockwave.m_bubble != null)
        {
            m_cSpiritRingShockwave.transform.position = m_Chest.position;
            m_cSpiritRingShockwave.m_bubble.radius = fBubbleRadius;
        }
    }
    
    /// <summary>
    /// Parented to the chest at the local origin, so the pulse follows the character.
    /// </summary>
    protected void CreateSpiritRing()
    {
        Transform spiritRingPulseInstance = (Transform)Instantiate( GameSettings.spiritRingPulsePrefab );
        
        if ( spiritRingPulseInstance != null )
        {
            m_spiritRingPulse                        = spiritRingPulseInstance.GetComponent<Pulse>();
            spiritRingPulseInstance.parent           = m_Chest;
            spiritRingPulseInstance.localPosition    = Vector3.zero;
        }
    }

    /// <summary>
    /// Re-enables the renderer, the optional Shockwave and Bubble components, and the Pulse itself,
    /// reversing HideSpiritRing.
    /// </summary>
    protected void ShowSpiritRing()
    {
        if ( m_spiritRingPulse != null )
        {
            m_spiritRingPulse.renderer.enabled = true;
            
            Shockwave shockwave = m_spiritRingPulse.GetComponent<Shockwave>();
            
            if ( shockwave != null )
            {
                shockwave.enabled = true;
            }
            
            Bubble bubble = m_spiritRingPulse.GetComponent<Bubble>();
        
            if ( bubble != null )
            {
                bubble.enabled = true;
            }
        
            m_spiritRingPulse.enabled = true;
        }
    }

    /// <summary>
    /// Disables the same components as ShowSpiritRing, but the object is kept alive.
    /// </summary>
    protected void HideSpiritRing()
    {
        if ( m_spiritRingPulse != null )
        {
            m_spiritRingPulse.renderer.enabled = false;
            
            Shockwave shockwave = m_spiritRingPulse.GetComponent<Shockwave>();
        
            if ( shockwave != null )
            {
                shockwave.enabled = false;
            }
            
            Bubble bubble = m_spiritRingPulse.GetComponent<Bubble>();
        
            if ( bubble != null )
            {
                bubble.enabled = false;
            }
        
            m_spiritRingPulse.enabled = false;
        }
    }

    protected void StartAbePlayerChantVibrationPulse()
    {
        // Only the active player vibrates. The current-event check keeps repeated calls from
        // restarting an AbeChant vibration already under way.
        if(App.Player == this && App.DeviceVibration.m_eCurrentVibrationEvent != DeviceVibration.VibrationEvents.AbeChant)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.AbeChant);
        }
    }

    protected void StopAbePlayerChantVibrationPulse()
    {
        // Unlike the start call, this does not check whether this character is the player.
        App.DeviceVibration.StopVibrationEvent(DeviceVibration.VibrationEvents.AbeChant);
    }

    public void DoAfterFallVibration()
    {
        // Vibrates only when the last fall covered more than the distance set in GameSettings.
        if(App.Player == this && m_fFreefallDistanceTotalLastFall > GameSettings.getInstance().m_fDistanceToFallForVibration)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerFall);
        }
    }

    public void DoAfterFallVibrationNoDistanceCheck()
    {
        if(App.Player == this)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerFall);
        }
    }

    protected void DoChatSuppressorZapVibration()
    {
        if(App.Player == this)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.AbeZappedByChantSuppressor);
        }
    }

    protected void DoWallCollisionVibration()
    {
        if(App.Player == this)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerHitsWall);
        }
    }

    public void DoFartVibration()
    {
        if(App.Player == this)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerFart);
        }
    }

    /// <summary>
    /// For the player, the damage type chooses the vibration, and Shot uses the same creature hit
    /// or kill vibration as Scrab, Slog and Paramite. Types not listed give the player no
    /// vibration. Other characters defer to the base class.
    /// </summary>
    protected override void DoDamageVibration(TakeDamageMessage.Types eDamageType)
    {
        if(App.Player == this)
        {
            switch(eDamageType)
            {
                case TakeDamageMessage.Types.Bees:
                {
                    DoBeeDamageVibration();
                    break;
                }
                case TakeDamageMessage.Types.Scrab:
                case TakeDamageMessage.Types.Slog:
                case TakeDamageMessage.Types.Paramite:
                {
                    DoParamiteSlogScrabDamageVibration();
                    break;
                }
                case TakeDamageMessage.Types.Shot:
                {
                    DoParamiteSlogScrabDamageVibration();
                    break;
                }
                case TakeDamageMessage.Types.SwingingRock:
                case TakeDamageMessage.Types.FallingMeat:
                {
                    DoPlayerFallingSwingingObjectDamageVibration();
                    break;
                }
                case TakeDamageMessage.Types.Explosion:
                {
                    DoPlayerExplosionDamageVibration();
                    break;
                }
                case TakeDamageMessage.Types.Zap:
                {
                    DoPlayerElectricGateDamageVibration();
                    break;
                }
                case TakeDamageMessage.Types.Grinder:
                case TakeDamageMessage.Types.UnderfloorMeatGrinder:
                {
                    DoPlayerGrinderDamageVibration();
                    break;
                }
            }
        }
        else
        {
            base.DoDamageVibration(eDamageType);
        }
    }

    protected void DoExplosionFallOverVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.AbeKnockedOverByExplosion);
    }

    protected void DoBeeDamageVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerStungByBees);
    }

    protected void DoParamiteSlogScrabDamageVibration()
    {
        // Dead chooses the kill vibration over the hit vibration, so it depends on health being
        // applied before this is called.
        if(Dead)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerKilledByCreature);
        }
        else
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerHitByCreature);
        }
    }

    protected void DoShotDamageVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerShot);
    }

    protected void DoPlayerFallingSwingingObjectDamageVibration()
    {
        App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerHitByFallingRock);
    }

    protected void DoPlayerExplosionDamageVibration()
    {
        // Only a fatal hit vibrates here; non-fatal explosion, zap and grinder damage produce
        // none.
        if(Dead)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerKilledByExplosion);
        }
    }

    protected void DoPlayerElectricGateDamageVibration()
    {
        if(Dead)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerKilledByElectricGate);
        }
    }

    protected void DoPlayerGrinderDamageVibration()
    {
        if(Dead)
        {
            App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerKilledByGrinder);
        }
    }

    /// <summary>
    /// Turns live object references into integer references through Savable, so the state can be
    /// serialised. The state object is created on first use and reused on later stores.
    /// </summary>
    public override bool StoreState()
    {
        if (ObjectState == null)
        {
            ObjectState = new ControllableCharacterObjectState();
        }

        ControllableCharacterObjectState cState = ((ControllableCharacterObjectState)ObjectState);
        cState.m_savedLever = Savable.GetLeverReference(m_cLever);
        cState.m_savedDirectory = Savable.GetTransformReference(m_cDirectoryStoryStone);
        cState.m_savedPulleyAction = m_ePulleyAction;
        cState.m_bSavedCanAutoExitPulleyLift = m_bCanAutoExitPulleyLift;
        cState.m_savedPostPossessionTimer = Savable.SaveTimerState(m_cPostPossessionTimer);
        cState.m_savedPostPossessionWaitTime = m_fPostPossessionWaitTime;
        // The list of structs is split into three parallel lists, because the state stores only
        // serialisable values.
        cState.SeperatePossessionList(m_lstPossessionTargets);
        cState.m_savedPossessedTarget = Savable.GetTransformReference(m_cPossessedTarget);
        cState.m_lstSavedChantBirdsFlyingToAbe = Savable.GetChantBirdReferenceList(m_lstChantBirdsFlyingToPlayer);
        cState.m_cSavedHoldAbeChantingForBirdsTimer = Savable.SaveTimerState(m_cHoldPlayerChantingForBirdsTimer);
        cState.m_cSavedPostSpiritRingTimerState = Savable.SaveTimerState(m_cPostSpiritRingTimer);
        cState.m_bSavedUsingLever = m_bUsingLever;
        // Saved only while a possession effect component is held.
        if (m_cPossessionEffect != null)
        {
            cState.m_cSavedPossessionEffectState = Savable.SavePossessionEffectState(m_cPossessionEffect);
        }
        cState.m_bSavedHasSpiritRing = hasSpiritRing;
        // The delay is stored in both branches; the radius only when a live shockwave bubble
        // exists.
        if (m_cSpiritRingShockwave != null && m_cSpiritRingShockwave.m_bubble != null)
        {
            cState.m_bSavedUsingSpiritRing = true;
            cState.m_fSavedSpiritRingShockwaveRadius = m_cSpiritRingShockwave.m_bubble.radius;
            cState.m_fSavedSpiritRingShockwaveDelay = m_spiritRingShockwaveDelay;
        }
        else
        {
            cState.m_bSavedUsingSpiritRing = false;
            cState.m_fSavedSpiritRingShockwaveRadius = 0f;
            cState.m_fSavedSpiritRingShockwaveDelay = m_spiritRingShockwaveDelay;
        }
        // A live transfer bubble marks the ring as still being received and provides the radius
        // needed to respawn it.
        if (m_cSpiritRingTransfer != null && m_cSpiritRingTransfer.m_bubble != null)
        {
            cState.m_bSavedIsRecievingSpiritRing = true;
            cState.m_fSavedTransferSpiritRingRadius = m_cSpiritRingTransfer.m_bubble.radius;
            cState.m_fSavedSpiritRingPulseDelay = m_spiritRingPulseDelay;
        }
        else
        {
            cState.m_bSavedIsRecievingSpiritRing = false;
            cState.m_fSavedTransferSpiritRingRadius = 0f;
            cState.m_fSavedSpiritRingPulseDelay = m_spiritRingPulseDelay;
        }
        // The base fields are stored after this class's fields.
        base.StoreState();
        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        // Assumes StoreState has already run, since ObjectState is cast without a null check.
        ControllableCharacterObjectState state = (ControllableCharacterObjectState)ObjectState;

        // Don't reset health inbetween checkpoints
        // Reset health when new scene is loaded, save is loaded or dead
        if (!bForceRestore && WillResetOnLevelLoad() && state.m_savedHealth > 0)
        {
            // This return skips every field below, including the base restore, so the character
            // keeps its live state.
            return;
        }

        // Set it ready for RestoreState below
        base.RestoreState(bForceRestore);

        m_cLever = Savable.GetLever(state.m_savedLever);
        m_cDirectoryStoryStone = Savable.GetTransform(state.m_savedDirectory);
        m_ePulleyAction = state.m_savedPulleyAction;
        m_bCanAutoExitPulleyLift = state.m_bSavedCanAutoExitPulleyLift;
        Savable.RestoreTimerState(state.m_savedPostPossessionTimer, ref m_cPostPossessionTimer);
        m_fPostPossessionWaitTime = state.m_savedPostPossessionWaitTime;
        // Replaces the list with entries rebuilt from the saved parallel lists, each with its own
        // restored timer.
        m_lstPossessionTargets = state.CombinePossessionList();
        m_cPossessedTarget = Savable.GetTransform(state.m_savedPossessedTarget);
        m_lstChantBirdsFlyingToPlayer = Savable.GetChantBirdList(state.m_lstSavedChantBirdsFlyingToAbe);
        Savable.RestoreTimerState(state.m_cSavedHoldAbeChantingForBirdsTimer, ref m_cHoldPlayerChantingForBirdsTimer);
        Savable.RestoreTimerState(state.m_cSavedPostSpiritRingTimerState, ref m_cPostSpiritRingTimer);
        m_bUsingLever = state.m_bSavedUsingLever;
        if (state.m_cSavedPossessionEffectState != null)
        {
            // Reuses an existing effect component. Otherwise it spawns one at the same offset
            // CreatePossessionEffect uses before applying the saved effect state.
            if (m_cPossessionEffect == null)
            {
                Vector3 vecEffectPos = transform.position;
                vecEffectPos += m_vecChantEffectPosition;
                m_cPossessionEffectGameObject = (GameObject)Instantiate(m_cPossessionEffectPrefab, vecEffectPos, Quaternion.identity);
                m_cPossessionEffect = m_cPossessionEffectGameObject.GetComponent<PossessionEffect>();
            }
            Savable.RestorePossessionEffectState(state.m_cSavedPossessionEffectState, ref m_cPossessionEffect);
        }
        // Makes the presence of the spirit ring match the saved flag, spawning or destroying the
        // pulse as needed.
        if (state.m_bSavedHasSpiritRing)
        {
            if (!hasSpiritRing)
            {
                CreateSpiritRing();
            }
        }
        else
        {
            if (hasSpiritRing)
            {
                DestroySpiritRing();
            }
        }

        // An existing shockwave gets the saved radius, and a missing one is spawned at it. An
        // unsaved one is destroyed.
        if (state.m_bSavedUsingSpiritRing)
        {
            if (m_cSpiritRingShockwave == null)
            {
                CreateSpiritRingShockwave(state.m_fSavedSpiritRingShockwaveRadius);
            }
            else if (m_cSpiritRingShockwave.m_bubble != null)
            {
                m_cSpiritRingShockwave.m_bubble.radius = state.m_fSavedSpiritRingShockwaveRadius;
            }
        }
        else if (m_cSpiritRingShockwave != null)
        {
            Destroy(m_cSpiritRingShockwave.gameObject);
        }
        // Set after the branches above, so the saved delay wins in every case.
        m_spiritRingShockwaveDelay = state.m_fSavedSpiritRingShockwaveDelay;

        // Same reconciliation for the receive effect, using the saved transfer radius.
        if (state.m_bSavedIsRecievingSpiritRing)
        {
            if (m_cSpiritRingTransfer == null)
            {
                RestoreSpiritRingTransfer(state.m_fSavedTransferSpiritRingRadius);
            }
            else if (m_cSpiritRingTransfer.m_bubble != null)
            {
                m_cSpiritRingTransfer.m_bubble.radius = state.m_fSavedTransferSpiritRingRadius;
            }
        }
        else if (m_cSpiritRingTransfer != null)
        {
            Destroy(m_cSpiritRingTransfer.gameObject);
        }
        // Must come last. DestroySpiritRing above sets the pulse delay to -1, and this overwrites
        // it with the saved value.
        m_spiritRingPulseDelay = state.m_fSavedSpiritRingPulseDelay;
    }

    /// <summary>
    /// Refreshing the state is a full re-store.
    /// </summary>
    public override bool UpdateState()
    {
        return StoreState();
    }

    #region ControllableCharacterObjectState class
    /// <summary>
    /// Serialisable snapshot of ControllableCharacter. References are stored as integers and
    /// resolved back through Savable.
    /// </summary>
    public class ControllableCharacterObjectState : CharacterObjectState
    {
        const int nVersion = 0;
        public int m_savedLever;
        public int m_savedDirectory;
        public PulleyAction m_savedPulleyAction;
        public bool m_bSavedCanAutoExitPulleyLift;
        public TimerState m_savedPostPossessionTimer;
        public float m_savedPostPossessionWaitTime;
        public List<int> m_savedPossessionTargetsTarget;
        public List<float> m_savedPossessionTargetsTimeToPossess;
        public List<TimerState> m_savedPossessionTargetsTimer;
        public int m_savedPossessedTarget;
        public List<int> m_lstSavedChantBirdsFlyingToAbe;
        public TimerState m_cSavedHoldAbeChantingForBirdsTimer;
        public TimerState m_cSavedPostSpiritRingTimerState;
        public bool m_bSavedUsingLever;
        public PossessionEffectState m_cSavedPossessionEffectState;
        public bool m_bSavedHasSpiritRing;
        public bool m_bSavedUsingSpiritRing;
        public float m_fSavedSpiritRingShockwaveRadius;
        public float m_fSavedSpiritRingShockwaveDelay;
        public bool m_bSavedIsRecievingSpiritRing;
        public float m_fSavedTransferSpiritRingRadius;
        public float m_fSavedSpiritRingPulseDelay;

        public ControllableCharacterObjectState() : base() { }

        /// <summary>
        /// Used by Clone. The lists and other reference fields are shared with the source, not
        /// copied element by element.
        /// </summary>
        public ControllableCharacterObjectState(ControllableCharacterObjectState state) : base(state)
        {
            m_savedLever = state.m_savedLever;
            m_savedDirectory = state.m_savedDirectory;
            m_savedPulleyAction = state.m_savedPulleyAction;
            m_bSavedCanAutoExitPulleyLift = state.m_bSavedCanAutoExitPulleyLift;
            m_savedPostPossessionTimer = state.m_savedPostPossessionTimer;
            m_savedPostPossessionWaitTime = state.m_savedPostPossessionWaitTime;
            m_savedPossessionTargetsTarget = state.m_savedPossessionTargetsTarget;
            m_savedPossessionTargetsTimeToPossess = state.m_savedPossessionTargetsTimeToPossess;
            m_savedPossessionTargetsTimer = state.m_savedPossessionTargetsTimer;
            m_savedPossessedTarget = state.m_savedPossessedTarget;
            m_lstSavedChantBirdsFlyingToAbe = state.m_lstSavedChantBirdsFlyingToAbe;
            m_cSavedHoldAbeChantingForBirdsTimer = state.m_cSavedHoldAbeChantingForBirdsTimer;
            m_cSavedPostSpiritRingTimerState = state.m_cSavedPostSpiritRingTimerState;
            m_bSavedUsingLever = state.m_bSavedUsingLever;
            m_cSavedPossessionEffectState = state.m_cSavedPossessionEffectState;
            m_bSavedHasSpiritRing = state.m_bSavedHasSpiritRing;
            m_bSavedUsingSpiritRing = state.m_bSavedUsingSpiritRing;
            m_fSavedSpiritRingShockwaveRadius = state.m_fSavedSpiritRingShockwaveRadius;
            m_fSavedSpiritRingShockwaveDelay = state.m_fSavedSpiritRingShockwaveDelay;
            m_bSavedIsRecievingSpiritRing = state.m_bSavedIsRecievingSpiritRing;
            m_fSavedTransferSpiritRingRadius = state.m_fSavedTransferSpiritRingRadius;
            m_fSavedSpiritRingPulseDelay = state.m_fSavedSpiritRingPulseDelay;
        }

        /// <summary>
        /// Builds three index-aligned lists, one entry per target, in list order.
        /// </summary>
        public void SeperatePossessionList(List<PossessionTargetInfo> possessionTargets)
        {
            m_savedPossessionTargetsTarget = new List<int>();
            m_savedPossessionTargetsTimeToPossess = new List<float>();
            m_savedPossessionTargetsTimer = new List<TimerState>();

            for (int nListEntryIndex = 0; nListEntryIndex < possessionTargets.Count; nListEntryIndex++)
            {
                m_savedPossessionTargetsTarget.Add(Savable.GetTransformReference(possessionTargets[nListEntryIndex].m_cTarget));
                m_savedPossessionTargetsTimeToPossess.Add(possessionTargets[nListEntryIndex].m_fTimeToPossess);
                m_savedPossessionTargetsTimer.Add(Savable.SaveTimerState(possessionTargets[nListEntryIndex].cPossessionTimer));
            }
        }

        /// <summary>
        /// Rebuilds one entry per saved target. It relies on the three parallel lists having the
        /// same length as the target list.
        /// </summary>
        public List<PossessionTargetInfo> CombinePossessionList()
        {
            List<PossessionTargetInfo> possessionTargets = new List<PossessionTargetInfo>();

            for (int nListEntryIndex = 0; nListEntryIndex < m_savedPossessionTargetsTarget.Count; nListEntryIndex++)
            {
                PossessionTargetInfo possessionInfo = new PossessionTargetInfo();
                possessionInfo.m_cTarget = Savable.GetTransform(m_savedPossessionTargetsTarget[nListEntryIndex]);
                possessionInfo.m_fTimeToPossess = m_savedPossessionTargetsTimeToPossess[nListEntryIndex];
                // A fresh timer is taken from TimerManager so the restored state has its own timer
                // to write into.
                possessionInfo.cPossessionTimer = TimerManager.GetTimer();
                Savable.RestoreTimerState(m_savedPossessionTargetsTimer[nListEntryIndex], ref possessionInfo.cPossessionTimer);
                possessionTargets.Add(possessionInfo);
            }

            return possessionTargets;
        }

        public override ScriptedObjectState Clone()
        {
            return new ControllableCharacterObjectState(this);
        }

        /// <summary>
        /// The same method reads or writes through ref, so the call order is the file format.
        /// Adding, removing or reordering a call changes the layout that existing saves were
        /// written with. A version value of 0 comes first and the base fields come last.
        /// </summary>
        public override void IO()
        {
            int version = 0;
            IOStream.IO(ref version);
            IOStream.IO(ref m_savedLever);
            IOStream.IO(ref m_savedDirectory);
            IOStream.IOEnum<PulleyAction>(ref m_savedPulleyAction);
            IOStream.IO(ref m_bSavedCanAutoExitPulleyLift);
            App.SaveLoadSystem.IOTimerState(ref m_savedPostPossessionTimer);
            IOStream.IO(ref m_savedPostPossessionWaitTime);
            IOStream.IO(ref m_savedPossessionTargetsTarget);
            IOStream.IO(ref m_savedPossessionTargetsTimeToPossess);
            App.SaveLoadSystem.IOTimerStateList(ref m_savedPossessionTargetsTimer);
            IOStream.IO(ref m_savedPossessedTarget);
            IOStream.IO(ref m_lstSavedChantBirdsFlyingToAbe);
            App.SaveLoadSystem.IOTimerState(ref m_cSavedHoldAbeChantingForBirdsTimer);
            App.SaveLoadSystem.IOTimerState(ref m_cSavedPostSpiritRingTimerState);
            IOStream.IO(ref m_bSavedUsingLever);
            App.SaveLoadSystem.IOPossessionEffectState(ref m_cSavedPossessionEffectState);
            IOStream.IO(ref m_bSavedHasSpiritRing);
            IOStream.IO(ref m_bSavedUsingSpiritRing);
            IOStream.IO(ref m_fSavedSpiritRingShockwaveRadius);
            IOStream.IO(ref m_fSavedSpiritRingShockwaveDelay);
            IOStream.IO(ref m_bSavedIsRecievingSpiritRing);
            IOStream.IO(ref m_fSavedTransferSpiritRingRadius);
            IOStream.IO(ref m_fSavedSpiritRingPulseDelay);
            base.IO();
        }

        /// <summary>
        /// Identifies this state class within the save data.
        /// </summary>
        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.ControllableCharacterObjectState;
        }
    }
    #endregion

    #region Enum PulleyAction
    /// <summary>
    /// The pulley action starts as Idle.
    /// </summary>
    public enum PulleyAction
    {
        Idle = 0,
        Up,
        Down
    }
    #endregion
}

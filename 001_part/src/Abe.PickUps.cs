/*
 * Drives the player character's per-frame behaviour and several of its actions. Update waits out a
 * five-frame start delay, then runs timed voice reactions to Mudokon and Slig deaths, starts falls
 * when Abe leaves the ground, handles hold and toggle sneaking, and drops a pick-up on the throw
 * input. Kill picks a death state, sound and trophy record from the damage type. Pick-up methods
 * keep NumPickUps under a cap and hand a held object to physics when thrown. Shrykull methods tie
 * a charge count to a chest pulse and an on-screen counter, and CanHang and DoJump raycast for
 * JumpPad edges to choose climb or jump states.
 */
using UnityEngine;

public partial class Abe : ControllableCharacter, AIMessageDamage
{
	public enum Tool
	{
		PickUp,
		Projectile,
		Shrykull,
	
		/// <summary>
		/// NumItems comes after the real entries, so its value, 3, equals the number of tools above
		/// it.
		/// </summary>
		NumItems
	}

	public override void Awake()
	{		
		// Update returns early for the next five frames while this counts down, so none of its
		// per-frame logic runs then, base.Update included.
		delayFrames = 5;
		
		// i1 indexes the name array apart from the enum walk and advances only for names that are
		// kept, so skipping None and NumItems leaves no gaps in the array.
		int i1 = 0;
		foreach (string astrName in System.Enum.GetNames(typeof(AnimatorFlags)))
		{
			// AnimatorFlags names the animator bools of m_astrAnimatorFlags in the same order, so
			// each name goes back to its own slot; the triggers of AnimatorFlag are not reset here.
			if (astrName != AnimatorFlag.None.ToString() && astrName != AnimatorFlag.NumItems.ToString())
			{
				m_astrAnimatorFlags[i1] = astrName;
				++i1;
			}
		}
		
		if (GlobalSettings.getSettingsData().m_bUsingPreorderDLCSkin)
		{
			m_cScrubHat.SetActive(true);
		}	
		
		// The base Awake runs only after the flag names are filled in and the hat is set up.
		base.Awake();
	}

	public override void Update()
	{
		if (delayFrames > 0)
		{
			delayFrames--;
			return;
		}
		
		if (m_bDebugLogAbe)
		{
			if (m_eLastState != m_eState || m_bLastGravityEnabled != GravityEnabled)
			{
				m_eLastState = m_eState;
				m_bLastGravityEnabled = GravityEnabled;
			}
		}
		
		FindClosestMudokonSlaves();
		
		if (IsActiveInGameplay())
		{
			// Each death reaction uses two timers. While the cooldown is positive it counts down
			// and the trigger stays frozen. Once the cooldown is spent, the trigger counts down,
			// and on reaching zero with Abe alive he says "oops", a 3 s cooldown starts and the
			// trigger is cleared. For example, a trigger of 0.5 at about 0.0167 s per frame fires
			// after about 30 frames. If Abe is dead when it expires, the reaction is dropped and
			// no cooldown starts.
			if (m_MudDeathResponseCooldown > 0.0f)
			{
				m_MudDeathResponseCooldown = m_MudDeathResponseCooldown - Time.deltaTime;
			}
			else if (m_MudDeathResponseTrigger > 0.0f)
			{
				m_MudDeathResponseTrigger = m_MudDeathResponseTrigger - Time.deltaTime;
				
				if (m_MudDeathResponseTrigger <= 0.0f && !Dead)
				{
					Speak();
					Ear2.GetInstance().PostWord(Ear2.Word.AbeOops, transform);
					AkSoundEngine.PostEvent("Play_vox_abe_oops", gameObject);
					m_MudDeathResponseCooldown = 3.0f;
					m_MudDeathResponseTrigger = 0.0f;
				}
			}
				
			// Same two-timer scheme as the Mudokon reaction, but Abe laughs and the cooldown is 2
			// s.
			if (m_SligDeathResponseCooldown > 0.0f)
			{
				m_SligDeathResponseCooldown = m_SligDeathResponseCooldown - Time.deltaTime;
			}
			else if (m_SligDeathResponseTrigger > 0.0f)
			{
				m_SligDeathResponseTrigger = m_SligDeathResponseTrigger - Time.deltaTime;
				
				if (m_SligDeathResponseTrigger <= 0.0f && !Dead)
				{
					Speak();
					Ear2.GetInstance().PostWord(Ear2.Word.AbeLaugh, transform);
					AkSoundEngine.PostEvent("Play_vox_abe_laugh", gameObject);
					m_SligDeathResponseCooldown = 2.0f;
					m_SligDeathResponseTrigger = 0.0f;
				}
			}
		}
		
		// A fall starts only when Abe is alive and off the ground, is in none of these airborne or
		// special states, and is not attached to a lift. This runs before base.Update, so the base
		// update already sees the fall state.
		if (!Dead && !m_bOnGround 
		    && m_eState != States.Fall && m_eState != States.HitWall
			&& m_eState != States.FallHang && m_eState != States.ExitSidewaysDoor
		    && m_eState != States.SlingShotHit && m_eState != States.RollBoost
			&& m_eState != States.ExplosionFall && m_eState != States.HitWallFall
			&& m_eState != States.Zap && m_cLiftHitTransform == null)
		{
			// Running and rolling off a ledge first try to catch a hang from the edge and fall
			// only if that fails. Running also drops sneak mode first. Every other state falls at
			// once.
			if (m_eState == States.Movement)
			{
				m_bSneaking = false;
				
				if (!CheckForHangFromRunOrRoll())
					FallInit(FallVelocity);
			}
			else if (m_eState == States.Roll)
			{
				if (!CheckForHangFromRunOrRoll())
					FallInit(FallVelocity);
			}
			else
				FallInit(FallVelocity);
		}
		
		base.Update();
		
		// Sneak input is read only while not running. Holding sneak forces sneaking and cancels
		// toggle mode. Releasing it ends sneaking unless toggle mode is on. A sneak press flips
		// sneaking and turns toggle mode on. For example, a single press while not holding sets
		// sneaking to true, and later frames without the hold keep it, because m_bSneakToggled is
		// set.
		if (!IsRunning)
		{			
			// m_bMustReleaseSneakHold makes the hold input count only after the button has been
			// let go once.
			if (InputManager.SneakHold() && !m_bMustReleaseSneakHold)
			{
				m_bSneakToggled = false;
				
				if (!m_bSneaking)
					m_bSneaking = true;
			}
			else if (!m_bSneakToggled)
			{
				m_bSneaking = false;
			}
			
			if (InputManager.Sneak())
			{
				m_bSneakToggled = true;
				m_bSneaking = !m_bSneaking;
			}
		}
		
		// The latch is cleared whenever the hold input is up, even while running.
		if (!InputManager.SneakHold())
			m_bMustReleaseSneakHold = false;
			
		// m_bSneakModeSound records the last sneak state that was voiced, so the in or out sound
		// plays once per change. A change made while CanPlaySneakSound is false plays later, once
		// it turns true.
		if (CanPlaySneakSound() && m_bSneakModeSound != m_bSneaking)
		{
			if (m_bSneaking)
				AkSoundEngine.PostEvent("Play_abe_sneak_mode_in", gameObject);
			else
				AkSoundEngine.PostEvent("Play_abe_sneak_mode_out", gameObject);
			
			m_bSneakModeSound = m_bSneaking;
		}

		UpdateSpiritRing();

		UpdateShrykull();
		
		WithinRangeOfFollower(1.1f);
		
		DoBeeAndBatControl("Bee Attack", "Play_vox_abe_bee_attack", "Stop_vox_abe_bee_attack");
		
		// Dropping needs Abe alive, not respawning, in gameplay, drops allowed, the drop timer not
		// counting down and the throw input. DropPickUp restarts that timer, which spaces out
		// drops.
		if (!Dead && !m_bRespawning && IsActiveInGameplay())
		{
			if (m_bCanDropPickUp && m_cTimeUntilNextDropTimer.State != Timer.TimerState.CountingDown && InputManager.Throw())
				DropPickUp();
		}
	}
	
	private void ProcessExitState()
	{
		// Only the Elum exit state does anything; any other value leaves Abe as he is.
		switch (m_eExitState)
		{
		case ExitState.Elum:
			MountElum();
			
			break;
		}
	}
	
	/// <summary>
	/// Abe is unhidden and moved to the zap death state before the base ragdoll handling runs.
	/// </summary>
	public override void RagdollZapped(Transform cZapPosition)
	{
		hidden = false;
		ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathZap);
		m_bRagdollZapped = true;
		base.RagdollZapped(cZapPosition);
	}
	
	protected override void SpawnRagdoll()
	{
		// The guard means repeated calls never create a second ragdoll. The ragdoll death state is
		// entered only if the base call actually produced one.
		if (Dead && m_instantiatedRagdoll == null)
		{
			base.SpawnRagdoll();
			
			if (m_instantiatedRagdoll != null)
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathRagdoll);
		}
		
		// GarbageCollect runs on every call, including calls that spawned nothing.
		App.getInstance().GarbageCollect();
	}

	public void GroundAfterEntryPoint()
	{
		ClearAnimatorFlags();
		
		// A crossfade of zero duration on layer 0 snaps straight to the idle animation, matching
		// the idle state machine set next.
		Animator.CrossFade(m_nIdleState, 0.0f, 0);
		
		ReInitStateMachine(JAWStateMachine.SMStates.AbeIdle);
		
		Ground();
	}
	
	private void AbeFallImmune()
	{
		m_bFallImmune = true;
	}
	
	/// <summary>
	/// The common steps run first for every damage type: stop Abe's voice, play a death response on
	/// the first follower if there is one, post the death music except for death planes, report the
	/// player through SetPlayer, remove the spirit ring, release any held pick-up and update the
	/// still-life trophy. The switch then picks the death-type record and the death presentation.
	/// </summary>
	private void Kill(TakeDamageMessage cTakeDamageMessage)
	{
		AkSoundEngine.PostEvent("Stop_abe_vo", gameObject);
		if (Followers.Count > 0)
			AkSoundEngine.PostEvent("Play_vox_mudslave_death_response_abe", Followers[0].gameObject);

		if(cTakeDamageMessage.Type != TakeDamageMessage.Types.DeathPlane)
		{
			App.musicsystem.PostMusicTrigger("trigger_death");
		}
		App.getInstance().SetPlayer(this, true);
		
		DestroySpiritRing();
		
		// The held pick-up is released with zero velocity. ThrowPickUpEvent still takes one from
		// NumPickUps, and the counter is not refreshed because bShowCounter is false.
		if (mPickUp != null)
			ThrowPickUpEvent(Vector3.zero, false);
		
		App.getInstance().UpdateStillLifeTrophy();
		switch (cTakeDamageMessage.Type)
		{
		case TakeDamageMessage.Types.Explosion:
			// The sender must carry an Explosion component. Sources not listed here record no
			// death type but still use the explosion death state.
			Explosion cExplosion = cTakeDamageMessage.Sender.GetComponent<Explosion>();
			switch (cExplosion.m_eExplosionSource)
			{
				case Explosion.ExplosionSource.FlyingMine:
					App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.FlyingMine);
					break;
				case Explosion.ExplosionSource.ProximityMine:
					App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.ProximityMine);
					break;
				case Explosion.ExplosionSource.ToggleMine:
					App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.ToggleMine);
					break;
				case Explosion.ExplosionSource.TimedMine:
					App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.TimedMine);
					break;
				case Explosion.ExplosionSource.Grenade:
					App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Grenade);
					break;
			}
			ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathExplosion);
			
			break;
			
		case TakeDamageMessage.Types.Shot:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Shot);
			// Shot and Slog deaths choose the front or back animation by whether Abe faces the
			// sender.
			if (IsFacing(cTakeDamageMessage.Sender))
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathShotFront);
			else
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathShotBack);
			
			break;
			
		case TakeDamageMessage.Types.Slog:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Slog);
			AkSoundEngine.PostEvent("Play_slog_attack_impact", gameObject);
			if (IsFacing(cTakeDamageMessage.Sender))
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathShotFront);
			else
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathShotBack);

			break;
			
		// Both grinder kinds share one death state but record different death types.
		case TakeDamageMessage.Types.Grinder:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Grinder);
			ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathGrinder);
			
			break;
		case TakeDamageMessage.Types.UnderfloorMeatGrinder:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.UnderfloorMeatGrinder);
			ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathGrinder);
			
			break;
			
		case TakeDamageMessage.Types.Zap:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.ElectricGate);
			// The zap position is set from the sender before the zap death state starts.
			SetDeathZapPosition(cTakeDamageMessage.Sender, false);
			ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathZap);
			
			break;
			
		case TakeDamageMessage.Types.Bees:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Bees);
			// Bees and Bat share the AbeDeathBees state.
			ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathBees);
			
			break;
		
		case TakeDamageMessage.Types.Bat:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Bat);
			ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathBees);
			
			break;

		case TakeDamageMessage.Types.Impender:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Impender);
			
			// Impender deaths use the Scrab death states, and a sender whose name contains
			// "Rolling" adds an impact sound.
			if (cTakeDamageMessage.Sender.name.Contains("Rolling"))
				AkSoundEngine.PostEvent("Play_swing_ball_character_impact", gameObject);
			
			if (IsFacing(cTakeDamageMessage.Sender))
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathScrabFront);
			else
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathScrabBack);

			break;
			
		case TakeDamageMessage.Types.Scrab:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Scrab);
			if (IsFacing(cTakeDamageMessage.Sender))
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathScrabFront);
			else
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathScrabBack);

			break;
			
		case TakeDamageMessage.Types.Paramite:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Paramite);
			AkSoundEngine.PostEvent("Play_paramite_attack_impact", gameObject);
			if (IsFacing(cTakeDamageMessage.Sender))
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathScrabFront);
			else
				ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathScrabBack);

			break;
			
		case TakeDamageMessage.Types.DeathPlane:
			// A death plane changes no state. It records a trapdoor or pit death, lets Abe
			// deactivate once off screen and detaches him from his spline, and the death music was
			// skipped earlier.
			if(m_bFellThroughTrapdoor)
				App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Trapdoor);
			else
				App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.DeathPit);
			AkSoundEngine.PostEvent("Play_vox_abe_fall_scream", gameObject);
			m_bDeactivateWhenOffScreen = true;
			SmartSplineController.BezierSplineGO = null;
			
			break;
			
		case TakeDamageMessage.Types.Gas:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.Gas);
			ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathGas);
			
			break;
			
		case TakeDamageMessage.Types.SwingingRock:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.SwingingRock);
			AkSoundEngine.PostEvent("Play_swing_ball_character_impact", gameObject);
			// SwingingRock and FallingMeat hand Abe to the ragdoll instead of a death state.
			ToRagdoll();
			
			break;
			
		case TakeDamageMessage.Types.FallingMeat:
			MeatFall cMeatFall = cTakeDamageMessage.Sender.GetComponent<MeatFall>();
			
			AkSoundEngine.PostEvent("Play_vox_abe_pain_grunt", gameObject);
			
			// The sender must carry a MeatFall component. Any type other than meat is recorded as
			// a falling rock.
			if (cMeatFall.m_type == MeatFall.type.meat)
				App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.FallingMeat);
			else
				App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.FallingRock);
			
			ToRagdoll();
			
			break;
			
		case TakeDamageMessage.Types.SlingShot:
			App.getInstance().CheckWhyDoBirdsSuddenlyAppearTrophy(App.AbeDeathTypes.NativeSlingshot);
			ReInitStateMachine(JAWStateMachine.SMStates.AbeSlingShotDeath);
			
			break;
			
		case TakeDamageMessage.Types.Fall:
			// A fall death records no death type. Damage types not listed in this switch get only
			// the common steps above.
			ReInitStateMachine(JAWStateMachine.SMStates.AbeDeathFallFloor);
			
			break;
		}
	}
	
	/// <summary>
	/// Only the floor and wall flags change here; the trigger flag keeps its current value when
	/// reapplied.
	/// </summary>
	protected void EnableCharacterController()
	{
		m_bIgnoreFloorCollisions = false;
		m_bIgnoreWallCollisions = false;
		SetPhysicsCollisions();
	}
	
	protected void DisableCharacterController()
	{
		m_bIgnoreFloorCollisions = true;
		m_bIgnoreWallCollisions = true;
		SetPhysicsCollisions();
	}
	
	private void SetPhysicsCollisions()
	{
		// Physics.IgnoreLayerCollision works on whole layer pairs, so these settings affect every
		// object on the player layer, not only this one.
		Physics.IgnoreLayerCollision(PhysicsMasks.PlayerLayer, PhysicsMasks.FloorLayer, m_bIgnoreFloorCollisions);
		Physics.IgnoreLayerCollision(PhysicsMasks.PlayerLayer, PhysicsMasks.WallLayer, m_bIgnoreWallCollisions);
		Physics.IgnoreLayerCollision(PhysicsMasks.PlayerLayer, PhysicsMasks.TriggerLayer, m_bIgnoreTriggerCollisions);
	}
	
	/// <summary>
	/// Each material using the BumpSpecProbed shader is replaced with one of four scar materials,
	/// chosen from the two temple-completion flags. Other materials are kept. The edits go into a
	/// local array and take effect only when the whole array is assigned back to the renderer. With
	/// no renderers given, Abe's own renderers are used.
	/// </summary>
	public void ChangeScarTexture(SkinnedMeshRenderer[] acSkinnedMeshRenderers = null, bool bSetShadowLuminance = true)
	{
		bool bParaTempleCompleted = App.getInstance().m_bParaTempleComplete;
		bool bScrabTempleCompleted = App.getInstance().m_bScrabTempleComplete;
		
		if (acSkinnedMeshRenderers == null)
			acSkinnedMeshRenderers = m_acSkinnedMeshRenderer;
		
		for (int i = 0; i < acSkinnedMeshRenderers.Length; i++)
		{
			SkinnedMeshRenderer cSkinnedMeshRenderer = acSkinnedMeshRenderers[i];
		
			Material[] cMaterials = cSkinnedMeshRenderer.materials;
			
			for (int j = 0; j < cSkinnedMeshRenderer.materials.Length; ++j)
			{
				if (cSkinnedMeshRenderer.materials[j].shader.name == "BumpSpecProbed")
				{
					// The four branches cover every flag combination, so exactly one applies. For
					// example, Paramite temple done and Scrab temple not done gives the Paramite
					// scar.
					if (bParaTempleCompleted && bScrabTempleCompleted)
					{
						cMaterials[j] = m_cScarMaterials.GetBothScarMat();
					}
					else if (bParaTempleCompleted && !bScrabTempleCompleted)
					{
						cMaterials[j] = m_cScarMaterials.GetParaScarMat();
					}
					else if (!bParaTempleCompleted && bScrabTempleCompleted)
					{
						cMaterials[j] = m_cScarMaterials.GetScrabScarMat();
					}
					else if (!bParaTempleCompleted && !bScrabTempleCompleted)
					{
						cMaterials[j] = m_cScarMaterials.GetNoScarMat();
					}
					
					// The luminance is written to the new material in cMaterials before it is
					// assigned back below.
					if (bSetShadowLuminance)
						cMaterials[j].SetFloat("_fShadowLuminance", fShadowLuminance);
				}
			}
			cSkinnedMeshRenderer.materials = cMaterials;
		}
	}

	public Well WellFocus
	{
		get
		{
			return m_wellFocus;
		}

		set
		{
			m_wellFocus = value;
		}
	}

	public Well WellFallFocus
	{
		get
		{
			return m_wellFallFocus;
		}
		
		set
		{
			m_wellFallFocus = value;
		}
	}
	
	public Well WellInteract
	{
		get
		{
			return m_wellInteract;
		}
		
		set
		{
			m_wellInteract = value;
		}
	}

	public PickUp CheckForPickUps()
	{
		// Returns the first pick-up in the shared static list whose pick-up range contains Abe and
		// that can be picked up, or null if none does.
		for (int i = 0; i < PickUp.m_lstPickups.Count; i++)
		{
			Sphere cSphere = PickUp.m_lstPickups[i].m_cPickupRange;
				
			if (cSphere.Contains(transform.position) && PickUp.m_lstPickups[i].m_bCanBePickedUp)
			{
				return PickUp.m_lstPickups[i];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Unlike CheckForPickUps, this ignores m_bCanBePickedUp and tests the automatic range,
	/// returning the first match in list order.
	/// </summary>
	public PickUp CheckForAutomaticPickUps()
	{
		for (int i = 0; i < PickUp.m_lstPickups.Count; i++)
		{
			Sphere cSphere = PickUp.m_lstPickups[i].m_cAutomaticPickupRange;
			
			if (cSphere.Contains(transform.position))
				return PickUp.m_lstPickups[i];
		}
		
		return null;
	}

	public void GrabPickUp(PickUp pickup)
	{
		if (pickup.m_bCanBePickedUp)
		{
			// Collection happens only below the cap, and the amount is clamped after adding. For
			// example, with a cap of 10, a count of 8 and a pick-up of 5, the count becomes 13 and
			// is clamped to 10; the surplus is lost and the pick-up is destroyed. At the cap the
			// pick-up stays in the world, but the counter is still shown.
			if (NumPickUps < m_cMaxNumPickups.GetDifficultyValue())
			{
				NumPickUps += pickup.PickupCount;
								
				if (NumPickUps > m_cMaxNumPickups.GetDifficultyValue())
					NumPickUps = m_cMaxNumPickups.GetDifficultyValue();
				
				AkSoundEngine.PostEvent("Play_abe_grab_item", pickup.gameObject);				
				pickup.Grab();				
				Destroy(pickup.gameObject);
			}
			
			ShowPickupAmmoCounter(true);
		}
	}
	
	/// <summary>
	/// Works as an edge trigger. It returns true only on the first call that finds a pick-up after
	/// a call found none. m_bOnPickup then blocks repeat collection while Abe stays in range, even
	/// if the count was full and nothing was taken.
	/// </summary>
	private bool CheckRollingOverPickup()
	{
		PickUp cPickUp = CheckForPickUps();

		if (cPickUp == null)
		{
			m_bOnPickup = false;
		}
		else if (!m_bOnPickup)
		{
			m_bOnPickup = true;
			RollOverPickUp(cPickUp);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Same counting and capping as GrabPickUp, but the pick-up is told it was rolled over instead
	/// of grabbed.
	/// </summary>
	public void RollOverPickUp(PickUp pickup)
	{
		if (pickup.m_bCanBePickedUp)
		{
			if (NumPickUps < m_cMaxNumPickups.GetDifficultyValue())
			{
				NumPickUps += pickup.PickupCount;
				
				if (NumPickUps > m_cMaxNumPickups.GetDifficultyValue())
					NumPickUps = m_cMaxNumPickups.GetDifficultyValue();
				
				AkSoundEngine.PostEvent("Play_abe_grab_item", pickup.gameObject);				
				pickup.RollOver();				
				Destroy(pickup.gameObject);
			}
			
			ShowPickupAmmoCounter(true);
		}
	}
	
	public void SetAnimatorThrowAngle(float fThrowAngle)
	{
		// The animator parameter and the cached m_fThrowAngleAnimator are written together so they
		// stay equal.
		m_cAnimator.SetFloat("fThrowAngle", fThrowAngle);
		m_fThrowAngleAnimator = fThrowAngle;
	}
	
	private void DropPickUp()
	{
		// Dropping only starts when nothing is held. On Rock levels it is skipped whenever
		// NumPickUps is nonzero; other pick-up types go ahead at any count.
		if (mPickUp == null)
		{
			if (LevelSettings.getInstance().PickUpType == ePickUpType.Rock && NumPickUps != 0)
				return;
			
			InitProjectile();
				
			// While crouching, the new projectile is raised 0.15 along its own local up axis.
			if (m_bCrouching && mPickUp != null)
				mPickUp.transform.Translate(0.0f, 0.15f, 0.0f);
			
			Grenade cGrenade = mPickUp.GetComponent<Grenade>();
			
			if(cGrenade)
			{
				// A grenade starts cooking before it is released.
				cGrenade.StartCook();
			}			
			
			// The drop velocity is Abe's average velocity scaled by the multiplier, so a drop
			// while standing still has zero velocity.
			ThrowPickUpEvent(m_vecAverageVelocity * m_fDropProjectileVelocityMultiplyer, true);
			
			ShowPickupAmmoCounter(true);
			m_cTimeUntilNextDropTimer.Start(m_fTimeUntilNextDrop);
		}
	}
	
	public void ThrowPickUpEvent(Vector3 vecVelocity, bool bShowCounter = true)
	{
		// Does nothing when nothing is held. The count drops by one but never below zero. The
		// object is unparented and given gravity before Throw. Clearing mPickUp afterwards lets
		// the next drop create a new one.
		if (mPickUp != null)
		{
			if (NumPickUps > 0)
				--NumPickUps;
		
			if (bShowCounter)
				UpdatePickupAmmoCounter(true);
			
			mPickUp.transform.parent = null;
			mPickUp.rigidbody.useGravity = true;
			mPickUp.Throw(vecVelocity);
			mPickUp = null;
		}
	}
	
	public void ClearPickups()
	{
		// The on-screen counter is set to the new count so the display and NumPickUps stay equal.
		NumPickUps = 0;
		m_cPickupAmmoCounter.SetCount(NumPickUps);
	}
	
	public bool hasShrykull
	{
		get
		{
			// Depends on the pulse object existing, not on the charge count.
			return ( m_shrykullPulse != null);
		}
	}
	
	void UpdateShrykull ()
	{
		// While charges remain, a missing pulse is recreated unless Abe is hidden, so it reappears
		// once he is shown again. Each expiry of the pulse timer re-shows the counter, and that
		// restarts the timer, so the counter pulses again every m_fShrykullCountPulseTime.
		if ( m_nShrykullCharges > 0 )
		{
			if ( m_shrykullPulse == null && hidden == false)
				CreateShrykullPulse();
			
			if ( m_cShrykullCountPulseTimer.State == Timer.TimerState.Expired )
				ShowShrykullAmmoCounter();
		}
	}
	
	void CreateShrykullPulse ()
	{
		// The pulse is parented to the chest at its local origin. The ready sound is posted even
		// if instantiation returned null.
		Transform obj = (Transform)Object.Instantiate(GameSettings.shrykullPulsePrefab);
		if ( obj != null )
		{
			obj.parent = m_Chest;
			obj.localPosition = Vector3.zero;
			m_shrykullPulse = obj.gameObject.GetComponent<Pulse>();
		}
		AkSoundEngine.PostEvent("Play_shrykrull_ready", gameObject);
	}
	
	public void AddShrykullCharges(int chargesToAdd)
	{
		// Charges are added with no upper limit and the counter is pulsed with the new total.
		m_nShrykullCharges += chargesToAdd;
		ShowShrykullAmmoCounter();
	}
	
	public void ClearShrykull()
	{
		// Does nothing when there are no charges. With Unity's overloaded null check, once the
		// destroyed pulse is gone hasShrykull reads false and UpdateShrykull can create a new
		// pulse when charges are added again.
		if ( m_nShrykullCharges != 0 )
		{
			m_nShrykullCharges = 0;
			if ( m_shrykullPulse != null )
			{
				Destroy(m_shrykullPulse.gameObject);
			}
			
			ShowShrykullAmmoCountDownCounter();
			
			App.getInstance().GarbageCollect();
		}
	}
	
	private void ShowShrykullAmmoCounter()
	{
		m_cShrykullAmmoCounter.gameObject.SetActive(true);
		m_cShrykullAmmoCounter.DoPulse(m_nShrykullCharges);
		m_cShrykullCountPulseTimer.Start(m_fShrykullCountPulseTime);
	}
	
	private void ShowShrykullAmmoCountDownCounter()
	{
		// The timer is reset rather than started, and the count-down display is shown with the
		// charge count, which ClearShrykull has already set to 0.
		m_cShrykullCountPulseTimer.Reset();
		m_cShrykullAmmoCounter.gameObject.SetActive(true);
		m_cShrykullAmmoCounter.DoCountPulse(m_nShrykullCharges);
	}
	
	private bool CanHang()
	{
		RaycastHit hit;
		// Casts down from Abe for one floor's distance against the climb layer and uses the
		// JumpPad on the parent of the hit collider.
		if (Physics.Raycast(transform.position, -Vector3.up, out hit, GameSettings.DistanceBetweenFloors, PhysicsMasks.ClimbLayerMask))
		{
			try
			{
				JumpPad = hit.transform.parent.GetComponent<JumpPad>();
			}
			catch (System.Exception)
			{
			}
			// On a pad one unit wide the edge is chosen from Abe's facing. Facing right prefers
			// the left edge, then the right. Facing left prefers the right edge, then the left. If
			// neither edge allows hoisting, the edge is None. On wider pads the edge is the one
			// whose hoist trigger was hit.
			if (JumpPad.Width == 1)
			{
				m_eJumpPadEdge = JumpPadEdge.None;
				if (m_cSmartSplineController.FacingRight)
				{
					if (JumpPad.CanHangHoistLeft)
						m_eJumpPadEdge = JumpPadEdge.Left;
					else if (JumpPad.CanHangHoistRight)
						m_eJumpPadEdge = JumpPadEdge.Right;
				}
				else
				{
					if (JumpPad.CanHangHoistRight)
						m_eJumpPadEdge = JumpPadEdge.Right;
					else if (JumpPad.CanHangHoistLeft)
						m_eJumpPadEdge = JumpPadEdge.Left;
				}
			}
			else
			{
				if (hit.transform == JumpPad.LeftHoistTrigger)
					m_eJumpPadEdge = JumpPadEdge.Left;
				else
					m_eJumpPadEdge = JumpPadEdge.Right;
			}
			
			// Climbing down happens only when the chosen edge allows hoisting. If Abe faces the
			// edge's double-edge point, he turns first and the climb is queued after the turn.
			// Otherwise it starts at once. Any other outcome returns false.
			if (m_eJumpPadEdge == JumpPadEdge.Left)
			{
				if (JumpPad.CanHangHoistLeft)
				{		
					if (IsFacing(JumpPad.m_vecLeftHoistTriggerDoubleEdge))
					{
						ClearStateQueue();
						GoToTurn();
						EnqueueState(JAWStateMachine.SMStates.AbeClimbDown);
						return true;
					}
					else
					{
						SetState(JAWStateMachine.SMStates.AbeClimbDown);						
						return true;
					}
				}
			}
			else if (m_eJumpPadEdge == JumpPadEdge.Right)
			{
				if (JumpPad.CanHangHoistRight)
				{
					if (IsFacing(JumpPad.m_vecRightHoistTriggerDoubleEdge))
					{
						ClearStateQueue();
						GoToTurn();
						EnqueueState(JAWStateMachine.SMStates.AbeClimbDown);
						return true;
					}
					else
					{
						SetState(JAWStateMachine.SMStates.AbeClimbDown);						
						return true;
					}
				}
			}
		}
	
		return false;
	}
	
	private void DoJump(bool bJumpUninterruptable = false)
	{
		// The queue is cleared first, so a turn started below is followed only by the jump state
		// queued here.
		ClearStateQueue();
		RaycastHit hit;
		// A climb-layer hit within 4 units above Abe means a jump to hang. The edge is Left if the
		// hit collider is the pad's left hoist trigger and Right otherwise, with a turn first when
		// Abe faces that edge's double-edge point.
		if (Physics.Raycast(transform.position, Vector3.up, out hit, 4.0f, PhysicsMasks.ClimbLayerMask))
		{
			JumpPad = hit.transform.parent.GetComponent<JumpPad>();
			if (hit.transform == JumpPad.LeftHoistTrigger)
			{
				m_eJumpPadEdge = JumpPadEdge.Left;
				if (IsFacing(JumpPad.m_vecLeftHoistTriggerDoubleEdge))
				{
					GoToTurn();
					EnqueueState(JAWStateMachine.SMStates.AbeJumpHang);
				}
				else
				{
					SetState(JAWStateMachine.SMStates.AbeJumpHang);
				}
			}
			else
			{
				m_eJumpPadEdge = JumpPadEdge.Right;
				if (IsFacing(JumpPad.m_vecRightHoistTriggerDoubleEdge))
				{
					GoToTurn();
					EnqueueState(JAWStateMachine.SMStates.AbeJumpHang);
				}
				else
				{
					SetState(JAWStateMachine.SMStates.AbeJumpHang);
				}
			}
		}
		else
		{
			// The uninterruptable flag is set only for a plain jump; the hang-jump paths leave it
			// unchanged.
			m_bJumpUninterruptable = bJumpUninterruptable;
			SetState(JAWStateMachine.SMStates.AbeJump);
		}
	}
}

/*
 * Drives a perched healing bird through a JAWStateDriven state machine whose Enter/Execute/Exit
 * handlers are registered in Awake. An idle bird flees when the player enters its proximity box,
 * and it alerts idle birds nearby. Once off screen it hides, waits on a timer, then reappears at
 * the screen point where it vanished and flies back to land at its starting pose. In one game
 * mode, chanting in range pauses the bird and then sends it at the player, and a trigger hit heals
 * the player and deactivates the bird. A static list shares all live birds, and
 * ChantBirdObjectState saves and loads the per-bird fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake fetches the Animator with GetComponent, so the attribute makes sure one exists.
/// </summary>
[RequireComponent(typeof(Animator))]
public class ChantBird : JAWStateDriven
{
	/// <summary>
	/// Called from a neighbour's AlertOtherChantBirds. Restarting in FlyAway runs FlyAwayEnter,
	/// which alerts further idle birds, so an alert can spread from bird to bird.
	/// </summary>
	private void Alerted()
	{
		base.ReInitStateMachine(JAWStateMachine.SMStates.ChantBirdFlyAway);
	}

	/// <summary>
	/// Only birds still in State.Idle are alerted. The caller has already set its own state to
	/// FlyingAway, so it skips itself and no bird is alerted twice.
	/// </summary>
	private void AlertOtherChantBirds()
	{
		for (int i = 0; i < ChantBird.m_lstChantBirds.Count; i++)
		{
			if (ChantBird.m_lstChantBirds[i].m_eState == ChantBird.State.Idle)
			{
				// Compares squared distance with squared range to avoid a square root. With range
				// 5 the limit is 25, so a bird offset by (3,0,4) has 9+16=25 and is alerted
				// because the test is <=.
				if (Vector3.SqrMagnitude(ChantBird.m_lstChantBirds[i].transform.position - base.transform.position) <= this.m_fAlertChantBirdsRange * this.m_fAlertChantBirdsRange)
				{
					ChantBird.m_lstChantBirds[i].Alerted();
				}
			}
		}
	}

	/// <summary>
	/// Keeps App.Player when it is an Abe or AbeElum. Otherwise it uses the companion AbeElum if
	/// that exists and is active in gameplay, and falls back to App.abe.
	/// </summary>
	private Character GetPlayer()
	{
		Character player = App.Player;
		if (!(player is Abe) && !(player is AbeElum))
		{
			if (App.abe.m_cAbeElum != null && App.abe.m_cAbeElum.IsActiveInGameplay())
			{
				player = App.abe.m_cAbeElum;
			}
			else
			{
				player = App.abe;
			}
		}
		return player;
	}

	private void FlyToPlayer()
	{
		Character player = this.GetPlayer();
		// Aims at half the character controller's height above the player's feet rather than at
		// the feet.
		Vector3 vecTarget = player.transform.position;
		vecTarget.y += player.CharacterController.height * 0.5f;
		Vector3 vecToTarget = vecTarget - base.transform.position;
		// Speed grows linearly with time in flight. With acceleration 4, after 0.5 s the bird
		// moves at 2 units per second along the normalised direction.
		float fSpeed = this.m_fAccelerationTowardsPlayer * this.m_fFlightTime;
		Vector3 vecStep = vecToTarget.normalized * fSpeed * Time.deltaTime;
		base.transform.position += vecStep;
	}

	private void FlyAway()
	{
		// The direction is fixed by FlyAwayEnter or FlyAwayNoReturnEnter, so the bird travels in a
		// straight line while its speed ramps with flight time.
		float fSpeed = this.m_fAccelerationFlyAway * this.m_fFlightTime;
		Vector3 vecStep = this.m_vecRandomDirection.normalized * fSpeed * Time.deltaTime;
		base.transform.position += vecStep;
	}

	private void FlyBack()
	{
		float fSpeed = this.m_fAccelerationFlyBack * this.m_fFlightTime;
		// The bird heads for its recorded start position; landing is triggered by OnTriggerEnter
		// meeting a ChantBirdReturnTrigger, not by arrival here.
		Vector3 vecToStart = this.m_vecInitialPosition - base.transform.position;
		Vector3 vecStep = vecToStart.normalized * fSpeed * Time.deltaTime;
		base.transform.position += vecStep;
	}

	/// <summary>
	/// Entry point for other scripts: only Fly, FlyAwayNoReturn and Circling are acted on, and any
	/// other state value is ignored.
	/// </summary>
	public void GoToState(JAWStateMachine.SMStates eState)
	{
		if (eState == JAWStateMachine.SMStates.ChantBirdFly)
		{
			base.ReInitStateMachine(JAWStateMachine.SMStates.ChantBirdFly);
		}
		else if (eState == JAWStateMachine.SMStates.ChantBirdFlyAwayNoReturn)
		{
			base.ReInitStateMachine(JAWStateMachine.SMStates.ChantBirdFlyAwayNoReturn);
		}
		else if (eState == JAWStateMachine.SMStates.ChantBirdCircling)
		{
			base.ReInitStateMachine(JAWStateMachine.SMStates.ChantBirdCircling);
		}
	}

	public override void Awake()
	{
		// Fills m_astrAnimatorFlags with every AnimatorFlag name except None and NumItems, which
		// is tFly and tFlyNOSOUND for the array of length 2. A new flag needs a larger array, or
		// the index runs past its end.
		int nFlagIndex = 0;
		foreach (string strFlagName in Enum.GetNames(typeof(ChantBird.AnimatorFlag)))
		{
			if (strFlagName != ChantBird.AnimatorFlag.None.ToString() && strFlagName != ChantBird.AnimatorFlag.NumItems.ToString())
			{
				this.m_astrAnimatorFlags[nFlagIndex] = strFlagName;
				nFlagIndex++;
			}
		}
		base.Awake();
		// Registering in the shared list lets other birds find this one in AlertOtherChantBirds;
		// OnDestroy removes it.
		ChantBird.m_lstChantBirds.Add(this);
		this.m_cSphereCollider = base.GetComponent<SphereCollider>();
		// Both colliders start disabled. Fly, FlyBack and FlyBackRespawn enable them, so triggers
		// only matter while the bird is in flight.
		this.m_cSphereCollider.enabled = false;
		this.m_cLandingCollider.enabled = false;
		this.m_cAnimator = base.GetComponent<Animator>();
		Dictionary<JAWStateMachine.SMStates, JAWState> dictStates = new Dictionary<JAWStateMachine.SMStates, JAWState>();
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdIdle, new JAWState(new Action(this.IdleEnter), new Action(this.IdleExecute), new Action(this.IdleExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdFly, new JAWState(new Action(this.FlyEnter), new Action(this.FlyExecute), new Action(this.FlyExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdPause, new JAWState(new Action(this.PauseEnter), new Action(this.PauseExecute), new Action(this.PauseExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdHitAbe, new JAWState(new Action(this.HitAbeEnter), new Action(this.HitAbeExecute), new Action(this.HitAbeExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdFlyAway, new JAWState(new Action(this.FlyAwayEnter), new Action(this.FlyAwayExecute), new Action(this.FlyAwayExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdFlyBack, new JAWState(new Action(this.FlyBackEnter), new Action(this.FlyBackExecute), new Action(this.FlyBackExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdFlyAwayWait, new JAWState(new Action(this.FlyAwayWaitEnter), new Action(this.FlyAwayWaitExecute), new Action(this.FlyAwayWaitExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdLand, new JAWState(new Action(this.LandEnter), new Action(this.LandExecute), new Action(this.LandExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdFlyAwayNoReturn, new JAWState(new Action(this.FlyAwayNoReturnEnter), new Action(this.FlyAwayNoReturnExecute), new Action(this.FlyAwayNoReturnExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdCircling, new JAWState(new Action(this.CirclingEnter), new Action(this.CirclingExecute), new Action(this.CirclingExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdFlyBackRespawn, new JAWState(new Action(this.FlyBackRespawnEnter), new Action(this.FlyBackRespawnExecute), new Action(this.FlyBackRespawnExit)));
		dictStates.Add(JAWStateMachine.SMStates.ChantBirdFlyBackRespawnWait, new JAWState(new Action(this.FlyBackRespawnWaitEnter), new Action(this.FlyBackRespawnWaitExecute), new Action(this.FlyBackRespawnWaitExit)));
		Dictionary<JAWStateMachine.SMStates, JAWState> states = dictStates;
		// Every bird starts in ChantBirdIdle, which runs IdleEnter.
		base.Init(states, JAWStateMachine.SMStates.ChantBirdIdle);
		// A random idle clip started at a random normalised time keeps birds placed together from
		// animating in step.
		this.m_cAnimator.CrossFade(this.RandomiseIdleAnimation(), 0f, 0, UnityEngine.Random.Range(0f, 1f));
		// The start pose is the target for FlyBack and for LandExecute's blend.
		this.m_vecInitialPosition = base.transform.position;
		this.m_quatInitialRotation = base.transform.rotation;
		this.PositionLastFrame = base.transform.position;
	}

	/// <summary>
	/// Flight time drives speed and the turn blend in the flying states, and idle time drives the
	/// landing blend. Both are advanced before base.Update, so the state handlers see this frame's
	/// values.
	/// </summary>
	public override void Update()
	{
		if (this.m_bFlying)
		{
			this.m_fFlightTime += Time.deltaTime;
		}
		else
		{
			this.m_fIdleTime += Time.deltaTime;
		}
		if (this.m_cRenderer.isVisible)
		{
			// Latched once and never cleared here; FlyAwayNoReturnExecute uses it to wait until
			// the bird has been seen at least once.
			this.m_bHasBecomeVisible = true;
		}
		base.Update();
	}

	public void LateUpdate()
	{
		// Recorded after all Updates, so CirclingExecute next frame can compare against where the
		// bird ended this frame.
		this.PositionLastFrame = base.transform.position;
	}

	public override void OnDestroy()
	{
		// Unregisters from the shared bird list and from the player's chant-bird list, then
		// destroys the parent object when its name contains "ChantBird".
		ChantBird.m_lstChantBirds.Remove(this);
		Character player = this.GetPlayer();
		if (player != null)
		{
			player.GetComponent<ControllableCharacter>().RemoveChantBirdFromList(this);
		}
		base.OnDestroy();
		if (base.transform.parent.name.Contains("ChantBird"))
		{
			UnityEngine.Object.Destroy(base.transform.parent.gameObject);
		}
	}

	private void SetAnimatorFlag(ChantBird.AnimatorFlag eAnimatorFlag)
	{
		// Resets every flag parameter first, so passing None only clears them and any other value
		// fires just that one trigger by its enum name.
		this.ClearAnimatorFlags();
		if (eAnimatorFlag != ChantBird.AnimatorFlag.None)
		{
			this.m_cAnimator.SetTrigger(eAnimatorFlag.ToString());
		}
	}

	private void ClearAnimatorFlags()
	{
		for (int i = 0; i < this.m_astrAnimatorFlags.Length; i++)
		{
			this.m_cAnimator.SetBool(this.m_astrAnimatorFlags[i], false);
		}
	}

	private void CrossfadeAnimator(int nState, float fTransitionDuration, float fNormalisedTime)
	{
		this.ClearAnimatorFlags();
		// Clears the flags before cross-fading on layer 0, so a pending flag cannot pull the
		// animator straight back out of the new state.
		this.m_cAnimator.CrossFade(nState, fTransitionDuration, 0, fNormalisedTime);
	}

	private int RandomiseIdleAnimation()
	{
		// The integer Range excludes its upper bound, giving 0, 1 or 2 with equal chance, so each
		// of the three idle hashes is picked about a third of the time.
		int nIdleIndex = UnityEngine.Random.Range(0, 3);
		switch (nIdleIndex)
		{
		case 0:
			return ChantBird.m_nIdleState;
		case 1:
			return ChantBird.m_nIdle2State;
		case 2:
			return ChantBird.m_nIdle3State;
		default:
			return ChantBird.m_nIdleState;
		}
	}

	private bool PlayerInProximityRange()
	{
		// The test uses the player's transform position against the oriented box; no player means
		// false.
		Character player = this.GetPlayer();
		if (player != null)
		{
			Transform cPlayerTransform = player.transform;
			if (this.m_cProximityRange.Contains(cPlayerTransform.position))
			{
				return true;
			}
		}
		return false;
	}

	private bool PlayerChantingInRange()
	{
		// Requires the AbeChanting event and this bird inside the possession range of whichever
		// character App.Player is. Any other player type gives false.
		return EventEar.GetInstance().CheckEvent(EventEar.Event.AbeChanting) && ((App.Player is Abe && App.abe.m_cPossessionRange.Contains(base.transform.position)) || (App.Player is AbeElum && App.abe.m_cAbeElum.m_cPossessionRange.Contains(base.transform.position)));
	}

	public override void OnTriggerEnter(Collider cCollider)
	{
		Character cCharacter = cCollider.GetComponent<Character>();
		// Only Flying and FlyingBack react. Touching the current player in Flying heals through
		// HitAbe. In FlyingBack a normal bird lands on a return trigger, and a respawn bird stops
		// at any Character.
		switch (this.m_eState)
		{
		case ChantBird.State.Flying:
			if (cCharacter != null && cCharacter == this.GetPlayer())
			{
				base.SetState(JAWStateMachine.SMStates.ChantBirdHitAbe, false, false);
			}
			break;
		case ChantBird.State.FlyingBack:
			if (!this.m_bRespawnBird)
			{
				ChantBirdReturnTrigger cReturnTrigger = cCollider.GetComponent<ChantBirdReturnTrigger>();
				if (cReturnTrigger != null)
				{
					base.SetState(JAWStateMachine.SMStates.ChantBirdLand, false, false);
				}
			}
			else if (cCharacter != null)
			{
				this.m_bAtAbe = true;
				base.ReInitStateMachine(JAWStateMachine.SMStates.ChantBirdFlyBackRespawnWait);
			}
			break;
		}
	}

	public void DoAbeReceiveHealthBirdVibration()
	{
		App.DeviceVibration.StartVibrationEvent(DeviceVibration.VibrationEvents.PlayerReceiveHealthBird);
	}

	public override bool StoreState()
	{
		// A fresh state object is built on every store, so nothing from an earlier snapshot
		// carries over.
		this.ObjectState = new ChantBird.ChantBirdObjectState();
		ChantBird.ChantBirdObjectState chantBirdObjectState = this.ObjectState as ChantBird.ChantBirdObjectState;
		chantBirdObjectState.m_savedState = this.m_eState;
		chantBirdObjectState.m_savedPauseTimerState = Savable.SaveTimerState(this.m_cPauseTimer);
		chantBirdObjectState.m_savedFlightTime = this.m_fFlightTime;
		chantBirdObjectState.m_savedIdleTime = this.m_fIdleTime;
		chantBirdObjectState.m_savedFlying = this.m_bFlying;
		chantBirdObjectState.m_savedSphereColliderEnabled = this.m_cSphereCollider.enabled;
		chantBirdObjectState.m_savedRendererEnabled = this.m_cRenderer.enabled;
		chantBirdObjectState.m_savedViewportPointFlyAway = this.m_vecViewportPointFlyAway;
		chantBirdObjectState.m_savedFlyAwayWaitTimerState = Savable.SaveTimerState(this.m_cFlyAwayWaitTimer);
		chantBirdObjectState.m_savedRandomDirection = this.m_vecRandomDirection;
		chantBirdObjectState.m_savedLandingColliderEnabled = this.m_cLandingCollider.enabled;
		chantBirdObjectState.m_savedHasBecomeVisible = this.m_bHasBecomeVisible;
		chantBirdObjectState.m_savedRespawnBird = this.m_bRespawnBird;
		chantBirdObjectState.m_savedAtAbe = this.m_bAtAbe;
		// The heal particle is saved only once HitAbeEnter has spawned it.
		if (this.m_cHealParticleSystem != null)
		{
			chantBirdObjectState.m_savedHealParticle = Savable.SaveParticleSystemState(this.m_cHealParticleSystem);
		}
		base.StoreState();
		return true;
	}

	public override void RestoreState(bool bForceRestore = false)
	{
		// Unless forced, the saved state is skipped when this object will reset on level load
		// anyway.
		if (!bForceRestore && this.WillResetOnLevelLoad())
		{
			return;
		}
		ChantBird.ChantBirdObjectState chantBirdObjectState = this.ObjectState as ChantBird.ChantBirdObjectState;
		// The base state is restored before the bird's own fields are applied over it.
		base.RestoreState(false);
		this.m_eState = chantBirdObjectState.m_savedState;
		Savable.RestoreTimerState(chantBirdObjectState.m_savedPauseTimerState, ref this.m_cPauseTimer);
		this.m_fFlightTime = chantBirdObjectState.m_savedFlightTime;
		this.m_fIdleTime = chantBirdObjectState.m_savedIdleTime;
		this.m_bFlying = chantBirdObjectState.m_savedFlying;
		this.m_cSphereCollider.enabled = chantBirdObjectState.m_savedSphereColliderEnabled;
		this.m_cRenderer.enabled = chantBirdObjectState.m_savedRendererEnabled;
		this.m_vecViewportPointFlyAway = chantBirdObjectState.m_savedViewportPointFlyAway;
		Savable.RestoreTimerState(chantBirdObjectState.m_savedFlyAwayWaitTimerState, ref this.m_cFlyAwayWaitTimer);
		this.m_vecRandomDirection = chantBirdObjectState.m_savedRandomDirection;
		this.m_cLandingCollider.enabled = chantBirdObjectState.m_savedLandingColliderEnabled;
		this.m_bHasBecomeVisible = chantBirdObjectState.m_savedHasBecomeVisible;
		this.m_bRespawnBird = chantBirdObjectState.m_savedRespawnBird;
		this.m_bAtAbe = chantBirdObjectState.m_savedAtAbe;
		if (chantBirdObjectState.m_savedHealParticle != null)
		{
			// If a saved particle exists but none has been spawned in this session, one is
			// instantiated so its state has something to load into.
			if (this.m_cHealParticleSystem == null)
			{
				GameObject cHealParticleObject = UnityEngine.Object.Instantiate(this.m_cHealParticle) as GameObject;
				this.m_cHealParticleSystem = cHealParticleObject.GetComponent<ParticleSystem>();
			}
			Savable.RestoreParticleSystemState(chantBirdObjectState.m_savedHealParticle, ref this.m_cHealParticleSystem);
		}
	}

	public override bool UpdateState()
	{
		// Refreshing the state just takes a new snapshot.
		return this.StoreState();
	}

	public override void StreamVolumeActive(bool active)
	{
	}

	private void CirclingEnter()
	{
		this.m_eState = ChantBird.State.Circling;
		// tFlyNOSOUND drives the same flying look as tFly under a separate trigger name.
		this.SetAnimatorFlag(ChantBird.AnimatorFlag.tFlyNOSOUND);
	}

	private void CirclingExecute()
	{
		// The bird faces along the displacement since the last LateUpdate; CirclingExecute itself
		// does not move the bird.
		base.transform.forward = (base.transform.position - this.PositionLastFrame).normalized;
	}

	private void CirclingExit()
	{
	}

	private void FlyEnter()
	{
		this.m_eState = ChantBird.State.Flying;
		this.SetAnimatorFlag(ChantBird.AnimatorFlag.tFly);
		this.m_bFlying = true;
		this.m_fFlightTime = 0f;
		// Enabling the sphere collider lets OnTriggerEnter detect contact with the player, and
		// registering with the player's ControllableCharacter adds the bird to its list.
		this.m_cSphereCollider.enabled = true;
		this.GetPlayer().GetComponent<ControllableCharacter>().AddChantBirdToList(this);
	}

	private void FlyExecute()
	{
		// Quaternion.Lerp clamps its factor to 1, so the turn blend tightens as flight time grows
		// and after one second the bird faces the target outright each frame.
		base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(this.GetPlayer().CentrePoint - base.transform.position, Vector3.up), this.m_fFlightTime);
		this.FlyToPlayer();
	}

	private void FlyExit()
	{
	}

	private void FlyAwayEnter()
	{
		this.m_eState = ChantBird.State.FlyingAway;
		this.SetAnimatorFlag(ChantBird.AnimatorFlag.tFly);
		this.m_bFlying = true;
		this.m_fFlightTime = 0f;
		// Projects the away-from-player direction onto the camera's horizontal right axis, then
		// replaces y with a random climb. With camera forward (0,0,1) the axis is (-1,0,0), so an
		// away direction of (0.6,0,0.8) becomes (0.6,0,0) and then, for example, (0.6,0.5,0).
		Vector3 vecAwayFromPlayer = base.transform.position - this.GetPlayer().transform.position;
		Transform cCameraTransform = App.getInstance().m_AbeCam.transform;
		this.m_vecRandomDirection = Vector3.Project(vecAwayFromPlayer.normalized, Vector3.Cross(cCameraTransform.forward, Vector3.up).normalized);
		this.m_vecRandomDirection.y = UnityEngine.Random.Range(0f, 1f);
		this.AlertOtherChantBirds();
	}

	private void FlyAwayExecute()
	{
		base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(this.m_vecRandomDirection, Vector3.up), this.m_fFlightTime);
		// The bird keeps flying while rendered. Once it leaves the view, its viewport point is
		// stored so FlyBackEnter can bring it back from the same spot.
		if (this.m_cRenderer.isVisible)
		{
			this.FlyAway();
		}
		else
		{
			this.m_vecViewportPointFlyAway = App.getInstance().m_AbeCam.cCamera.WorldToViewportPoint(base.transform.position);
			base.SetState(JAWStateMachine.SMStates.ChantBirdFlyAwayWait, false, false);
		}
	}

	private void FlyAwayExit()
	{
	}

	private void FlyAwayNoReturnEnter()
	{
		this.m_eState = ChantBird.State.FlyingAway;
		this.SetAnimatorFlag(ChantBird.AnimatorFlag.tFly);
		this.m_bFlying = true;
		this.m_fFlightTime = 0f;
		// Mostly upward, with horizontal jitter of up to 0.75 on x and z.
		this.m_vecRandomDirection = new Vector3(UnityEngine.Random.Range(-0.75f, 0.75f), 1f, UnityEngine.Random.Range(-0.75f, 0.75f));
	}

	private void FlyAwayNoReturnExecute()
	{
		base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(this.m_vecRandomDirection, Vector3.up), this.m_fFlightTime);
		if (this.m_cRenderer.isVisible)
		{
			this.FlyAway();
		}
		else if (this.m_bHasBecomeVisible)
		{
			UnityEngine.Object.Destroy(base.transform.parent.gameObject);
		}
	}

	private void FlyAwayNoReturnExit()
	{
	}

	private void FlyAwayWaitEnter()
	{
		this.m_eState = ChantBird.State.FlyingAway;
		this.SetAnimatorFlag(ChantBird.AnimatorFlag.tFly);
		this.m_bFlying = true;
		this.m_fFlightTime = 0f;
		// The bird is hidden while it waits. The timer is stopped before starting so a previous
		// run does not carry over.
		this.m_cRenderer.enabled = false;
		this.m_cFlyAwayWaitTimer.Stop(true);
		this.m_cFlyAwayWaitTimer.Start(this.m_fFlyAwayWaitTime);
	}

	private void FlyAwayWaitExecute()
	{
		// The bird returns only after the wait has expired and the player has left its proximity
		// box; otherwise it keeps waiting.
		if (this.m_cFlyAwayWaitTimer.State == Timer.TimerState.Expired)
		{
			if (!this.PlayerInProximityRange())
			{
				base.SetState(JAWStateMachine.SMStates.ChantBirdFlyBack, false, false);
			}
		}
	}

	private void FlyAwayWaitExit()
	{
	}

	private void FlyBackEnter()
	{
		this.m_eState = ChantBird.State.FlyingBack;
		this.SetAnimatorFlag(ChantBird.AnimatorFlag.tFly);
		this.m_bFlying = true;
		this.m_cRenderer.enabled = true;
		// Converts the stored viewport point, depth included, back to world space with the current
		// camera, so the bird re-enters where it left the screen.
		base.transform.position = App.getInstance().m_AbeCam.cCamera.ViewportToWorldPoint(this.m_vecViewportPointFlyAway);
		base.transform.rotation = Quaternion.LookRotation(this.m_vecInitialPosition - base.transform.position, Vector3.up);
		this.m_fFlightTime = 0f;
		this.m_cSphereCollider.enabled = true;
		// Both colliders stay on while flying back, for the return trigger, and FlyBackExit turns
		// them off again.
		this.m_cLandingCollider.enabled = true;
		AkSoundEngine.PostEvent("Play_ambient_health_birds_fly_in", base.gameObject);
	}

	private void FlyBackExecute()
	{
		this.FlyBack();
	}

	private void FlyBackExit()
	{
		this.m_cSphereCollider.enabled = false;
		this.m_cLandingCollider.enabled = false;
	}

	private void FlyBackRespawnEnter()
	{
		this.m_eState = ChantBird.State.FlyingBack;
		this.SetAnimatorFlag(ChantBird.AnimatorFlag.tFly);
		this.m_bFlying = true;
		this.m_cRenderer.enabled = true;
		this.m_cSphereCollider.enabled = true;
		// This flag switches OnTriggerEnter's FlyingBack branch from landing to stopping at a
		// character.
		this.m_bRespawnBird = true;
		Abe abe = App.getInstance().m_Abe;
		Camera cCamera = App.getInstance().m_AbeCam.cCamera;
		Vector3 vecViewportPoint = cCamera.WorldToViewportPoint(abe.transform.position);
		// Range(0,3) yields 0 to 2, so the bird starts just past the top, left or right edge,
		// since viewport values 1.1 and -0.1 lie outside 0..1 and the bottom edge is never chosen.
		int nEdge = UnityEngine.Random.Range(0, 3);
		if (nEdge == 0)
		{
			vecViewportPoint.y = 1.1f;
			vecViewportPoint.x = UnityEngine.Random.Range(0.1f, 1f);
		}
		else if (nEdge == 1)
		{
			vecViewportPoint.x = -0.1f;
			vecViewportPoint.y = UnityEngine.Random.Range(0.1f, 1f);
		}
		else
		{
			vecViewportPoint.x = 1.1f;
			vecViewportPoint.y = UnityEngine.Random.Range(0.1f, 1f);
		}
		// The depth stays near Abe's distance from the camera, within one unit either way.
		vecViewportPoint.z += UnityEngine.Random.Range(-1f, 1f);
		base.transform.position = cCamera.ViewportToWorldPoint(vecViewportPoint);
		// The random acceleration between 3 and 5 spreads out the arrival times of the birds.
		this.m_fAccelerationTowardsPlayer = UnityEngine.Random.Range(3f, 5f);
		AkSoundEngine.PostEvent("Play_abe_death_respawn_birds", base.gameObject);
	}

	private void FlyBackRespawnExecute()
	{
		// Faces m_Abe's centre point while FlyToPlayer moves the bird toward GetPlayer's target.
		base.transform.rotation = Quaternion.Lerp(base.transform.rotation, Quaternion.LookRotation(App.getInstance().m_Abe.CentrePoint - base.transform.position, Vector3.up), this.m_fFlightTime);
		this.FlyToPlayer();
	}

	private void FlyBackRespawnExit()
	{
	}

	private void FlyBackRespawnWaitEnter()
	{
		this.m_eState = ChantBird.State.FlyingBack;
		// The bird snaps onto Abe, leaves a hit particle there, and deactivates itself.
		base.transform.position = App.getInstance().m_Abe.transform.position;
		GameObject cHitParticleObject = UnityEngine.Object.Instantiate(this.m_cRespawnHitParticle, base.transform.position, Quaternion.identity) as GameObject;
		this.Active = false;
	}

	private void FlyBackRespawnWaitExecute()
	{
	}

	private void FlyBackRespawnWaitExit()
	{
	}

	private void HitAbeEnter()
	{
		Character player = this.GetPlayer();
		// The heal amount depends on difficulty. When the player is AbeElum, App.abe receives the
		// same heal.
		player.Heal(this.m_cHealAmount.GetDifficultyValue());
		if (player is AbeElum)
		{
			App.abe.Heal(this.m_cHealAmount.GetDifficultyValue());
		}
		// The particle is placed at the player's centre and turned to face the camera. It is kept
		// so StoreState can save it.
		Quaternion quatHealRotation = Quaternion.LookRotation(App.getInstance().m_AbeCam.transform.position - player.transform.position, Vector3.up);
		GameObject cHealParticleObject = UnityEngine.Object.Instantiate(this.m_cHealParticle, player.CentrePoint, quatHealRotation) as GameObject;
		this.m_cHealParticleSystem = cHealParticleObject.GetComponent<ParticleSystem>();
		ControllableCharacter cControllableCharacter = player.GetComponent<ControllableCharacter>();
		// Leaves the player's list and starts its hold-chant timer before the bird deactivates.
		cControllableCharacter.RemoveChantBirdFromList(this);
		cControllableCharacter.StartChantBirdHoldChantTimer();
		this.DoAbeReceiveHealthBirdVibration();
		this.Active = false;
	}

	private void HitAbeExecute()
	{
	}

	private void HitAbeExit()
	{
	}

	private void IdleEnter()
	{
		// The idle clip is re-randomised only when the current animator state is not the first
		// idle hash.
		if (this.m_cAnimator.GetCurrentAnimatorStateInfo(0).nameHash != ChantBird.m_nIdleState)
		{
			this.m_cAnimator.CrossFade(this.RandomiseIdleAnimation(), 0f, 0, UnityEngine.Random.Range(0f, 1f));
		}
		this.m_eState = ChantBird.State.Idle;
		this.m_fIdleTime = 0f;
		this.m_bFlying = false;
		AkSoundEngine.PostEvent("Play_ambient_health_birds_loop", base.gameObject);
	}

	private void IdleExecute()
	{
		// Proximity wins over chanting. The chant-to-pause path is only checked in NnTOnly mode.
		if (this.PlayerInProximityRange())
		{
			base.SetState(JAWStateMachine.SMStates.ChantBirdFlyAway, false, false);
		}
		else if (App.getInstance().m_gameMode == GameMode.Mode.NnTOnly && this.PlayerChantingInRange())
		{
			base.SetState(JAWStateMachine.SMStates.ChantBirdPause, false, false);
		}
	}

	private void IdleExit()
	{
		// Stops the ambient loop that IdleEnter started.
		AkSoundEngine.PostEvent("Stop_ambient_health_birds", base.gameObject);
	}

	private void LandEnter()
	{
		this.m_eState = ChantBird.State.Landing;
		this.CrossfadeAnimator(this.RandomiseIdleAnimation(), 0.25f, UnityEngine.Random.Range(0f, 1f));
		this.m_fIdleTime = 0f;
		this.m_bFlying = false;
	}

	private void LandExecute()
	{
		// Because the factor is idle time, the pose blends faster as time passes and sits exactly
		// at the start pose once idle time reaches 1.
		base.transform.position = Vector3.Lerp(base.transform.position, this.m_vecInitialPosition, this.m_fIdleTime);
		base.transform.rotation = Quaternion.Lerp(base.transform.rotation, this.m_quatInitialRotation, this.m_fIdleTime);
		// Landing ends on the rotation test alone, within 5 degrees, and the position is not
		// checked.
		if (Quaternion.Angle(base.transform.rotation, this.m_quatInitialRotation) < 5f)
		{
			base.SetState(JAWStateMachine.SMStates.ChantBirdIdle, false, false);
		}
	}

	private void LandExit()
	{
	}

	private void PauseEnter()
	{
		this.m_eState = ChantBird.State.Pause;
		this.m_cPauseTimer.Stop(true);
		// Waits a random time between the minimum and maximum, 0.5 to 2 seconds by default.
		this.m_cPauseTimer.Start(UnityEngine.Random.Range(this.m_fPauseTimeMin, this.m_fPauseTimeMax));
	}

	private void PauseExecute()
	{
		// Ending the chant returns the bird to Idle. Holding it until the timer expires sends the
		// bird at the player.
		if (!EventEar.GetInstance().CheckEvent(EventEar.Event.AbeChanting))
		{
			base.SetState(JAWStateMachine.SMStates.ChantBirdIdle, false, false);
		}
		else if (this.m_cPauseTimer.State == Timer.TimerState.Expired)
		{
			base.SetState(JAWStateMachine.SMStates.ChantBirdFly, false, false);
		}
	}

	private void PauseExit()
	{
	}

	/// <summary>
	/// Shared by every bird instance; entries are added in Awake and removed in OnDestroy.
	/// </summary>
	private static List<ChantBird> m_lstChantBirds = new List<ChantBird>();

	public DifficultyValuesInt m_cHealAmount;

	/// <summary>
	/// A coarse state for trigger and alert checks. Several machine states share one value, such as
	/// FlyingAway for FlyAway, FlyAwayWait and FlyAwayNoReturn.
	/// </summary>
	private ChantBird.State m_eState;

	private Timer m_cPauseTimer = TimerManager.GetTimer(false);

	public float m_fPauseTimeMin = 0.5f;

	public float m_fPauseTimeMax = 2f;

	/// <summary>
	/// These act as accelerations: speed equals this value times m_fFlightTime.
	/// </summary>
	public float m_fAccelerationTowardsPlayer = 4f;

	public float m_fAccelerationFlyAway = 4f;

	public float m_fAccelerationFlyBack = 4f;

	public OOBB m_cProximityRange;

	private Vector3 m_vecInitialPosition;

	private Quaternion m_quatInitialRotation;

	/// <summary>
	/// Reset to zero on entering each flying state except the two FlyBackRespawn ones, and advanced
	/// only while m_bFlying is set.
	/// </summary>
	private float m_fFlightTime;

	private float m_fIdleTime;

	private bool m_bFlying;

	private Collider m_cSphereCollider;

	public Renderer m_cRenderer;

	/// <summary>
	/// Viewport coordinates, with x and y in 0..1 on screen and z as depth, recorded as the bird
	/// leaves view.
	/// </summary>
	private Vector3 m_vecViewportPointFlyAway;

	public Collider m_cLandingCollider;

	public GameObject m_cHealParticle;

	private ParticleSystem m_cHealParticleSystem;

	private Timer m_cFlyAwayWaitTimer = TimerManager.GetTimer(false);

	public float m_fFlyAwayWaitTime = 3f;

	public GameObject m_cRespawnHitParticle;

	private bool m_bHasBecomeVisible;

	private bool m_bRespawnBird;

	/// <summary>
	/// Starts at zero and is set on entering FlyAway or FlyAwayNoReturn.
	/// </summary>
	private Vector3 m_vecRandomDirection = Vector3.zero;

	public float m_fAlertChantBirdsRange = 5f;

	/// <summary>
	/// Set when a respawn bird reaches a character.
	/// </summary>
	public bool m_bAtAbe;

	private string[] m_astrAnimatorFlags = new string[2];

	/// <summary>
	/// Full-path hashes matching the animator's state names, used both for CrossFade and for the
	/// comparison in IdleEnter.
	/// </summary>
	private static int m_nIdleState = Animator.StringToHash("Base Layer.Chant Bird Idle");

	private static int m_nIdle2State = Animator.StringToHash("Base Layer.Chant Bird Idle 2");

	private static int m_nIdle3State = Animator.StringToHash("Base Layer.Chant Bird Idle 3");

	private Vector3 PositionLastFrame;

	public enum State
	{
		Idle,
		Flying,
		FlyingAway,
		FlyingBack,
		Pause,
		Landing,
		Circling
	}

	/// <summary>
	/// Flag names double as Animator parameter names through ToString, so renaming a member needs
	/// the same change in the controller. None and NumItems are excluded from the parameter array.
	/// </summary>
	public enum AnimatorFlag
	{
		None,
		tFly,
		tFlyNOSOUND,
		NumItems
	}

	public class ChantBirdObjectState : JAWStateDriven.StateDrivenObjectState
	{
		public ChantBirdObjectState()
		{
		}

		/// <summary>
		/// Used only by Clone to copy every saved field.
		/// </summary>
		private ChantBirdObjectState(ChantBird.ChantBirdObjectState state) : base(state)
		{
			this.m_savedState = state.m_savedState;
			this.m_savedPauseTimerState = state.m_savedPauseTimerState;
			this.m_savedFlightTime = state.m_savedFlightTime;
			this.m_savedIdleTime = state.m_savedIdleTime;
			this.m_savedFlying = state.m_savedFlying;
			this.m_savedSphereColliderEnabled = state.m_savedSphereColliderEnabled;
			this.m_savedRendererEnabled = state.m_savedRendererEnabled;
			this.m_savedViewportPointFlyAway = state.m_savedViewportPointFlyAway;
			this.m_savedFlyAwayWaitTimerState = state.m_savedFlyAwayWaitTimerState;
			this.m_savedRandomDirection = state.m_savedRandomDirection;
			this.m_savedLandingColliderEnabled = state.m_savedLandingColliderEnabled;
			this.m_savedHasBecomeVisible = state.m_savedHasBecomeVisible;
			this.m_savedRespawnBird = state.m_savedRespawnBird;
			this.m_savedAtAbe = state.m_savedAtAbe;
			this.m_savedHealParticle = state.m_savedHealParticle;
		}

		public override ScriptedObjectState Clone()
		{
			return new ChantBird.ChantBirdObjectState(this);
		}

		/// <summary>
		/// One method both reads and writes, so field order must stay the same. A version integer
		/// of 0 is written first, and the value read back is discarded.
		/// </summary>
		public override void IO()
		{
			int nVersionTemp = 0;
			IOStream.IO(ref nVersionTemp);
			IOStream.IOEnum<ChantBird.State>(ref this.m_savedState);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedPauseTimerState);
			IOStream.IO(ref this.m_savedFlightTime);
			IOStream.IO(ref this.m_savedIdleTime);
			IOStream.IO(ref this.m_savedFlying);
			IOStream.IO(ref this.m_savedSphereColliderEnabled);
			IOStream.IO(ref this.m_savedRendererEnabled);
			IOStream.IO(ref this.m_savedViewportPointFlyAway);
			App.SaveLoadSystem.IOTimerState(ref this.m_savedFlyAwayWaitTimerState);
			IOStream.IO(ref this.m_savedRandomDirection);
			IOStream.IO(ref this.m_savedLandingColliderEnabled);
			IOStream.IO(ref this.m_savedHasBecomeVisible);
			IOStream.IO(ref this.m_savedRespawnBird);
			IOStream.IO(ref this.m_savedAtAbe);
			App.SaveLoadSystem.IOParticleSystemState(ref this.m_savedHealParticle);
			base.IO();
		}

		public override SaveLoad.ClassID GetClassID()
		{
			return SaveLoad.ClassID.ChantBirdObjectState;
		}

		public ChantBird.State m_savedState;

		public TimerState m_savedPauseTimerState;

		public float m_savedFlightTime;

		public float m_savedIdleTime;

		public bool m_savedFlying;

		public bool m_savedSphereColliderEnabled;

		public bool m_savedRendererEnabled;

		public Vector3 m_savedViewportPointFlyAway;

		public TimerState m_savedFlyAwayWaitTimerState;

		public Vector3 m_savedRandomDirection;

		public bool m_savedLandingColliderEnabled;

		public bool m_savedHasBecomeVisible;

		public bool m_savedRespawnBird;

		public bool m_savedAtAbe;

		public ParticleSystemState m_savedHealParticle;

		private const int nVersion = 0;
	}
}

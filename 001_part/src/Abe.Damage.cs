/*
 * Decides how Abe reacts to damage messages, slave-portal open and close events and nearby
 * explosions, and tests whether a paramite has him cornered. TakeDamageInterface passes each
 * message through respawn, transport, invulnerability and gameplay guards. It then drops shots and
 * scrab or slog attacks that his current climbing or hanging state avoids. Death-plane hits remove
 * 100 health and kill; zero-damage messages only trigger a reaction; other damage is subtracted by
 * game mode, and a Dead check then chooses between Kill and a hit reaction. The remaining handlers
 * move the state machine through ReInitStateMachine or SetState.
 */
using System;
using UnityEngine;

public partial class Abe : ControllableCharacter, AIMessageDamage
{
	public void TakeDamageInterface(TakeDamageMessage cTakeDamageMessage)
	{
		// While respawning, every message is ignored, death planes included.
		if (this.m_bRespawning)
		{
			return;
		}
		if (!this.m_bUsingTransport)
		{
			// This runs before the invulnerability check, so any message received in Directory
			// state with a stone ends the interaction and snaps to idle with a zero-length
			// crossfade, even when no damage follows.
			if (this.State == Character.States.Directory && this.DirectoryStone != null)
			{
				this.ResetDirectory();
				this.ReInitStateMachine(JAWStateMachine.SMStates.AbeIdle);
				this.Animator.CrossFade(Abe.m_nIdleState, 0f, 0);
			}
			if (!this.m_invulnerable)
			{
				if (this.IsActiveInGameplay())
				{
					if (cTakeDamageMessage.Type == TakeDamageMessage.Types.Shot)
					{
						Character shooter = cTakeDamageMessage.Sender.GetComponent<Character>();
						// A same-layer shot misses if Abe is climbing down or hoisting, or is
						// hanging on the shooter's floor, or if TargetOnFloorAbove holds while he
						// is neither hanging nor riding an elevator.
						if (this.OnSameLayer(shooter.transform) && (this.m_eState == Character.States.ClimbDown || this.m_eState == Character.States.Hoist || (shooter.TargetOnSameFloor(this) && this.IsHanging()) || (shooter.TargetOnFloorAbove(this) && !this.IsHanging() && !base.RidingElevator())))
						{
							return;
						}
					}
					else if ((cTakeDamageMessage.Type == TakeDamageMessage.Types.Scrab || cTakeDamageMessage.Type == TakeDamageMessage.Types.Slog) && (this.m_eState == Character.States.ClimbDown || this.m_eState == Character.States.Hoist))
					{
						// Scrab and slog attacks miss during ClimbDown or Hoist; a scrab missing a
						// hoist also awards the trophy.
						if (cTakeDamageMessage.Type == TakeDamageMessage.Types.Scrab && this.m_eState == Character.States.Hoist)
						{
							App.getInstance().AwardTrophy(App.Trophies.CloseShave);
						}
						return;
					}
					// In GodMode a death-plane message falls to the branch below, where GodMode
					// again blocks any health loss.
					if (cTakeDamageMessage.Type == TakeDamageMessage.Types.DeathPlane && !GameSettings.getInstance().GodMode)
					{
						this.m_nHealth -= 100;
						this.Kill(cTakeDamageMessage);
					}
					else if (!this.Dead)
					{
						// Zero-damage messages leave health untouched and still play their
						// reaction in GodMode.
						if (cTakeDamageMessage.DamageAmount == 0)
						{
							switch (cTakeDamageMessage.Type)
							{
							case TakeDamageMessage.Types.Zap:
								// The zap check stops repeated zap messages from restarting the
								// zap state.
								if (this.m_eState != Character.States.Zap)
								{
									this.ReInitStateMachine(JAWStateMachine.SMStates.AbeZap);
									this.DoChatSuppressorZapVibration();
								}
								break;
							case TakeDamageMessage.Types.SlingShot:
								this.HitBySlingShot();
								break;
							case TakeDamageMessage.Types.Fall:
								this.SetState(JAWStateMachine.SMStates.AbeLandDamage, false, false);
								break;
							}
						}
						else if (!GameSettings.getInstance().GodMode)
						{
							// Modes other than these two subtract nothing, so the Dead check below
							// sees the earlier health.
							switch (App.getInstance().m_gameMode)
							{
							case GameMode.Mode.NnTOnly:
								// In NnTOnly a paramite hit during SlingShotHit deals no damage
								// and skips the shake and timer reset.
								if (cTakeDamageMessage.Type == TakeDamageMessage.Types.Paramite && this.State == Character.States.SlingShotHit)
								{
									break;
								}
								this.m_nHealth -= cTakeDamageMessage.DamageAmount;
								this.DoDamageVibration(cTakeDamageMessage.Type);
								CameraShake cameraShake = App.camera.GetComponent<CameraShake>();
								if (cameraShake)
								{
									cameraShake.Shake(m_fFloorTolerance, m_fFloorTolerance, m_fFloorTolerance);
								}
								// Each possession target's timer is stopped and restarted with its
								// full m_fTimeToPossess, so a hit resets possession progress.
								for (int i = 0; i < this.m_lstPossessionTargets.Count; i++)
								{
									this.m_lstPossessionTargets[i].cPossessionTimer.Stop(true);
									this.m_lstPossessionTargets[i].cPossessionTimer.Start(this.m_lstPossessionTargets[i].m_fTimeToPossess);
								}
								break;
							case GameMode.Mode.ClassicOnly:
								// In ClassicOnly any hit except Bees removes 100, so a shot
								// carrying DamageAmount 25 still removes 100.
								if (cTakeDamageMessage.Type != TakeDamageMessage.Types.Bees)
								{
									this.m_nHealth -= 100;
								}
								else
								{
									this.m_nHealth -= cTakeDamageMessage.DamageAmount;
								}
								break;
							}
							// Dead is read after the subtraction, so this hit decides between Kill
							// and a reaction.
							if (this.Dead)
							{
								this.Kill(cTakeDamageMessage);
							}
							else
							{
								switch (cTakeDamageMessage.Type)
								{
								case TakeDamageMessage.Types.Shot:
									AkSoundEngine.PostEvent("Play_vox_abe_shot", base.gameObject);
									// A shot ends sneaking and sets m_bMustReleaseSneakHold.
									if (this.m_bSneaking)
									{
										this.m_bSneaking = false;
										this.m_bMustReleaseSneakHold = true;
									}
									break;
								case TakeDamageMessage.Types.SlingShot:
									this.HitBySlingShot();
									break;
								case TakeDamageMessage.Types.Scrab:
								case TakeDamageMessage.Types.Slog:
									// A roll boost happens only when WillSurviveHit holds for the
									// sender.
									if (this.WillSurviveHit(cTakeDamageMessage.Sender))
									{
										this.SetState(JAWStateMachine.SMStates.AbeRollBoost, false, false);
									}
									break;
								case TakeDamageMessage.Types.Paramite:
								{
									Paramite paramite = cTakeDamageMessage.Sender.GetComponent<Paramite>();
									// A cornered or following paramite knocks Abe over instead,
									// unless he is already in SlingShotHit.
									if (paramite.m_eBrain == Paramite.ParamiteBrain.Cornered || paramite.m_eBrain == Paramite.ParamiteBrain.Follow)
									{
										if (this.State != Character.States.SlingShotHit)
										{
											this.KnockedOverByParamite(cTakeDamageMessage.Sender);
										}
									}
									else if (this.WillSurviveHit(cTakeDamageMessage.Sender))
									{
										this.SetState(JAWStateMachine.SMStates.AbeRollBoost, false, false);
									}
									break;
								}
								case TakeDamageMessage.Types.Fall:
									this.SetState(JAWStateMachine.SMStates.AbeLandDamage, false, false);
									break;
								case TakeDamageMessage.Types.Bat:
									break;
								}
							}
						}
						// Blood and bullet impact play for every shot that reaches here, including
						// zero-damage, GodMode and fatal ones.
						if (cTakeDamageMessage.Type == TakeDamageMessage.Types.Shot)
						{
							this.GenerateBloodSplatter(cTakeDamageMessage.Sender);
							this.DoBulletImpact(cTakeDamageMessage.Sender);
						}
					}
				}
			}
			else if (this.m_invulnerable && this.m_invulnerableExceptForDeathPlane && cTakeDamageMessage.Type == TakeDamageMessage.Types.DeathPlane)
			{
				// With the death-plane exception set, an invulnerable Abe is still killed by a
				// death plane, but here health is not reduced and neither GodMode nor
				// IsActiveInGameplay is checked.
				this.Kill(cTakeDamageMessage);
			}
		}
	}

	private void HitBySlingShot()
	{
		this.DoAbeHitBySlingShotVibration();
		this.ReInitStateMachine(JAWStateMachine.SMStates.AbeSlingShotHit);
	}

	public void KnockedOverByParamite(Transform cParamite)
	{
		// IsFacing chooses the front or back hit animation.
		if (this.IsFacing(cParamite))
		{
			this.ReInitStateMachine(JAWStateMachine.SMStates.AbeParamiteCorneredHitFront);
		}
		else
		{
			this.ReInitStateMachine(JAWStateMachine.SMStates.AbeParamiteCorneredHitBack);
		}
	}

	public void PortalOpened(Portal portal)
	{
		if (portal.type == Portal.Type.Slave)
		{
			if (!this.m_bIsShrykull)
			{
				if (this.m_eCurrentState != JAWStateMachine.SMStates.AbeChantIdle)
				{
					// This reads the global App.abe rather than this instance.
					if (!App.abe.Dead)
					{
						this.ReInitStateMachine(JAWStateMachine.SMStates.AbeChantIdle);
					}
				}
			}
		}
	}

	public void PortalClosed(Portal portal)
	{
		if (portal.type == Portal.Type.Slave)
		{
			if (this.m_eState == Character.States.GamespeakChantWaiting)
			{
				this.ReInitStateMachine(JAWStateMachine.SMStates.AbeChantStop);
			}
		}
		// Garbage collection runs on every portal close, whatever the portal type.
		App.getInstance().GarbageCollect();
	}

	public void ExplosionFallOver(Vector3 explosionPos)
	{
		if (this.IsActiveInGameplay())
		{
			if (!this.Dead)
			{
				if (this.m_shrykull == null)
				{
					if (this.m_eState != Character.States.Hoist)
					{
						if (!this.m_invulnerable)
						{
							if (!this.m_bRespawning)
							{
								if (!this.m_bUsingTransport)
								{
									if (!this.UsingElevator())
									{
										if (!this.IsCrouching)
										{
											if (this.m_eState != Character.States.Roll)
											{
												if (this.m_eState != Character.States.Possession)
												{
													this.m_bKnockedOver = true;
													// side is the dot product of the vector to the
													// explosion with the spline tangent at the current
													// T; its sign picks the fall direction together with
													// FacingRight.
													Vector3 toExplosion = explosionPos - base.transform.position;
													float side = Vector3.Dot(toExplosion, this.m_cSmartSplineController.BezierSplineGO.CalculateTangent(this.m_cSmartSplineController.m_position.T));
													// Example: side 2 while facing right gives
													// FallBackward, and side -2 while facing right gives
													// FallForward; facing left swaps both results.
													if (side >= 0f)
													{
														if (this.FacingRight)
														{
															this.SetState(JAWStateMachine.SMStates.AbeExplosionFallBackward, false, false);
														}
														else
														{
															this.SetState(JAWStateMachine.SMStates.AbeExplosionFallForward, false, false);
														}
													}
													else if (this.FacingRight)
													{
														this.SetState(JAWStateMachine.SMStates.AbeExplosionFallForward, false, false);
													}
													else
													{
														this.SetState(JAWStateMachine.SMStates.AbeExplosionFallBackward, false, false);
													}
													this.DestroyChantParticles();
													// The camera is pointed back at Abe if it was
													// following something else.
													if (App.camera.Target != base.transform)
													{
														App.camera.Target = base.transform;
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	public bool CheckIfParamiteCornered(Paramite cParamite, float fCorneredRange)
	{
		// Only a paramite on the same spline can corner Abe.
		if (this.SmartSplineController.BezierSplineGO == cParamite.SmartSplineController.BezierSplineGO)
		{
			float displacement = fCorneredRange;
			// displacement ends up +fCorneredRange when FacingRight equals IsFacing(paramite),
			// otherwise negative. Example: range 2, facing right, not facing the paramite gives
			// -2.
			if (this.FacingRight)
			{
				if (!base.IsFacing(cParamite.transform))
				{
					displacement *= -1f;
				}
			}
			else if (base.IsFacing(cParamite.transform))
			{
				displacement *= -1f;
			}
			// The wall test looks in the direction chosen by the flag, which is true when Abe is
			// not facing the paramite.
			bool wallBehind = this.CheckForWall(fCorneredRange, 0.4f, !base.IsFacing(cParamite.transform));
			float edgeDistance;
			// An edge counts only if it lies within the displacement and no edge separates Abe
			// from the paramite within 0.5.
			bool edgeBehind = this.CheckForEdgeBetweenPlayerControllerAndDisplacement(displacement, 1f, out edgeDistance) && !this.CheckForEdgeBetweenPlayerControllers(cParamite.SmartSplineController, 0.5f);
			return wallBehind || edgeBehind;
		}
		return false;
	}

	private bool CanPlaySneakSound()
	{
		// Sneak sounds are allowed only while idle, moving, crouching, rolling or coming out of a
		// roll.
		return this.State == Character.States.Idle || this.State == Character.States.Movement || this.IsCrouching || this.State == Character.States.Roll || this.State == Character.States.FromRoll;
	}
}

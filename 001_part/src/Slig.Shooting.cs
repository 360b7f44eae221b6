using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AnimationOrTween;

public partial class Slig : ControllableCharacter, AIMessageDamage
{
	// Shoot your bullets
	private void Gunshot()
	{
		if(m_bGunshotsOn)
		{
			EventEar.GetInstance().PostEvent(EventEar.Event.Gunshot,transform);
			m_nBulletCounter++;
		
			if(m_eBrain == SligBrain.Player)
			{
				DoSligPlayerGunshotVibration();
				
				CreateGunshotParticlesAndSound();
								
				// Find closest object with a character component from a list of hit objects
				
				Vector3 vFarPoint = Vector3.zero;
				
				// The cast starts m_fSkidTurnDisplacement behind the slig along the spline:
				// negative when facing right, positive when facing left. A target pressed right
				// against the slig is then still inside the sweep.
				if(FacingRight)
				{
					vFarPoint = SmartSplineController.CalculatePointAlongSpline(-m_fSkidTurnDisplacement);
				}
				else
				{
					vFarPoint = SmartSplineController.CalculatePointAlongSpline(m_fSkidTurnDisplacement);
				}
				// The start point is flattened to the slig's height so the sphere sweeps level
				// along transform.forward rather than following the spline's slope.
				vFarPoint.y = transform.position.y;
				
				// The sphere radius equals the back-step distance, so the sweep covers the slig's
				// full width from its first step. Only character and player layers are gathered
				// here; walls are tested separately per target.
				RaycastHit[] arrHits = Physics.SphereCastAll(vFarPoint,m_fSkidTurnDisplacement,transform.forward,m_fPlayerGunshotRange,
				                                             PhysicsMasks.CombinePhysicsMasks(PhysicsMasks.CharacterLayerMask,PhysicsMasks.PlayerLayerMask));
				
				bool bCorrectObjectFound = false;
				
				SortedList<float,Transform> sortedHitObjects = new SortedList<float, Transform>();
				
				for(int i=0;i<arrHits.Length;i++)
				{
					if(!arrHits[i].transform)
						continue;
					
					// If the current object is behind the Required Hit Objects then continue to next one
					Vector3 vObjectPosition = arrHits[i].transform.position;
					// Hits whose position lies behind the cast's start point along our facing are
					// skipped, so the slig's own body and anything at its back never take the
					// bullet.
					if(Vector3.Dot(transform.forward,vObjectPosition-vFarPoint)<0)
						continue;
					
					float fDistance = Vector3.Distance(vObjectPosition, vFarPoint);
					// SortedList keys must be unique and Add throws on a duplicate, so two hits at
					// the same distance are kept apart by nudging the later key up by 0.00001
					// until it is free.
					while(sortedHitObjects.ContainsKey(fDistance))
					{
						fDistance += 0.00001f;
					}
					sortedHitObjects.Add(fDistance,arrHits[i].transform);
				}
				
				// sortedHitObjects iterates in ascending distance, so the first character that
				// passes every filter is the closest valid one, and the break below stops at it.
				foreach(var hitObj in sortedHitObjects)
				{
					Character cCharacter = hitObj.Value.GetComponent<Character>();
					// If the object doesn't have a character component then continue to next object
					if(!cCharacter)
						continue;
					
					// If we hit a character who isn't activated in game or is off screen then move to the next
					if(!cCharacter.IsCharacterControllerOnScreen || !cCharacter.IsActiveInGameplay() || !cCharacter.m_bCanBeShotBySlig)
						continue;
					
					Slig cSlig = hitObj.Value.GetComponent<Slig>();
					if(cSlig == null)
					{
						// Certain characters do not create Ai, e.g. Fleeches, Igglets
						if(cCharacter == null || cCharacter.Dead)
							continue;
					}
					else
					{
						// If it was a Slig that is dead and not playing the die animation then continue
						if(cSlig.Dead && !hitObj.Value.GetComponent<Slig>().m_bDying)
							continue;
						
						// If the slig was us then we drop through and check for finding another closer object that was hit by the ray
						if(cSlig == this)
						{
							// Our own collider is caught by the sweep, so it is skipped in favour
							// of the next hit.
							continue;
						}
					}
					
					MudokonSlave cMud = hitObj.Value.GetComponent<MudokonSlave>();
					// A cowering mudokon is never damaged by the player's shot. The trophy is
					// awarded and the loop moves on to the next, farther object.
					if(cMud!=null && cMud.State == States.Cower)
					{
						App.getInstance().AwardTrophy(App.Trophies.HitTheDeck);
					}
					else
					// If we got here then the object is a hit object and it was the closest
					{
		
						// Player-controlled shots always deal 100 damage, regardless of distance
						// or difficulty.
						m_cGunshotDamage.DamageAmount = 100;
						
						// If a wall stands between us and this object, it is not hit and the loop
						// tries the next object.
						if(!CheckForWall(hitObj.Value,1))
						{
							Slig ligToHit = hitObj.Value.GetComponent<Slig>();
							if(ligToHit != null)
							{
								// Each slig is counted once, however many times it is shot, so the
								// trophy check sees the number of distinct sligs.
								if(!m_lstSligsKilledByPlayer.Contains(ligToHit))
									m_lstSligsKilledByPlayer.Add(ligToHit);
							}
							
							App.getInstance().CheckNineTenthsOfTheLawTrophy(m_lstSligsKilledByPlayer.Count);
							
							Messenger.SendMessage(m_cGunshotDamage,hitObj.Value);
							
							bCorrectObjectFound = true;
							break;
						}
					}
				}
				
				// Nothing was hit, so a ricochet is shown where the shot meets a wall.
				if(!bCorrectObjectFound)
				{
					RaycastHit cHitPoint;
					
					Vector3 vDirection;
					if(FacingRight)
					{
						vDirection = SmartSplineController.BezierSplineGO.CalculateTangent(SmartSplineController.m_position.T);;
					}
					else
					{
						vDirection = -1 * SmartSplineController.BezierSplineGO.CalculateTangent(SmartSplineController.m_position.T);
					}
	
					if(CheckForWall(Mathf.Infinity,1,false,out cHitPoint))
					{
						Vector3 vMissPoint = cHitPoint.point;
						// The spark is dropped one unit below the wall hit point.
						vMissPoint.y--;
						
						Vector3 vMissPosInViewSpace = App.getInstance().m_AbeCam.camera.WorldToViewportPoint(vMissPoint);
						// The viewport test allows a 0.2 margin beyond each screen edge. Ricochets
						// well off screen spawn no particle and play no sound.
						if(vMissPosInViewSpace.x > -0.2f && vMissPosInViewSpace.x < 1.2f && vMissPosInViewSpace.y > -0.2f && vMissPosInViewSpace.y < 1.2f)
						{
							GameObject missParticle = ParticlePools.CreateParticles(m_cGunshotMissParticle,vMissPoint,Quaternion.identity);
							if(missParticle != null)
							{
								// Crossing a random vector with the surface normal gives a
								// direction lying in the surface. It is scaled to 0.5 so the spark
								// lands half a unit from the hit point, along the wall. If the
								// random vector is parallel to the normal, the cross is zero and
								// the spark stays at the hit point.
								Vector3 randomOffset = Vector3.Cross(UnityEngine.Random.insideUnitSphere,cHitPoint.normal);
								randomOffset.Normalize();
								randomOffset *= 0.5f;
								
								Vector3 vPosition = missParticle.transform.position;
								vPosition += randomOffset;
								missParticle.transform.position = vPosition;
							}

							AkSoundEngine.PostEvent("Play_Bullet_Ricochet",this.gameObject);
						}
					}
				}
			}
			else if(m_sDisturbedEvent.cTarget != null)
			{
				GameObject cMuzzleTracer = CreateGunshotParticlesAndSound();
				
				// We got disturbed by something
				Character cDisturbCharacter = m_sDisturbedEvent.cTarget.GetComponent<Character>();
				
				// If we are shooting at someone who is already dead then stop shooting
				if(cDisturbCharacter.Dead)
					return;
				
				// If its a MudokonSlave then lets make sure we are the target team otherwise we might accidentally just shoot all mudokons that went off screen
				if(((cDisturbCharacter is MudokonSlave || cDisturbCharacter.IsCharacterControllerOnScreen) && TargetInVision(cDisturbCharacter.transform,m_fVisionRange,false)) ||
				   cDisturbCharacter is Abe && App.abe.IsPossessing)
				{				
					// Only shoot at targets that are active in gameplay
					if(cDisturbCharacter.IsActiveInGameplay())
					{
						// If our target is inside our falloff range then they definitely get shot
						float fShotFalloffRange = m_fShotFalloffRange;
						float fCurrentTargetDistance = Vector3.Distance(m_sDisturbedEvent.cTarget.position, transform.position);
						// Inside the falloff range, accuracy is the full maximum. Mudokon targets
						// skip the roll entirely and always count as hit.
						if(fCurrentTargetDistance <= fShotFalloffRange)
						{	
							// They have been shot! check to make sure they are allowed to be shot though, otherwise we lose aim and in turn shoot a mudokon first
							if((cDisturbCharacter is MudokonSlave) || GunshotHit(m_cShotAccuracyMax.GetDifficultyValue()))
							{
								// Check that the slig has been shooting for long enough and isn't gonna sometimes miss the first set of shots
								if(m_nBulletCounter >= m_cForcedShotMissCount.GetDifficultyValue())
								{
									// A mudokon standing between us and the target takes the
									// bullet instead of the target.
									Transform cClosestHitMud = GunshotCheckForMudokonSlaves(fCurrentTargetDistance);
									if(cClosestHitMud != null)
									{
										if(!CheckForWall(cClosestHitMud.transform,1))
										{
											m_cGunshotDamage.DamageAmount = 100;
											Messenger.SendMessage(m_cGunshotDamage,cClosestHitMud);
										}
									}
									else if(!CheckForWall(m_sDisturbedEvent.cTarget.transform,1))
									{
										// Set the damage amount to either the min or max damage value based on wether the target is a mudokon or not
										if(cDisturbCharacter is MudokonSlave)
										{
											m_cGunshotDamage.DamageAmount = 100;
										}
										else
										{
											// Non-mudokon targets inside the falloff range take
											// the maximum damage for the difficulty, rounded up.
											m_cGunshotDamage.DamageAmount = Mathf.CeilToInt(m_cShotDamageMax.GetDifficultyValue());
										}
										
										Messenger.SendMessage(m_cGunshotDamage,m_sDisturbedEvent.cTarget);
									}
									
									// Returning here prevents a hit shot from also showing miss
									// effects. A wall-blocked shot also returns with no effect.
									return;
								}
							}
							
							// If they weren't shot then they missed and we need to continue the missing logic, but with the Range as the character (Which is already in the falloff range)
							DoShotMiss(cMuzzleTracer);
						}
						else if(fCurrentTargetDistance <= m_fVisionRange)
						{
							Transform cClosestHitMud = GunshotCheckForMudokonSlaves(fCurrentTargetDistance);
							if(cClosestHitMud != null)
							{
								if(!CheckForWall(cClosestHitMud.transform,1))
								{
									m_cGunshotDamage.DamageAmount = 100;
									Messenger.SendMessage(m_cGunshotDamage,cClosestHitMud);
								}
							}
							else
							{
								// Either we aren't in range and we have tracked using our vision or our target is within the falloff range so lets see if we hit this time
								// Remember they are max accuracy otherwise
								if((cDisturbCharacter is MudokonSlave) || FalloffZoneGunshotHit(fCurrentTargetDistance))
								{
									// Check that the slig has been shooting for long enough and isn't gonna sometimes miss the first set of shots
									if(m_nBulletCounter >= m_cForcedShotMissCount.GetDifficultyValue())
									{
										if(!CheckForWall(m_sDisturbedEvent.cTarget.transform,1))
										{
											// Set the damage amount to either the min or max damage value based on wether the target is a mudokon or not
											if(cDisturbCharacter is MudokonSlave)
											{
												m_cGunshotDamage.DamageAmount = 100;
											}
											else
											{
												// For example, with min 10, max 30 and a falloff
												// percent of 0.25, the damage is 15.
												m_cGunshotDamage.DamageAmount = FalloffZoneGunshotDamage(fCurrentTargetDistance);
											}
											
											Messenger.SendMessage(m_cGunshotDamage,m_sDisturbedEvent.cTarget);
										}
										return;
									}
								}
								
								// If they weren't shot then they missed and we need to continue the missing logic
								DoShotMiss(cMuzzleTracer);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Places a ricochet spark near the disturbed target to show a missed shot, tilting the muzzle
	/// tracer to match. It assumes m_sDisturbedEvent.cTarget is set.
	/// </summary>
	private void DoShotMiss(GameObject cMuzzleTracer)
	{		
		// The miss lands a random 0.1 to m_fMaxMissParticleRange beyond the target, so misses
		// scatter past the target rather than hitting it.
		float fRandomAdditionalRange = UnityEngine.Random.Range(0.1f,m_fMaxMissParticleRange);
		SmartSplineController cSSC = m_sDisturbedEvent.cTarget.GetComponent<SmartSplineController>();
		
		Vector3 vTargetPoint;
		
		if(cSSC != null)
		{
			// Get target position on spline
			if(FacingRight)
			{
				// The sign here is the reverse of the back-step used for the sweep, so the point
				// moves forward, past the target, in the facing direction.
				vTargetPoint = cSSC.CalculatePointAlongSpline(fRandomAdditionalRange);
			}
			else
			{
				vTargetPoint = cSSC.CalculatePointAlongSpline(-fRandomAdditionalRange);
			}
			vTargetPoint.y = transform.position.y;
		}
		else
		{
			Vector3 vTargetDirection = m_sDisturbedEvent.cTarget.transform.position - transform.position;
			vTargetPoint = m_sDisturbedEvent.cTarget.transform.position + (vTargetDirection.normalized * fRandomAdditionalRange);
		}
		
		// Shoot ray down until hit a floor
		
		RaycastHit cMissHitPointDown;
		cMissHitPointDown = new RaycastHit();
		RaycastHit cMissHitPointUp;
		cMissHitPointUp = new RaycastHit();
		
		bool bMissFlipped = false;
				
		Vector3 vMissPoint;

		// Shoot a ray down to find our point
		if(CheckForWall(vTargetPoint,0.5f,out cMissHitPointDown))
		{
			vMissPoint = cMissHitPointDown.point;
		}
		else
		{		
			// The point is raised one unit so the downward ray starts above the floor instead of
			// inside it.
			vTargetPoint.y++;
			
			Vector3 vCrossVector = Vector3.Cross(transform.forward.normalized,Vector3.up);

			// Lets mix it up a little bits and see if we want to check upwards instead, this makes it look as if its hit a pipe or something in the level
			float fRandomPipeShotPercentage = 0.7f;
			// Since the roll must exceed 0.7, about 30% of misses strike the ceiling when one is
			// within a floor's height. While Abe hangs or hoists, the percentage is 0 and any
			// ceiling found is used.
			if(App.abe.State == States.Hang || App.abe.State == States.Hoist)
			{
				fRandomPipeShotPercentage = 0;
			}
			
			if(Physics.Raycast(vTargetPoint,Vector3.up,out cMissHitPointUp,GameSettings.DistanceBetweenFloors,PhysicsMasks.FloorLayerMask) && UnityEngine.Random.value > fRandomPipeShotPercentage)
			{
				vMissPoint = cMissHitPointUp.point;
				vMissPoint.y -= 0.25f;
				
				bMissFlipped = true;
				
				
				if(cMuzzleTracer != null)
				{
					// The tracer is tilted upward toward the ceiling hit. The floor branch tilts
					// it downward by the same angle.
					cMuzzleTracer.transform.Rotate(vCrossVector,-m_fMissTracerRotation,Space.World);
				}
			}
			else if(Physics.Raycast(vTargetPoint,-Vector3.up,out cMissHitPointDown,GameSettings.DistanceBetweenFloors,PhysicsMasks.FloorLayerMask))
			{
				vMissPoint = cMissHitPointDown.point;
				
				if(cMuzzleTracer != null)
				{
					cMuzzleTracer.transform.Rotate(vCrossVector,m_fMissTracerRotation,Space.World);
				}
			}
			else
			{
				// With no wall, ceiling or floor within a floor's height, the miss shows no spark
				// and plays no ricochet sound.
				return;
			}
		}
		
		GameObject missHitPoint = ParticlePools.CreateParticles(m_cGunshotMissParticle,vMissPoint,Quaternion.identity);
		if(missHitPoint != null)
		{
			// Random rotation parallel to the ground on the missHitPoint
			Vector3 randomOffset = Vector3.Cross(UnityEngine.Random.insideUnitSphere,
			                                     cMissHitPointDown.normal);
			randomOffset.Normalize();
			randomOffset *= 0.5f;
			
			Vector3 vPosition = missHitPoint.transform.position;
			vPosition += randomOffset;
			missHitPoint.transform.position = vPosition;

			// Set the correct rotation depending on wether we hit the top or bottom of a pipe
			if(bMissFlipped)
			{
				missHitPoint.transform.rotation = Quaternion.LookRotation(cMissHitPointUp.normal);
			}
			else
			{
				missHitPoint.transform.rotation = Quaternion.LookRotation(cMissHitPointDown.normal);
			}
		}
		
		AkSoundEngine.PostEvent("Play_Bullet_Ricochet",this.gameObject);
	}

	/// <summary>
	/// Returns the closest live, on-screen, non-cowering mudokon on our layer and floor within
	/// fRange along the shot line, or null when there is none.
	/// </summary>
	private Transform GunshotCheckForMudokonSlaves(float fRange)
	{
		float? fClosestHitMudDistance = null;
		Transform cClosestHitMud = null;
		
		// First we need to shoot a spheracast out to see if we hit any mudokons, if we find any check to see if they are closer than our target
		Vector3 vFarPoint = Vector3.zero;
		
		if(FacingRight)
		{
			// The same back-stepped sphere sweep is used as for the player shot, but it is limited
			// to the distance of the current target.
			vFarPoint = SmartSplineController.CalculatePointAlongSpline(-m_fSkidTurnDisplacement);
		}
		else
		{
			vFarPoint = SmartSplineController.CalculatePointAlongSpline(m_fSkidTurnDisplacement);
		}
		vFarPoint.y = transform.position.y;
		
		RaycastHit[] arrHits = Physics.SphereCastAll(vFarPoint,m_fSkidTurnDisplacement,transform.forward,fRange,
		                                             PhysicsMasks.CombinePhysicsMasks(PhysicsMasks.CharacterLayerMask,PhysicsMasks.PlayerLayerMask));
		
		// Put all hit objects in a sorted list to find the closest hit object
		SortedList<float,Transform> sortedHitObjects = new SortedList<float, Transform>();
		
		for(int i=0;i<arrHits.Length;i++)
		{
			float fHitDistance = Vector3.Distance(arrHits[i].transform.position, transform.position);
			while(sortedHitObjects.ContainsKey(fHitDistance))
			{
				fHitDistance += 0.00001f;
			}
			sortedHitObjects.Add(fHitDistance, arrHits[i].transform);
		}
		
		foreach(var hitObj in sortedHitObjects)
		{
			// If its a mudokon then we need to check our distance to them
			MudokonSlave cMudHit = hitObj.Value.GetComponent<MudokonSlave>();
			// Cowering mudokons are ducking under the shot, so they are never chosen.
			if(cMudHit != null && cMudHit.State == States.Cower)
			{
				// Continue on to the next hit mudokon		
			}
			else if(cMudHit != null && !cMudHit.Dead && cMudHit.IsCharacterControllerOnScreen && OnSameLayer(cMudHit.transform) && OnSameFloor(cMudHit.transform))
			{
				// Check to see if our mudokon is actually closer than our target, because we could potentially hit a mudokon standing next to our target
				float fNewDist = Vector3.Distance(transform.position,cMudHit.transform.position);
				
				// Make sure our dist from our mud is close enough
				if(fNewDist <= fRange)
				{
					if(!fClosestHitMudDistance.HasValue)
					{
						fClosestHitMudDistance = fNewDist;
						cClosestHitMud = cMudHit.transform;
					}
					else if(fClosestHitMudDistance.HasValue && fNewDist < fClosestHitMudDistance.Value)
					{
						fClosestHitMudDistance = fNewDist;
						cClosestHitMud = cMudHit.transform;
					}
					
				}
			}
		}

		if(cClosestHitMud != null)
		{
			return cClosestHitMud;
		}
		
		return null;
	}

	/// <summary>
	/// fPercentageHitChance is a percentage from 0 to 100. The roll is a float in 0 to 100, so a
	/// chance of 100 always hits and 0 almost never does.
	/// </summary>
	private bool GunshotHit(float fPercentageHitChance)
	{
		// Shoot dice
		float fDiceRoll = UnityEngine.Random.Range(0,100f);
		
		// Check if we hit the percent roll chance
		if(fDiceRoll <= fPercentageHitChance)
		{
			return true;
		}
		
		return false;
	}
	
	private bool FalloffZoneGunshotHit(float fDistanceFromTarget)
	{
		// Percent of the falloff zone we are in, using the percent leaves the distance calculation to each difficulty 
		// meaning that once we are in a value moves all accuracies down to the minimum value
		float fFalloffZonePercent = FalloffZonePercentage(fDistanceFromTarget);
	
		// Lerp clamps its factor to 0..1, so accuracy runs from the maximum at the falloff edge
		// down to the minimum at the vision edge.
		float fHitPercentage = Mathf.Lerp(m_cShotAccuracyMin.GetDifficultyValue(),m_cShotAccuracyMax.GetDifficultyValue(),fFalloffZonePercent);
		
		float fDiceRoll = UnityEngine.Random.Range(0,100f);
		
		// Check if we hit the percent roll chance
		if(fDiceRoll <= fHitPercentage)
		{
			return true;
		}
		
		return false;
	}
	
	private int FalloffZoneGunshotDamage(float fDistanceFromTarget)
	{
		// Percent of the falloff zone we are in, using the percent leaves the distance calculation to each difficulty
		// meaning that once we are in a value moves all accuracies down to the minimum value
		float fFalloffZonePercent = FalloffZonePercentage(fDistanceFromTarget);
		
		float fCurrentDamageAmount = Mathf.Lerp(m_cShotDamageMin.GetDifficultyValue(),m_cShotDamageMax.GetDifficultyValue(),fFalloffZonePercent);
		
		return Mathf.CeilToInt(fCurrentDamageAmount);
	}
	
	/// <summary>
	/// Returns 1 at the falloff range, 0 at the vision range, and falls linearly between them.
	/// Distances outside that band give values above 1 or below 0, which the Lerps clamp.
	/// </summary>
	private float FalloffZonePercentage(float fDistanceFromTarget)
	{
		// 7 - 5 = 2
		float fFalloffZone = m_fVisionRange - m_fShotFalloffRange;
		
		// 7 - 6 = 1
		float fInfluenceOfFalloff = m_fVisionRange - fDistanceFromTarget;
		
		// 1 / 2 = 0.5
		float fFalloffZonePercent = fInfluenceOfFalloff / fFalloffZone;
		
		return fFalloffZonePercent;
	}




	// Listen for a mudokon in the work range
	private bool DisturbedByMudokonSlave()
	{
		List<MudokonSlave> arrSlaves = MudokonSlave.m_lstMudokonSlaves;

		MudokonSlave cClosestCompatibleSlave = null;
		float fClosestSlaveDistance = float.MaxValue;
		
		for(int i = 0;i<arrSlaves.Count;i++)
		{
			// If the mudokon in the list isn't already being beaten, is alive, visible and active, then we might be disturbed by it
			if(!arrSlaves[i].m_bBeingBeaten && !arrSlaves[i].Dead && !arrSlaves[i].InShadow && arrSlaves[i].IsActiveInGameplay())
			{
				// The distance between our slig and the mudokon
				float fMudokonDistance = Mathf.Abs(arrSlaves[i].SmartSplineController.m_position.DistanceFromStart - SmartSplineController.m_position.DistanceFromStart);
			
				// If the mudokon is within the range of a slig
				if(fMudokonDistance <= m_fBeatMudokonRange)
				{
					// If the current mudokon is the closest one and we are both on the same layer i.e. in vision of each other
					if(fMudokonDistance < fClosestSlaveDistance)
					{
						if(arrSlaves[i].SmartSplineController.BezierSplineGO == SmartSplineController.BezierSplineGO)
						{	
							// Check to see if the mudokon is actually behind the slig in which case we are not disturbed
							// We do not need to check the floor and layers as the distance ensures if they are close together, there is not another floor inbetween	
							if( (FacingRight && arrSlaves[i].SmartSplineController.m_position.DistanceFromStart > SmartSplineController.m_position.DistanceFromStart) ||
							    (!FacingRight && arrSlaves[i].SmartSplineController.m_position.DistanceFromStart < SmartSplineController.m_position.DistanceFromStart))
							{
								if(!m_lstBeatenMudokons.Contains(arrSlaves[i].transform))
								{
									cClosestCompatibleSlave = arrSlaves[i];
									fClosestSlaveDistance = fMudokonDistance;
								}
							}
						}
					}
				}
			}
		}
		
		if(cClosestCompatibleSlave != null && fClosestSlaveDistance <= m_fBeatMudokonRange)
		{
			m_sDisturbedEvent.cTarget = cClosestCompatibleSlave.transform;
			m_sDisturbedEvent.eEvent = EventEar.Event.None;
			m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
			return true;
		}
		
		return false;
	}

	// Listen for a spoken word
	private Slig.DisturbedEventData EventHeard(Ear2.Word eWord)
	{
		Slig.DisturbedEventData sData = new Slig.DisturbedEventData();
		
		Ear2 cEar2 = Ear2.GetInstance();
		
		Ear2.WordSpokenData wait = cEar2.CheckWord(eWord);
		
		if(wait.cSender != null && wait.cSender == App.Player.transform && m_cSoftHearingRange.Contains(wait.cSender.position))
		{
			sData.cTarget = wait.cSender;
			sData.eEvent = EventEar.Event.None;
			sData.eEventHeardRange = EventHeardRange.Soft;
			sData.eWord = eWord;
			
			return sData;
		}
		
		return sData;
	}

	// Listen for a an event
	private Slig.DisturbedEventData EventHeard(EventEar.Event eEventEarEvent)
	{
		Slig.DisturbedEventData sData = new Slig.DisturbedEventData();
		
		EventEar cEar = EventEar.GetInstance();
		
		Abe cAbe = App.getInstance().m_Abe;
		
		List<Transform> senders = cEar.GetEventSenders(eEventEarEvent);
		
		if(cEar.CheckEvent(eEventEarEvent))
		{
			for(int i = 0; i < senders.Count; i++)
			{
				// only react to player sligs!
				Transform sender = senders[i];
				if (sender != null)
				{
					Slig slig = sender.GetComponent<Slig>();
					if (slig != null && slig.m_eBrain != Slig.SligBrain.Player)
					{
						continue;
					}
					// Check which hearing range the sender is in
					if(m_cHardHearingRange.Contains(sender.position))
					{
						sData.eEventHeardRange = EventHeardRange.Hard;
					}
					else if(m_cSoftHearingRange.Contains(sender.position))
					{
						sData.eEventHeardRange = EventHeardRange.Soft;
					}
					else
					{
						continue;
					}
					
					sData.cTarget = sender.transform;
					sData.eEvent = eEventEarEvent;
					
					return sData;
				}
			}
		}
		
		return sData;
	}

	private bool DisturbedBySligGamespeak()
	{
		if(m_lstSligGamespeakEvents.Count > 0)
			return true;

		return false;
	}

	private void CheckForSligGamespeakEvents()
	{
		CheckSligGamespeakEvent(EventEar.Event.SligHi);
		CheckSligGamespeakEvent(EventEar.Event.SligFreeze);
		CheckSligGamespeakEvent(EventEar.Event.SligGitIm);
		CheckSligGamespeakEvent(EventEar.Event.SligHereBoy);
		CheckSligGamespeakEvent(EventEar.Event.SligBS);
		CheckSligGamespeakEvent(EventEar.Event.SligLookOut);
		CheckSligGamespeakEvent(EventEar.Event.SligSmoBS);
		CheckSligGamespeakEvent(EventEar.Event.SligLaugh);
	}

	/// <summary>
	/// Appends one entry per in-range living slig sender other than ourselves. The list is only
	/// added to here, so emptying it falls to whoever consumes DisturbedBySligGamespeak.
	/// </summary>
	private void CheckSligGamespeakEvent(EventEar.Event eSligGamespeakEvent)
	{                   
		if(EventEar.GetInstance().CheckEvent(eSligGamespeakEvent))
		{
			List<Transform> lstSenders = EventEar.GetInstance().GetEventSenders(eSligGamespeakEvent);
			
			for(int i = 0; i < lstSenders.Count; i++)
			{
				Slig cSlig = lstSenders[i].GetComponent<Slig>(); 
				
				if(lstSenders[i] != transform && !cSlig.Dead && m_cSoftHearingRange.Contains(lstSenders[i].position))
				{
					m_lstSligGamespeakEvents.Add(new Character.GamespeakEventHeardData(lstSenders[i],eSligGamespeakEvent));
				}
			}
		}
	}

	// Listen for slig possession
	private bool DisturbedBySligPossession()
	{
		if(EventEar.GetInstance().CheckEvent(EventEar.Event.SligPossessed))
		{
			List<Transform> lstSenders = EventEar.GetInstance().GetEventSenders(EventEar.Event.SligPossessed);
			
			foreach(var sligTransform in lstSenders)
			{
				// If it is on the same spline then continue, if not then we definitely can't see the possession
				if(SmartSplineController.BezierSplineGO == sligTransform.GetComponent<Slig>().SmartSplineController.BezierSplineGO)
				{
					if(!CheckForWall(sligTransform,1))
					{
						if(m_cSoftHearingRange.Contains(sligTransform.GetComponent<Character>().CentrePoint))
						{
							m_sDisturbedEvent.cTarget = sligTransform;
							m_sDisturbedEvent.eEvent = EventEar.Event.SligPossessed;
							m_sDisturbedEvent.eEventHeardRange = EventHeardRange.Soft;
							m_sDisturbedEvent.eWord = Ear2.Word.None;
							m_bSligPossessedNearby = true;

							return true;
						}
					}
				}
			}
		}

		return false;
	}

	// Listen for a slig being shot
	private bool DisturbedBySligBeingShot()
	{
		// The list is rebuilt on every call from m_sligs, so it only holds sligs being shot at
		// this moment.
		lstSligsBeingShot.Clear();
		
		for(int i=0;i<m_sligs.Count;i++)
		{
			if(m_sligs[i].m_bBeingShot && m_sligs[i].IsActiveInGameplay())
			{
				lstSligsBeingShot.Add(m_sligs[i]);
			}
		}
		
		for(int i=0;i<lstSligsBeingShot.Count;i++)
		{
			// If it is on the same spline then continue, if not then we definitely can't see the slig shooting
			if(SmartSplineController.BezierSplineGO == lstSligsBeingShot[i].SmartSplineController.BezierSplineGO)
			{
				// Make sure we can hear the slig and there is no wall inbetween us
				if(!CheckForWall(lstSligsBeingShot[i].transform, 1))
				{		
					if(m_cSoftHearingRange.Contains(lstSligsBeingShot[i].CentrePoint))
					{
						m_bDisturbedBySligBeingShot = true;
						
						// The target is the shooter, not the slig being shot, so we turn on
						// whoever fired.
						m_sDisturbedEvent.cTarget = lstSligsBeingShot[i].m_cShotBySlig.transform;
						m_sDisturbedEvent.eEvent = EventEar.Event.None;
						m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
						m_sDisturbedEvent.eWord = Ear2.Word.None;

						return true;
					}
				}
			}
		}

		return false;
	}

	// Listen for a sound
	private bool DisturbedBySound()
	{
		// Sounds are ignored while Abe is respawning
		if(!App.abe.m_bRespawning)
		{
			Abe cAbe = App.getInstance().m_Abe;
			
			Vector3 vTargetShouldPosition = transform.position;
			// Chanting range is tested against the slig's mid-height rather than its feet.
			vTargetShouldPosition.y+= m_cCharacterController.height * 0.5f;
			
			if(EventEar.GetInstance().CheckEvent(EventEar.Event.AbeChanting))
			{
				ControllableCharacter cChantingControllableCharacter = null;
				
				// Abe chanting takes precedence; Elum counts only when Abe is not active.
				if(cAbe.IsActiveInGameplay())
				{
					cChantingControllableCharacter = cAbe;
				}
				else if(cAbe.m_cAbeElum != null && cAbe.m_cAbeElum.IsActiveInGameplay())
				{
					cChantingControllableCharacter = cAbe.m_cAbeElum;
				}
				
				if(cChantingControllableCharacter != null)
				{
					if((cChantingControllableCharacter is Abe && cAbe.m_cPossessionRange.Contains(vTargetShouldPosition)) ||
					   (cChantingControllableCharacter is AbeElum && cAbe.m_cAbeElum.m_cPossessionRange.Contains(vTargetShouldPosition)))
					{
						if(IsCharacterControllerOnScreen)
						{
							m_sDisturbedEvent.cTarget = cChantingControllableCharacter.transform;
							m_sDisturbedEvent.eEvent = EventEar.Event.AbeChanting;
							m_sDisturbedEvent.eEventHeardRange = EventHeardRange.Possession;
							
							// Add us as a possession target for the possession timer duration
							if(!App.getInstance().m_Abe.HasPossessionTarget(transform))
							{
								// Both Abe and Elum get us as a possession target, so either can
								// complete the possession within m_fPossessionTimerDuration.
								App.getInstance().m_Abe.AddPossessionTarget(transform, m_fPossessionTimerDuration);
								if(App.abe.m_cAbeElum != null)
								{
									App.getInstance().m_Abe.m_cAbeElum.AddPossessionTarget(transform, m_fPossessionTimerDuration);
								}
							}
							
							m_bDisturbedBySound = true;
							
							return true;
						}
					}
				}
			}
			
			DisturbedEventData cSpeakingDisturbedEvent = EventHeard(EventEar.Event.Speaking);
			if(ProcessDisturbedBySoundEvent(cSpeakingDisturbedEvent))
			{
				// A sleeping slig is woken by speech from anyone. An awake one reacts only to Abe,
				// Elum or mudokons.
				if(cSpeakingDisturbedEvent.cTarget != null && m_eBrain != SligBrain.Sleep)
				{
					// Only Abe, Elum or Mudokons speaking disturb us
					Character cCharacter = cSpeakingDisturbedEvent.cTarget.GetComponent<Character>();
					if(cCharacter is Abe || cCharacter is AbeElum || cCharacter is MudokonSlave)
					{
						m_sDisturbedEvent = cSpeakingDisturbedEvent;
						m_bDisturbedBySound = true;
						
						return true;
					}
				}
				else
				{
					m_sDisturbedEvent = cSpeakingDisturbedEvent;
					m_bDisturbedBySound = true;
					
					return true;
				}
			}
			
			DisturbedEventData cNoiseDisturbedEvent = EventHeard(EventEar.Event.Noise);
			if(ProcessDisturbedBySoundEvent(cNoiseDisturbedEvent))
			{
				// If we are not sleeping only certain noises disturb us, a sleeping slig is disturbed by any noise
				if(cNoiseDisturbedEvent.cTarget != null && m_eBrain != SligBrain.Sleep)
				{
					// Throwing pickups always wakes up sligs!
					Character character = cNoiseDisturbedEvent.cTarget.GetComponent<Character>();
					
					// if disturb event came from the player (or elum)
					if (character is Abe || character is AbeElum)
					{
						m_sDisturbedEvent = cNoiseDisturbedEvent;
						m_bDisturbedBySound = true;

						return true;
					}
					else if(cNoiseDisturbedEvent.cTarget && cNoiseDisturbedEvent.cTarget.GetComponent<PickUp>() != null )
					{
						m_sDisturbedEvent = cNoiseDisturbedEvent;
						m_bDisturbedBySound = true;
						
						return true;
					}
				}
				else
				{
					m_sDisturbedEvent = cNoiseDisturbedEvent;
					m_bDisturbedBySound = true;
					
					return true;
				}
			}
			
			cNoiseDisturbedEvent = EventHeard(EventEar.Event.SuspiciousNoise);
			if(ProcessDisturbedBySoundEvent(cNoiseDisturbedEvent))
			{
				// If we are not sleeping only certain noises disturb us, a sleeping slig is disturbed by any noise
				if(cNoiseDisturbedEvent.cTarget != null && m_eBrain != SligBrain.Sleep)
				{					
					// Only suspicious noises from Abe or Elum disturb us
					Character cCharacter = cNoiseDisturbedEvent.cTarget.GetComponent<Character>();
					if(cCharacter is Abe || cCharacter is AbeElum)
					{
						m_sDisturbedEvent = cNoiseDisturbedEvent;
						m_bDisturbedBySound = true;
						
						return true;
					}
				}
				else
				{
					m_sDisturbedEvent = cNoiseDisturbedEvent;
					m_bDisturbedBySound = true;
					
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Only soft or hard hearing counts. Possession and None ranges are rejected, as is a null
	/// target.
	/// </summary>
	private bool ProcessDisturbedBySoundEvent(DisturbedEventData sDisturbedBySoundEvent)
	{
		if(sDisturbedBySoundEvent.cTarget != null)
		{
			switch(sDisturbedBySoundEvent.eEventHeardRange)
			{
				case EventHeardRange.Soft:
				case EventHeardRange.Hard:
				{
					return true;
				}
			}
		}
		
		return false;
	}
	/// <summary>
	/// Determines whether this instance is disturbed by vision.
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance is disturbed by vision; otherwise, <c>false</c>.
	/// </returns>
	private bool DisturbedByVision(bool bIncludeFollowers = true, bool bCanHideInShadow = true)
	{
		// We can't see because we are completely hidden in the shadows
		if(InShadow)
		{
			return false;
		}
		
		Abe cAbe = App.getInstance().m_Abe;
		
		if(!cAbe.m_bRespawning)
		{
			// Check for player
			if(cAbe.IsActiveInGameplay() && TargetInVision(cAbe.transform,m_fVisionRange,bCanHideInShadow))
			{
				App.getInstance().UpdateEscapeFartistTrophy();
				m_sDisturbedEvent.cTarget = cAbe.transform;
				m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
				m_sDisturbedEvent.eEvent = EventEar.Event.None;
				return true;
			}
			
			// Check for the elum
			if(cAbe.m_cAbeElum != null && cAbe.m_cAbeElum.IsActiveInGameplay() && !cAbe.m_cAbeElum.Dead && TargetInVision(cAbe.m_cAbeElum.transform,m_fVisionRange, bCanHideInShadow))
			{
				m_sDisturbedEvent.cTarget = cAbe.m_cAbeElum.transform;
				m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
				m_sDisturbedEvent.eEvent = EventEar.Event.None;
				return true;
			}
			
			// bIncludeFollowers controls whether we check for the Mudokons following Abe
			if(bIncludeFollowers)
			{
				// Check for the mudokons following abe
				for(int i=0;i<MudokonSlave.m_lstMudokonSlaves.Count;i++)
				{
					// Followers are tested with TargetInVision's default shadow setting, not
					// bCanHideInShadow.
					if(MudokonSlave.m_lstMudokonSlaves[i].IsActiveInGameplay() && !MudokonSlave.m_lstMudokonSlaves[i].Dead && MudokonSlave.m_lstMudokonSlaves[i].Brain == MudokonSlave.MudokonSlaveBrain.Follow && TargetInVision(MudokonSlave.m_lstMudokonSlaves[i].transform,m_fVisionRange))
					{
						m_sDisturbedEvent.cTarget = MudokonSlave.m_lstMudokonSlaves[i].transform;
						m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
						m_sDisturbedEvent.eEvent = EventEar.Event.None;
						return true;
					}
				}
			}
		}
		
		return false;
	}

	// Listen for anything in our view
	private bool DisturbedByForegroundVision()
	{
		// Check for targets in the foreground
		if(SmartSplineController.BezierSplineGO.BackgroundLayer)
		{
			Abe cAbe = App.getInstance().m_Abe;
			
			if(!cAbe.m_bRespawning && cAbe.IsActiveInGameplay() && TargetInVisionForeground(cAbe.transform,m_fBackgroundVisionRange))
			{
				App.getInstance().UpdateEscapeFartistTrophy();
				m_sDisturbedEvent.cTarget = cAbe.transform;
				m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
				m_sDisturbedEvent.eEvent = EventEar.Event.None;
				return true;
			}
			
			if(cAbe.m_cAbeElum != null && cAbe.m_cAbeElum.IsActiveInGameplay() && TargetInVisionForeground(cAbe.m_cAbeElum.transform,m_fBackgroundVisionRange))
			{
				m_sDisturbedEvent.cTarget = cAbe.m_cAbeElum.transform;
				m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
				m_sDisturbedEvent.eEvent = EventEar.Event.None;
				return true;
			}
			
			for(int i=0;i<MudokonSlave.m_lstMudokonSlaves.Count;i++)
			{
				if(TargetInVisionForeground(MudokonSlave.m_lstMudokonSlaves[i].transform,m_fBackgroundVisionRange) && MudokonSlave.m_lstMudokonSlaves[i].Brain == MudokonSlave.MudokonSlaveBrain.Follow)
				{
					m_sDisturbedEvent.cTarget = MudokonSlave.m_lstMudokonSlaves[i].transform;
					m_sDisturbedEvent.eEventHeardRange = EventHeardRange.None;
					m_sDisturbedEvent.eEvent = EventEar.Event.None;
					return true;
				}
			}
		}
		
		return false;
	}
}

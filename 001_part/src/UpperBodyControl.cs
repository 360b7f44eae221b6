/*
 * Drives animator layers 1 to 3 on top of base layer 0. While layer 0 sits in one of the
 * configured target states and nothing overrides, a timer runs with a random delay; when it
 * expires, a weighted random pick crossfades layer 1 into one of that target's listed states.
 * Overide, BodyAdditive and OverRide3 force states on layers 1, 2 and 3, and the layer 1 and layer
 * 3 overrides also stop new randomisations. On each frame, Update eases every layer's weight
 * toward 1 while the layer is away from its idle state and toward 0 otherwise.
 * CancelRandomisations snaps layer 1 back to its default, and pausing stops the timer and disables
 * the component.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class UpperBodyControl : MonoBehaviour
{
	[System.Serializable]
	public class RandomisedStateInfo
	{
		public string m_stateName;
		public float m_transitionDuration;
		public float m_probability;
	}

	[System.Serializable]
	public class RandomisedTargetStateInfo
	{
		public string m_stateName;
		public float m_fRandomisationMin;
		public float m_fRandomisationMax;
		/// <summary>
		/// Recomputed in Awake as the sum of the entries' probabilities, so any value set in the
		/// inspector is overwritten.
		/// </summary>
		public float m_fsum;

		public List<RandomisedStateInfo> m_stateInfoList = new List<RandomisedStateInfo>();
	}

	Animator cAnimator;

	public List<RandomisedTargetStateInfo> mTargetStateInfoList = new List<RandomisedTargetStateInfo>();

	/// <summary>
	/// The entry matched when the timer started. The expiry pick and the interruption check both
	/// read it.
	/// </summary>
	RandomisedTargetStateInfo RandomisedTargetState;

	public string DefaultState = "Upper Body.Idle";		
	public float DefaultStateTransitionDuration = 0.1f;

	bool m_OverRide = false;					// Turned on to override randomisation
	int m_OverRideState = 0;					// What state will cause an over ride - 0 for not over riding
	bool m_OverRide2 = false;					// Turned on to override randomisation
	int m_OverRideState2 = 0;					// What state will cause an over ride - 0 for not over riding
	bool m_OverRide3 = false;					// Turned on to override randomisation
	int m_OverRideState3 = 0;					// What state will cause an over ride - 0 for not over riding
	bool m_bCancelRandomisations = false;		// Turned on to disable randomisation. This is different to overide randomisations because the upper body will just jump back to the default state
	bool m_bCancelRandomisationCrossfadeCalled = false;


	public float UpperBodyTweenSpeed = 8.0f;
	public float InterruptUpperBodyTweenSpeed = 32.0f;

	/// <summary>
	/// Randomisation timer. Each override call resets it, so a pending randomisation is dropped.
	/// </summary>
	Timer m_cRandomisationTimer = TimerManager.GetTimer(false);

	/// <summary>
	/// Starts at 1, becomes UpperBodyTweenSpeed after a random pick and
	/// InterruptUpperBodyTweenSpeed after an interruption, and sets how fast layer weights ease.
	/// </summary>
	float mTweenSpeed = 1.0f;

	int m_nOveride3DefaultState = Animator.StringToHash( "OverRide3.Idle" );

	void Awake()
	{
		cAnimator = GetComponent<Animator>();
		// Precomputes each target's probability total. For example, probabilities 1, 2 and 1 give
		// m_fsum 4, and the draw range becomes 0 to 4.
		int a, b;
		for( a=0; a<mTargetStateInfoList.Count; ++a )
		{
			mTargetStateInfoList[a].m_fsum = 0.0f;
			for( b=0; b<mTargetStateInfoList[a].m_stateInfoList.Count; ++b )
			{
				mTargetStateInfoList[a].m_fsum += mTargetStateInfoList[a].m_stateInfoList[b].m_probability;
			}
		}
	}

	public void Overide( string stateName )
	{
		// Ignored while layer 1 is mid-transition, so a call made then has no effect and is not
		// queued.
		if ( cAnimator.IsInTransition( 1 ) )
		{
			return;
		}

		int index = Animator.StringToHash( stateName );
		// Asking again for the current override state does not restart its crossfade.
		if ( index != m_OverRideState )
		{
			m_OverRide = true;
			m_OverRideState = index;
			cAnimator.CrossFade( m_OverRideState, DefaultStateTransitionDuration, 1 );
			m_cRandomisationTimer.Reset();
		}
	}
	public void CancelOveride( string stateName )
	{
		if ( cAnimator.IsInTransition( 1 ) )
		{
			return;
		}
		
		int index = Animator.StringToHash( stateName );
		// Cancels only when the name matches the active override; any other name is ignored.
		if ( index == m_OverRideState )
		{
			cAnimator.CrossFade( DefaultState, DefaultStateTransitionDuration, 1 );
			m_OverRide = false;
			m_OverRideState = 0;
		}
	}

	public void CancelRandomisations()
	{
		m_bCancelRandomisations = true;
		// The layer weight drops to zero at once, and Update then snaps layer 1 to DefaultState
		// one time.
		cAnimator.SetLayerWeight( 1, 0.0f );
	}

	public void EnableRandomisations()
	{
		m_bCancelRandomisations = false;
		m_bCancelRandomisationCrossfadeCalled = false;
	}

	


	// This blends on top of the other randomisations
	public void BodyAdditive( string stateName, bool interrupt = true )
	{
		int index = Animator.StringToHash( stateName );
		// There is no transition guard on layer 2. With interrupt true, even the same state
		// restarts its crossfade.
		if ( index != m_OverRideState2 || interrupt == true )
		{
			m_OverRide2 = true;
			m_OverRideState2 = index;
			cAnimator.CrossFade( m_OverRideState2, DefaultStateTransitionDuration, 2 );
			m_cRandomisationTimer.Reset();
		}

	}
	public void CancelBodyAdditive( string stateName )
	{
		int index = Animator.StringToHash( stateName );
		if ( index == m_OverRideState2 )
		{	
			cAnimator.CrossFade( DefaultState, DefaultStateTransitionDuration, 2 );
			m_OverRide2 = false;
			m_OverRideState2 = 0;
		}
	}
	

	// This blends on top of the other randomisations
	public void OverRide3( string stateName )
	{
		if ( cAnimator.IsInTransition( 3 ) )
		{
			return;
		}

		int index = Animator.StringToHash( stateName );
		if ( index != m_OverRideState3 )
		{
			m_OverRide3 = true;
			m_OverRideState3 = index;
			cAnimator.CrossFade( m_OverRideState3, DefaultStateTransitionDuration, 3 );
			m_cRandomisationTimer.Reset();
		}
	}
	public void CancelOverRide3( string stateName )
	{
		if ( cAnimator.IsInTransition( 3 ) )
		{
			return;
		}
		
		int index = Animator.StringToHash( stateName );
		if ( index == m_OverRideState3 )
		{
			// Layer 3 returns to "OverRide3.Idle" rather than DefaultState.
			cAnimator.CrossFade( m_nOveride3DefaultState, DefaultStateTransitionDuration, 3 );
			m_OverRide3 = false;
			m_OverRideState3 = 0;
		}
	}

	public void Reset()
	{
		// Zeroes the weight of every layer, layer 0 included, and clears the overrides without
		// crossfading any layer.
		for( int j=0; j<cAnimator.layerCount; ++j )
		{
			cAnimator.SetLayerWeight(j, 0.0f);
		}

		m_OverRide  = false;
		m_OverRide2 = false;
		m_OverRide3 = false;

		m_OverRideState  = 0;
		m_OverRideState2 = 0;
		m_OverRideState3 = 0;

		m_cRandomisationTimer.Reset();
	}
	
	void Update () 
	{
		// Runs once per cancellation: a zero-length crossfade puts layer 1 on the default state,
		// and the flag stays set until EnableRandomisations clears it.
		if ( m_bCancelRandomisations == true && m_bCancelRandomisationCrossfadeCalled == false && !cAnimator.IsInTransition( 1 ) )
		{
			if ( cAnimator.GetCurrentAnimatorStateInfo(1).nameHash != Animator.StringToHash( DefaultState ) )
			{
				cAnimator.CrossFade( Animator.StringToHash( DefaultState ), 0.0f, 1, 0.0f );
				m_bCancelRandomisationCrossfadeCalled = true;
			}
		}

		if ( m_bCancelRandomisations == false )
		{
			if ( !cAnimator.IsInTransition( 0 ) )
			{
				AnimatorStateInfo cAnimatorStateInfo = cAnimator.GetCurrentAnimatorStateInfo(0);
				
				if ( m_OverRide == false && m_OverRide3 == false && ! m_bCancelRandomisations ) 
				{
					// Should we start a randomisation?
					if ( !m_cRandomisationTimer.CountingDown && !m_cRandomisationTimer.CountdownExpired )
					{
						// Without a break, if several entries share a state name the last one
						// wins. If none matches, the timer stays idle.
						for( int i=0; i<mTargetStateInfoList.Count; ++i )
						{
							if ( cAnimatorStateInfo.nameHash == Animator.StringToHash( mTargetStateInfoList[i].m_stateName ) )
							{
								RandomisedTargetState = mTargetStateInfoList[i];
								m_cRandomisationTimer.Start( Random.Range( mTargetStateInfoList[i].m_fRandomisationMin, mTargetStateInfoList[i].m_fRandomisationMax ) );
							}
						}
					}
					else
					{
						// The base layer left the target state during the countdown, so the
						// randomisation is dropped and layer 1 fades back faster.
						if ( cAnimatorStateInfo.nameHash != Animator.StringToHash( RandomisedTargetState.m_stateName ) )
						{
							// Something interrupted and meant we're not in the required state, cancel the randomisation. This happens when transitioning to the required state so we can't use Overrides for randomisation
							m_cRandomisationTimer.Reset();
							cAnimator.CrossFade( DefaultState, DefaultStateTransitionDuration, 1 );
							mTweenSpeed = InterruptUpperBodyTweenSpeed;
						}
					}
					
					
					if ( m_cRandomisationTimer.CountdownExpired )
					{
						m_cRandomisationTimer.Reset();
						// Do a randomisation
						float probability = Random.Range( 0.0f, RandomisedTargetState.m_fsum );
						
						for( int i=0; i<RandomisedTargetState.m_stateInfoList.Count; ++i )
						{
							probability -= RandomisedTargetState.m_stateInfoList[i].m_probability;
							if ( probability < 0.0f )
							{
								cAnimator.CrossFade(RandomisedTargetState.m_stateInfoList[i].m_stateName, RandomisedTargetState.m_stateInfoList[i].m_transitionDuration, 1);
								mTweenSpeed = UpperBodyTweenSpeed;
								break;
							}
						}
					}
					
				}// Random
			}
			// so the player is back in the default state, switch to the Blank layer
			float targetWeight = 0.0f;
			AnimatorStateInfo cAnimatorStateInfo1 = cAnimator.GetCurrentAnimatorStateInfo(1);
			AnimatorStateInfo cAnimatorNextStateInfo1 = cAnimator.GetNextAnimatorStateInfo(1);
			int hashDefaultState = Animator.StringToHash( DefaultState );
			
			// A next-state hash of 0 means layer 1 is not transitioning. The target is 1 while
			// both states are non-default or while leaving the default, and 0 while fading into
			// the default, so the weight starts dropping early.
			if ( cAnimatorNextStateInfo1.nameHash != 0x0 )
			{
				if ( ( cAnimatorStateInfo1.nameHash != hashDefaultState && cAnimatorNextStateInfo1.nameHash != hashDefaultState ) ||
					( cAnimatorStateInfo1.nameHash == hashDefaultState && cAnimatorNextStateInfo1.nameHash != hashDefaultState )
					)
				{
					targetWeight = 1.0f;
				}
			}
			else
			{
				if ( cAnimatorStateInfo1.nameHash != hashDefaultState )
				{
					targetWeight = 1.0f;
				}
			}
			
			float currentWeight = cAnimator.GetLayerWeight(1);
			// Eases by a share of the remaining gap. With a frame time of 0.016 and speed 8, blend
			// is 0.128, so a weight of 0 heading for 1 becomes 0.128.
			float blend = Mathf.Clamp01( Time.deltaTime * mTweenSpeed );
			currentWeight += ( targetWeight - currentWeight ) * blend;
			cAnimator.SetLayerWeight(1, currentWeight);


			// Layers 2 and 3 are handled only when the animator has them. Their idle states are
			// "Body Additive.Idle" and "OverRide3.Idle".
			if ( cAnimator.layerCount >= 3 )
			{
				AnimatorStateInfo cAnimatorStateInfo2 = cAnimator.GetCurrentAnimatorStateInfo(2);
				
				if ( cAnimatorStateInfo2.nameHash != Animator.StringToHash( "Body Additive.Idle" ) )
				{
					targetWeight = 1.0f;
				}
				else
				{
					targetWeight = 0.0f;
				}
				
				currentWeight = cAnimator.GetLayerWeight(2);
				blend = Mathf.Clamp01( Time.deltaTime * mTweenSpeed );
				currentWeight += ( targetWeight - currentWeight ) * blend;
				cAnimator.SetLayerWeight( 2, currentWeight );

				if ( cAnimator.layerCount >= 4 )
				{
					AnimatorStateInfo cAnimatorStateInfo3 = cAnimator.GetCurrentAnimatorStateInfo(3);
					
					if ( cAnimatorStateInfo3.nameHash != Animator.StringToHash( "OverRide3.Idle" ) )
					{
						targetWeight = 1.0f;
					}
					else
					{
						targetWeight = 0.0f;
					}
					
					currentWeight = cAnimator.GetLayerWeight(3);
					blend = Mathf.Clamp01( Time.deltaTime * mTweenSpeed );
					currentWeight += ( targetWeight - currentWeight ) * blend;
					cAnimator.SetLayerWeight( 3, currentWeight );
				}
			}
		}
	}

	public void PauseUpperBodyControl()
	{
		// Disabling the component stops Update. UnPauseUpperBodyControl calls Start on the timer
		// with no duration and re-enables the component.
		m_cRandomisationTimer.Stop();
		enabled = false;
	}

	public void UnPauseUpperBodyControl()
	{
		m_cRandomisationTimer.Start();
		enabled = true;
	}
}

using UnityEngine;

public partial class Abe : ControllableCharacter , AIMessageDamage
{
	// Gamespeak
	// --------------------------------------------
	
	// GamespeakExit - used by Gamespeak states 
	void GamespeakExit()
	{
	}
		
	// GamespeakAllOYaEnter - used by GamespeakAllOYa states 
	void GamespeakAllOYAEnter()
	{
		m_eState = Character.States.Gamespeak;
		SetAnimatorFlag(AnimatorFlag.tAllOYa,true);
	}
	
	// GamespeakAllOYaExecute - used by GamespeakAllOYa states 
	void GamespeakAllOYaExecute()
	{
		// Transition back to idle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}

	// GamespeakAllOYaExit - used by GamespeakAllOYa states 
	void GamespeakAllOYaExit()
	{
		// Only hello, laugh, whistles, AllOYa and angry speak on Exit, so the word is heard when
		// the animation ends; follow me and wait speak on Enter instead. Angry posts to Ear2 only
		// and sends no EventEar event.
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeAllOYa, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeAllOYa, transform);
		}
	}
	
	// GamespeakAllOYaCrouchEnter - used by GamespeakAllOYaCrouch states 
	void GamespeakAllOYACrouchEnter()
	{
		m_bCrouching				= 	true;
		m_eState					=	Character.States.GamespeakCrouch;
		SetAnimatorFlag(AnimatorFlag.tAllOYaCrouch,true);
	}

	// GamespeakAllOYaCrouchExecute - used by GamespeakAllOYaCrouch states 
	void GamespeakAllOYaCrouchExecute()
	{
		// Transition back to crouch after complete
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState  && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}
	
	// GamespeakAllOYaCrouchExit - used by GamespeakAllOYaCrouch states 
	void GamespeakAllOYaCrouchExit()
	{
		// Crouch is cleared before speaking, so the crouched gamespeak state reads as not
		// crouching from here on.
		m_bCrouching		= 	false;
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeAllOYa, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeAllOYa, transform);
		}
	}
	
	// GamespeakAngryEnter - used by GamespeakAngry states 
	void GamespeakAngryEnter()
	{
		m_eState = Character.States.Gamespeak;
		SetAnimatorFlag(AnimatorFlag.tAngry,true);
	}
	
	// GamespeakAngryExecute - used by GamespeakAngry states 
	void GamespeakAngryExecute()
	{
		// Transition back to idle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}

	// GamespeakAngryExit - used by GamespeakAngry states 
	void GamespeakAngryExit()
	{
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeAngry, transform);
		}
	}
	
	// GamespeakAngryCrouchEnter - used by GamespeakAngryCrouch states 
	void GamespeakAngryCrouchEnter()
	{
		m_bCrouching				=	true;
		m_eState					=	Character.States.GamespeakCrouch;
		SetAnimatorFlag(AnimatorFlag.tAngryCrouch,true);
	}
	
	// GamespeakAngryCrouchExecute - used by GamespeakAngryCrouch states 
	void GamespeakAngryCrouchExecute()
	{
		// Transition back to crouch after complete
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState  && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}

	// GamespeakAngryCrouchExit - used by GamespeakAngryCrouch states 
	void GamespeakAngryCrouchExit()
	{
		m_bCrouching		= 	false;
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeAngry, transform);
		}
	}

	// GamespeakCrouchEnter - used by GamespeakCrouch states 
	void GamespeakCrouchEnter()
	{
		m_bCrouching				=	true;
		// Clears any pending animator trigger before one of the crouched gamespeak states below
		// sets its own.
		SetAnimatorFlag(AnimatorFlag.None,true);

		if (m_eGamespeakAction != null)
		{
			// m_eGamespeakAction is nullable; the cast is safe only inside this null check. Any
			// action without a crouched variant falls back to the plain crouched state.
			switch ((Character.States)m_eGamespeakAction)
			{
			case Character.States.GamespeakHello: 		SetState(JAWStateMachine.SMStates.AbeGamespeakHelloCrouch);	break;
			case Character.States.GamespeakFollowMe: 	SetState(JAWStateMachine.SMStates.AbeGamespeakFollowMeCrouch);	break;
			case Character.States.GamespeakWait: 		SetState(JAWStateMachine.SMStates.AbeGamespeakWaitCrouch);	break;
			case Character.States.GamespeakAngry: 		SetState(JAWStateMachine.SMStates.AbeGamespeakAngryCrouch);	break;
			case Character.States.GamespeakLaugh: 		SetState(JAWStateMachine.SMStates.AbeGamespeakLaughCrouch);	break;
			case Character.States.GamespeakFart: 		SetState(JAWStateMachine.SMStates.AbeGamespeakFartCrouch);	break;
			case Character.States.GamespeakFartPuzzle: 	SetState(JAWStateMachine.SMStates.AbeGamespeakFartPuzzleCrouch);	break;
			case Character.States.GamespeakWhistle1: 	SetState(JAWStateMachine.SMStates.AbeGamespeakWhistle1Crouch);	break;
			case Character.States.GamespeakWhistle2: 	SetState(JAWStateMachine.SMStates.AbeGamespeakWhistle2Crouch);	break;
			case Character.States.GamespeakAllOYa: 		SetState(JAWStateMachine.SMStates.AbeGamespeakAllOYaCrouch);	break;
			default:									SetState(JAWStateMachine.SMStates.AbeCrouched);	break;
			}
		}
		else
		{
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}

	// GamespeakCrouchExecute - used by GamespeakCrouch states 
	void GamespeakCrouchExecute()
	{
	}
	
	// GamespeakCrouchExit - used by GamespeakCrouch states 
	void GamespeakCrouchExit()
	{
		m_bCrouching		= 	false;
	}

	// GamespeakFartEnter - used by GamespeakFart states 
	void GamespeakFartEnter()
	{
		m_eState = Character.States.Gamespeak;
		SetAnimatorFlag(AnimatorFlag.tFart,true);
		
		CreateMudokonFarticles(string.Empty);
	}
	
	// GamespeakFartExecute - used by GamespeakFart states 
	void GamespeakFartExecute()
	{
		// The fart animation hands off into the laugh state, and the word is posted only once that
		// state is reached and no blend is running, not when the state is entered.
		if (m_cCurrentStateInfo.nameHash == m_nLaughState && !m_cAnimator.IsInTransition(0) )
		{	
			// Execute runs every frame while the laugh state plays, so this flag limits the fart
			// message to one post per state entry; the Exit handler clears it for the next fart.
			if ( !m_bFartMessageSent )
			{
				if(IsActiveInGameplay())
				{
					Speak();
					Ear2.GetInstance().PostWord(Ear2.Word.AbeFart, transform);
					EventEar.GetInstance().PostEvent(EventEar.Event.AbeFart, transform);
				}
				m_bFartMessageSent = true;
			}
		}
		else if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}

	// GamespeakFartExit - used by GamespeakFart states 
	void GamespeakFartExit()
	{
		m_bFartMessageSent = false;
	}
	
	// GamespeakFartCrouchEnter - used by GamespeakFartCrouch states 
	void GamespeakFartCrouchEnter()
	{
		m_bCrouching				=	true;
		m_eState					=	Character.States.GamespeakCrouch;
		
		SetAnimatorFlag(AnimatorFlag.tFartCrouch,true);
		
		CreateMudokonFarticles(string.Empty);
	}
	
	// GamespeakFartCrouchExecute - used by GamespeakFartCrouch states 
	void GamespeakFartCrouchExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nLaughCrouchState  && !m_cAnimator.IsInTransition(0) )
		{	
			if ( !m_bFartMessageSent )
			{
				if(IsActiveInGameplay())
				{
					Speak();
					Ear2.GetInstance().PostWord(Ear2.Word.AbeFart, transform);
					EventEar.GetInstance().PostEvent(EventEar.Event.AbeFart, transform);
					// Posts AbeFart to EventEar a second time in the same call, so listeners
					// registered there receive the crouched fart twice per fart.
					EventEar.GetInstance().PostEvent(EventEar.Event.AbeFart, transform);
				}
				m_bFartMessageSent = true;
			}
		}
		else if (m_cCurrentStateInfo.nameHash == m_nCrouchedState  && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}

	// GamespeakFartCrouchExit - used by GamespeakFartCrouch states 
	void GamespeakFartCrouchExit()
	{
		m_bCrouching		= 	false;
		m_bFartMessageSent = false;
	}
	
	// GamespeakFartPuzzleEnter - used by GamespeakFartPuzzle states 
	void GamespeakFartPuzzleEnter()
	{
		m_eState = Character.States.Gamespeak;
		SetAnimatorFlag(AnimatorFlag.tFartPuzzle,true);
		CreateMudokonFarticles(string.Empty);
	}
	
	// GamespeakFartPuzzleExecute - used by GamespeakFartPuzzle states 
	void GamespeakFartPuzzleExecute()
	{
		// Unlike the plain fart, the puzzle fart posts its word only when the idle state is
		// reached, in the same frame it leaves for AbeIdle.
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) && !m_bFartMessageSent )
		{	
			if(IsActiveInGameplay())
			{
				Speak();
				Ear2.GetInstance().PostWord(Ear2.Word.AbeFart, transform);
				EventEar.GetInstance().PostEvent(EventEar.Event.AbeFart, transform);
			}
			m_bFartMessageSent = true;
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}

	// GamespeakFartPuzzleExit - used by GamespeakFartPuzzle states 
	void GamespeakFartPuzzleExit()
	{
		m_bFartMessageSent = false;
	}

	// GamespeakFartPuzzleCrouchEnter - used by GamespeakFartPuzzleCrouch states 
	void GamespeakFartPuzzleCrouchEnter()
	{
		m_bCrouching				=	true;
		m_eState					=	Character.States.GamespeakCrouch;
		
		// This variant cross-fades straight to its animator state instead of setting an animator
		// flag, and spawns the particle itself rather than calling CreateMudokonFarticles.
		m_cAnimator.CrossFade(m_nFartPuzzleCrouchState,0.05f,0,0f);
		
		// Find returns null if the rig has no such child path, which would throw on the position
		// read below.
		Transform	cFartParticleSpawnPoint =	transform.Find("ROOT_NODE/abe_root/Pouch");
		Instantiate(Resources.Load("Particles/Character/Abe/Fart"),cFartParticleSpawnPoint.position, cFartParticleSpawnPoint.rotation);
	}
	
	// GamespeakFartPuzzleCrouchExecute - used by GamespeakFartPuzzleCrouch states 
	void GamespeakFartPuzzleCrouchExecute()
	{
		// Posts on reaching the crouched state and leaves in the same frame; the flag stops a
		// second post if this runs again before the state change takes effect.
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState  && !m_cAnimator.IsInTransition(0) && !m_bFartMessageSent )
		{	
			if(IsActiveInGameplay())
			{
				Speak();
				Ear2.GetInstance().PostWord(Ear2.Word.AbeFart, transform);
				EventEar.GetInstance().PostEvent(EventEar.Event.AbeFart, transform);
				// As in the plain crouched fart, EventEar receives AbeFart twice here while Ear2
				// receives the word once.
				EventEar.GetInstance().PostEvent(EventEar.Event.AbeFart, transform);
			}
			m_bFartMessageSent = true;
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}
	
	// GamespeakFartPuzzleCrouchExit - used by GamespeakFartPuzzleCrouch states 
	void GamespeakFartPuzzleCrouchExit()
	{
		m_bCrouching		= 	false;
		m_bFartMessageSent = false;
	}

	// GamespeakFollowMeEnter - used by GamespeakFollowMe states 
	void GamespeakFollowMeEnter()
	{
		m_eState = Character.States.Gamespeak;
		SetAnimatorFlag(AnimatorFlag.tFollowMe,true);
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeFollowMe, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeFollowMe, transform);
		}
	}
	
	// GamespeakFollowMeExecute - used by GamespeakFollowMe states 
	void GamespeakFollowMeExecute()
	{
		// Transition back to idle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}
	// GamespeakFollowMeExit - used by GamespeakFollowMe states 
	void GamespeakFollowMeExit()
	{
	}
	
	// GamespeakFollowMeCrouchEnter - used by GamespeakFollowMeCrouch states 
	void GamespeakFollowMeCrouchEnter()
	{
		m_bCrouching				=	true;
		m_eState					=	Character.States.GamespeakCrouch;
		SetAnimatorFlag(AnimatorFlag.tFollowMeCrouch,true);
	}
	
	// GamespeakFollowMeCrouchExecute - used by GamespeakFollowMeCrouch states 
	void GamespeakFollowMeCrouchExecute()
	{
		// Transition back to crouch after complete
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState  && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}

	// GamespeakFollowMeCrouchExit - used by GamespeakFollowMeCrouch states 
	void GamespeakFollowMeCrouchExit()
	{
		m_bCrouching		= 	false;
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeFollowMe, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeFollowMe, transform);
		}
	}

	// GamespeakHelloEnter - used by GamespeakHello states 
	void GamespeakHelloEnter()
	{
		m_eState = Character.States.Gamespeak;
		SetAnimatorFlag(AnimatorFlag.tHello,true);
	}
	
	// GamespeakHelloExecute - used by GamespeakHello states 
	void GamespeakHelloExecute()
	{
		// Transition back to idle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}

	// GamespeakHelloExit - used by GamespeakHello states 
	void GamespeakHelloExit()
	{
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeHello, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeHello, transform);
		}
	}
	
	// GamespeakHelloCrouchEnter - used by GamespeakHelloCrouch states 
	void GamespeakHelloCrouchEnter()
	{
		m_bCrouching				=	true;
		m_eState					=	Character.States.GamespeakCrouch;
		SetAnimatorFlag(AnimatorFlag.tHelloCrouch,true);

	}
	
	// GamespeakHelloCrouchExecute - used by GamespeakHelloCrouch states 
	void GamespeakHelloCrouchExecute()
	{
		// Transition back to crouch after complete
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState  && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}

	// GamespeakHelloCrouchExit - used by GamespeakHelloCrouch states 
	void GamespeakHelloCrouchExit()
	{
		m_bCrouching		= 	false;
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeHello, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeHello, transform);
		}

	}
	
	// GamespeakLaughEnter - used by GamespeakLaugh states 
	void GamespeakLaughEnter()
	{
		m_eState = Character.States.Gamespeak;
		SetAnimatorFlag(AnimatorFlag.tLaugh,true);
	}
	
	// GamespeakLaughExecute - used by GamespeakLaugh states 
	void GamespeakLaughExecute()
	{
		// Transition back to idle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}
	// GamespeakLaughExit - used by GamespeakLaugh states 
	void GamespeakLaughExit()
	{
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeLaugh, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeLaugh, transform);
		}
	}
	
	// GamespeakLaughCrouchEnter - used by GamespeakLaughCrouch states 
	void GamespeakLaughCrouchEnter()
	{
		m_bCrouching				=	true;
		m_eState					=	Character.States.GamespeakCrouch;
		SetAnimatorFlag(AnimatorFlag.tLaughCrouch,true);
	}
	
	// GamespeakLaughCrouchExecute - used by GamespeakLaughCrouch states 
	void GamespeakLaughCrouchExecute()
	{
		// Transition back to crouch after complete
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState  && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}

	// GamespeakLaughCrouchExit - used by GamespeakLaughCrouch states 
	void GamespeakLaughCrouchExit()
	{
		m_bCrouching		= 	false;
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeLaugh, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeLaugh, transform);
		}
	}


	// GamespeakWaitEnter - used by GamespeakWait states 
	void GamespeakWaitEnter()
	{
		m_eState = Character.States.Gamespeak;
		SetAnimatorFlag(AnimatorFlag.tWait,true);
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeWait, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeWait, transform);
		}
	}
	
	// GamespeakWaitExecute - used by GamespeakWait states 
	void GamespeakWaitExecute()
	{
		// Transition back to idle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}
	// GamespeakWaitExit - used by GamespeakWait states 
	void GamespeakWaitExit()
	{
	}
	
	// GamespeakWaitCrouchEnter - used by GamespeakWaitCrouch states 
	void GamespeakWaitCrouchEnter()
	{
		m_bCrouching				=	true;
		m_eState					=	Character.States.GamespeakCrouch;
		SetAnimatorFlag(AnimatorFlag.tWaitCrouch,true);
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeWait, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeWait, transform);
		}
	}
	
	// GamespeakWaitCrouchExecute - used by GamespeakWaitCrouch states 
	void GamespeakWaitCrouchExecute()
	{
		// Transition back to crouch after complete
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState  && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}

	// GamespeakWaitCrouchExit - used by GamespeakWaitCrouch states 
	void GamespeakWaitCrouchExit()
	{
		// Wait already spoke on Enter, so its crouched Exit only clears the crouch.
		m_bCrouching		= 	false;
	}
	
	// GamespeakWhistle1Enter - used by GamespeakWhistle1 states 
	void GamespeakWhistle1Enter()
	{
		m_eState = Character.States.Gamespeak;
		SetAnimatorFlag(AnimatorFlag.tWhistle1,true);
	}
	
	// GamespeakWhistle1Execute - used by GamespeakWhistle1 states 
	void GamespeakWhistle1Execute()
	{
		// Transition back to idle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}
	
	// GamespeakWhistle1Exit - used by GamespeakWhistle1 states 
	void GamespeakWhistle1Exit()
	{
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeWhistle1, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeWhistle1, transform);
		}
	}
	
	// GamespeakWhistle1CrouchEnter - used by GamespeakWhistle1Crouch states 
	void GamespeakWhistle1CrouchEnter()
	{
		m_bCrouching				=	true;
		m_eState					=	Character.States.GamespeakCrouch;
		SetAnimatorFlag(AnimatorFlag.tWhistle1Crouch,true);
	}
	
	// GamespeakWhistle1CrouchExecute - used by GamespeakWhistle1Crouch states 
	void GamespeakWhistle1CrouchExecute()
	{
		// Transition back to crouch after complete
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState  && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}
	// GamespeakWhistle1CrouchExit - used by GamespeakWhistle1Crouch states 
	void GamespeakWhistle1CrouchExit()
	{
		m_bCrouching		= 	false;
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeWhistle1, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeWhistle1, transform);
		}
	}
	
	// GamespeakWhistle2Enter - used by GamespeakWhistle2 states 
	void GamespeakWhistle2Enter()
	{
		m_eState = Character.States.Gamespeak;
		SetAnimatorFlag(AnimatorFlag.tWhistle2,true);
	}
	
	// GamespeakWhistle2Execute - used by GamespeakWhistle2 states 
	void GamespeakWhistle2Execute()
	{
		// Transition back to iddle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
	}
		
	// GamespeakWhistle2Exit - used by GamespeakWhistle2 states 
	void GamespeakWhistle2Exit()
	{
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeWhistle2, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeWhistle2, transform);
		}
	}
	
	// GamespeakWhistle2CrouchEnter - used by GamespeakWhistle2Crouch states 
	void GamespeakWhistle2CrouchEnter()
	{
		m_bCrouching				=	true;
		m_eState					=	Character.States.GamespeakCrouch;
		SetAnimatorFlag(AnimatorFlag.tWhistle2Crouch,true);
	}
	
	// GamespeakWhistle2CrouchExecute - used by GamespeakWhistle2Crouch states 
	void GamespeakWhistle2CrouchExecute()
	{
		// Transition back to crouch after complete
		if (m_cCurrentStateInfo.nameHash == m_nCrouchedState  && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeCrouched);
		}
	}

	// GamespeakWhistle2CrouchExit - used by GamespeakWhistle2Crouch states 
	void GamespeakWhistle2CrouchExit()
	{
		m_bCrouching		= 	false;
		if(IsActiveInGameplay())
		{
			Speak();
			Ear2.GetInstance().PostWord(Ear2.Word.AbeWhistle2, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeWhistle2, transform);
		}
	}

	// Possession
	// --------------------------------------------
	
	// PossessionEnter - used by Possession states 
	void PossessionEnter()
	{
		m_eState = Character.States.Possession;
		SetAnimatorFlag(AnimatorFlag.None,true);
		// Any running ring is ended before chanting starts.
		m_birdRingControl.EndRing();
		AkSoundEngine.PostEvent("Play_Abe_Possess", gameObject);
		AkSoundEngine.PostEvent("Set_Voice_Volume_abe_chant", gameObject);
		
		m_bIsChanting 										= 	true;
	}

	// PossessionExecute - used by Possession states 
	void PossessionExecute()
	{
	}
	
	// PossessionExit - used by Possession states 
	void PossessionExit()
	{		
		// Called while m_bIsChanting is still true, so the check still sees the chant that is
		// ending; the flag is cleared only afterwards.
		CheckIfChantingEnded();
		
		m_bIsChanting		=	false;
	}	
	
	// PossessionChimeBellEnter - used by PossessionChimeBell states 
	void PossessionChimeBellEnter()
	{
		m_eState = Character.States.Possession;
		SetAnimatorFlag(AnimatorFlag.None,true);
		m_birdRingControl.EndRing();
		AkSoundEngine.PostEvent("Play_Abe_Possess", gameObject);
		AkSoundEngine.PostEvent("Set_Voice_Volume_abe_chant", gameObject);
		
		m_bIsChanting 										= 	true;	
	}
	
	// PossessionChimeBellExecute - used by PossessionChimeBell states 
	void PossessionChimeBellExecute()
	{
		// Chant words are posted every frame the button is held, so listeners get a steady stream
		// rather than one message.
		if ( InputManager.Chant () && IsActiveInGameplay() )
		{
			// Only do this while the player holds down the button
			Ear2.GetInstance().PostWord(Ear2.Word.AbeChant, transform);
			EventEar.GetInstance().PostEvent(EventEar.Event.AbeChanting, transform);
		}
	}
	
	// PossessionChimeBellExit - used by PossessionChimeBell states 
	void PossessionChimeBellExit()
	{		
		CheckIfChantingEnded();
		
		m_bIsChanting		=	false;
	}
	
	// Lever
	
	// LeverLeftEnter - used by LeverLeft states 
	void LeverLeftEnter()
	{
		m_eState = Character.States.Lever;	
		Animator.CrossFade(m_nLeverLeftState,0f,0,0f );
		
		// The left lever state calls PulledRightAbe, and the right lever state calls
		// PulledLeftAbe; keep the pairing as it is if the states are renamed.
		m_cLever.PulledRightAbe();

		// Set the match target
		m_vecMatchTargetHandPosition	=	((Lever)m_cLever.GetComponent("Lever")).m_cAbeLeftIK.position;
		EventEar.GetInstance().PostEvent(EventEar.Event.LeverPulled, transform);
	}
	
	// LeverLeftExecute - used by LeverLeft states 
	void LeverLeftExecute()
	{
		// Returns early while a blend runs, so neither the idle check nor hand matching happens
		// mid-transition.
		if(m_cAnimator.IsInTransition(0))
		{
			return;
		}
		// Transition back to idle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
		// Match the hand to the handle.
		else if(m_cCurrentStateInfo.nameHash == m_nLeverLeftState)
		{
			// The mask weights X and Z only, so the hand slides along the ground plane and keeps
			// the animation's height; the match covers the first 30% of the clip, 0.0 to 0.3
			// normalized time.
			Animator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.RightHand, new MatchTargetWeightMask(new Vector3(1.0f,0.0f,1.0f),0.0f), 0.0f, 0.3f );
		}
	}
	
	// LeverLeftExit - used by LeverLeft states 
	void LeverLeftExit()
	{
		// Stops any unfinished match without snapping to the target, so leaving early does not
		// teleport the hand.
		m_cAnimator.InterruptMatchTarget(false);
		// Leaving the lever also posts a suspicious noise, on top of the LeverPulled event posted
		// at Enter.
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise,transform);
		m_bUsingLever		=	false;
	}
	
	// LeverRightEnter - used by LeverRight states 
	void LeverRightEnter()
	{
		m_eState = Character.States.Lever;
		Animator.CrossFade(m_nLeverRightState,0f,0,0f );
		
		m_cLever.PulledLeftAbe();
		
		// Set the match target
		m_vecMatchTargetHandPosition	=	((Lever)m_cLever.GetComponent("Lever")).m_cAbeRightIK.position;
		EventEar.GetInstance().PostEvent(EventEar.Event.LeverPulled, transform);
	}
	
	// LeverRightExecute - used by LeverRight states 
	void LeverRightExecute()
	{
		if(m_cAnimator.IsInTransition(0))
		{
			return;
		}
	
		// Transition back to idle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState)
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
		// Match the hand to the handle.
		else if (m_cCurrentStateInfo.nameHash == m_nLeverRightState)
		{
			Animator.MatchTarget(MatchTargetHandPosition, Quaternion.identity, AvatarTarget.LeftHand, new MatchTargetWeightMask(new Vector3(1.0f,0.0f,1.0f),0.0f), 0.0f, 0.3f );
		}
	}
	
	// LeverRightExit - used by LeverRight states 
	void LeverRightExit()
	{
		m_cAnimator.InterruptMatchTarget(false);
		EventEar.GetInstance().PostEvent(EventEar.Event.SuspiciousNoise,transform);
		m_bUsingLever		=	false;
	}

	// CrouchedTurnToActionEnter - used by CrouchedTurnToAction states 
	void CrouchedTurnToActionEnter()
	{
		m_eState = Character.States.CrouchedTurn;
		SetAnimatorFlag(AnimatorFlag.tCrouchedTurn,true);
		// Lets the body rotate while off the spline; Exit turns this off again, so every path out
		// of the turn must go through Exit.
		SmartSplineController.RotatingOffSpline	=	true;
		m_bCrouching		= 	true;
	}
	
	// CrouchedTurnToActionExecute - used by CrouchedTurnToAction states 
	void CrouchedTurnToActionExecute()
	{
		// Getting out of a crouch turn can be affected by a lot of corner cases.
		// Simply, check if the state that needs to be transitioned to is the current crouch state.
		// If it is, we just need to set ourselves to an idle.  It will then take us out of crouch
		// and transition to the correct state.  If it's not, we need to process the exit.
		if( !m_cAnimator.GetBool(AnimatorFlag.tCrouchedTurn.ToString()) )
		{
			if (m_cAnimator.IsInTransition(0) )
			{
				return;
			}

			// Setting idle here is what pulls the animator out of crouch on the way to the queued
			// or following state.
			SetAnimatorFlag(AnimatorFlag.tIdle, true);
	
			if(m_cCurrentStateInfo.nameHash == m_nCrouchedState )
			{
				if(StatesAreQueued)
				{
					NextState();
				}
				else
				{
					// With no queued state, the machine is reset to crouched before the exit is
					// processed, so the exit starts from a known state.
					ReInitStateMachine(JAWStateMachine.SMStates.AbeCrouched);
					ProcessExitState();
				}
			}
		}
	}
	
	// CrouchedTurnToActionExit - used by CrouchedTurnToAction states 
	void CrouchedTurnToActionExit()
	{
		SmartSplineController.RotatingOffSpline	=	false;
		m_bCrouching		= 	false;
	}

	// DismountEnter - used by Dismount states 
	void DismountEnter()
	{
		m_eState = Character.States.Dismount;
		
		// The dismount side follows m_cAbeElum's facing, not Abe's own, and this reads m_cAbeElum
		// without the null check that Execute uses.
		if(m_cAbeElum.FacingRight)
		{
			SetAnimatorFlag(AnimatorFlag.tDismountRight,true);
		}
		else
		{
			SetAnimatorFlag(AnimatorFlag.tDismountLeft,true);
		}
		
		// Turn off the spline
		SmartSplineController.PositioningOffSpline	=	true;
		
		// Clear the match target, if it's set.
		m_vecMatchTargetRootPosition					=	null;
	}
	
	// DismountExecute - used by Dismount states 
	void DismountExecute()
	{
		if(m_cAbeElum != null)
		{
			// Locks Abe's clip time to the mount's, so both dismount animations stay in step frame
			// by frame.
			Animator.ForceStateNormalizedTime(m_cAbeElum.Animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
		}
		
		// Transition back to idle after complete
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
		{	
			SetState(JAWStateMachine.SMStates.AbeIdle);
		}
		// Match the position root to the target, if set.
		if( m_vecMatchTargetRootPosition != null )
		{			
			// Root matching runs from 62% to 99% of the clip on all three axes.
			Animator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root, 
								 new MatchTargetWeightMask(Vector3.one, 0.0f), 
								 0.62f, 0.99f); // Values that seem to be correct for this animation.
		}
	}
	
	// DismountExit - used by Dismount states 
	void DismountExit()
	{
		SmartSplineController.PositioningOffSpline	=	false;
		
		Animator.InterruptMatchTarget(false);
	}

	void EmptyEnter()
	{
	}

	void EmptyExecute()
	{

	}

	void EmptyExit()
	{

	}
	
	// ExplosionFallBackwardEnter - used by ExplosionFallBackward states 
	void ExplosionFallBackwardEnter()
	{
		m_eState = Character.States.ExplosionFall;
		SetAnimatorFlag(AnimatorFlag.tExplosionBackward,true);
		
		ClearProjectile();
		HidePickupAmmoCounter();
		
		m_bKnockedOver = true;
		DoExplosionFallOverVibration();
		
	}
	
	// ExplosionFallBackwardExecute - used by ExplosionFallBackward states 
	void ExplosionFallBackwardExecute()
	{
		if( HitWall() )
		{
			SetState(JAWStateMachine.SMStates.AbeHitWall);
		}
		// Transition to explode idle when fall complete
		else if (Animator.GetBool( AnimatorFlag.tExplosionBackward.ToString() ) == false )
		{
			if( m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0) )
			{
				SetState(JAWStateMachine.SMStates.AbeIdle);
			}
		}
	}

	// ExplosionFallBackwardExit - used by ExplosionFallBackward states 
	void ExplosionFallBackwardExit()
	{
		m_bKnockedOver = false;
	}
	
	// ExplosionFallForwardEnter - used by ExplosionFallForward states 
	void ExplosionFallForwardEnter()
	{
		m_eState = Character.States.ExplosionFall;
		SetAnimatorFlag(AnimatorFlag.tExplosionForward,true);
		
		ClearProjectile();
		HidePickupAmmoCounter();
		
		m_bKnockedOver = true;
		DoExplosionFallOverVibration();

	}
	
	// ExplosionFallForwardExecute - used by ExplosionFallForward states 
	void ExplosionFallForwardExecute()
	{
		if( HitWall() )
		{
			SetState(JAWStateMachine.SMStates.AbeHitWall);
		}
		// Transition to idle when fall complete
		else if (Animator.GetBool( AnimatorFlag.tExplosionForward.ToString() ) == false )
		{
			// The second comparison repeats the first, so only the idle state hash ends the
			// forward fall here.
			if ((m_cCurrentStateInfo.nameHash == m_nIdleState ||
				m_cCurrentStateInfo.nameHash == m_nIdleState)  && 
				!m_cAnimator.IsInTransition(0) )
			{
				SetState(JAWStateMachine.SMStates.AbeIdle);
			}
		}
	}
	
	// ExplosionFallForwardExit - used by ExplosionFallForward states 
	void ExplosionFallForwardExit()
	{
		m_bKnockedOver = false;
	}

	// Hatch
	// --------------------------------------------
	
	// HatchLeftEnter - used by HatchLeft states 
	void HatchLeftEnter()
	{
		// Check for hatch here because transitions on the same frame will cause this to happen
		if(m_cHatch == null)
		{
			ReInitStateMachine(JAWStateMachine.SMStates.AbeIdle);
			return;
		}
		
		m_bUsingHatch = true;
		m_eState = Character.States.Hatch;
		SetAnimatorFlag(AnimatorFlag.tHatchLeft,true);

		m_cHatch.Open();
		
		// Gravity stays off for the whole hatch state so the animation can move the root through
		// the opening; Exit turns it back on.
		GravityEnabled									=	false;
		
		// Set up IK
		m_cIKGoalLeftHand 								= 	m_cHatch.m_cHatchIK;
		m_cIKGoalRightHand 								= 	m_cHatch.m_cHatchIK;
		
		m_bIKPositionLeftHandEnabled					=	true;
		m_bIKPositionRightHandEnabled					=	true;
	
		// The IK timing values are passed straight through; their meaning lies inside EnableIK.
		EnableIK(0.24f,0.51f,m_nHatchLeftState,0f,0.62f);
		
		// Set the match target
		m_vecMatchTargetRootPosition = m_cHatch.m_cHatchTarget.position;
	}
	
	// HatchLeftExecute - used by HatchLeft states 
	void HatchLeftExecute()
	{
		if(m_cCurrentStateInfo.nameHash == m_nHatchLeftState && !m_cAnimator.IsInTransition(0))
		{	
			// Once normalized time reaches 1.0 the clip has played through, and from then on
			// AbeEnteredHatch is called on every frame this still runs.
			if(m_cCurrentStateInfo.normalizedTime >= 1.0f)
			{
				m_cHatch.AbeEnteredHatch();
			}
		
			// Get Abe into the middle of the hatch
			Animator.MatchTarget(m_cHatch.m_cLeftMarker.position, Quaternion.identity, AvatarTarget.Root, 
			                     new MatchTargetWeightMask(new Vector3(1.0f,0.0f,1.0f),0.0f), 0f, 0.25f);
			
			// Match the target.
			Animator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root,
			                     new MatchTargetWeightMask(new Vector3(1.0f,0.0f,1.0f),0.0f), 0.74f, 0.81f );
			
		}
		// IK is updated every frame, even during blends, so the hands track the hatch handle while
		// the state changes.
		UpdateIK();
	}
	
	// HatchLeftExit - used by HatchLeft states 
	void HatchLeftExit()
	{
		ResetIK();
		
		GravityEnabled			=	true;
		
		m_bUsingHatch = false;

	}
	
	// HatchRightEnter - used by HatchRight states 
	void HatchRightEnter()
	{
		// Check for hatch here because transitions on the same frame will cause this to happen
		if(m_cHatch == null)
		{
			ReInitStateMachine(JAWStateMachine.SMStates.AbeIdle);
			return;
		}

		m_bUsingHatch = true;
		m_eState = Character.States.Hatch;
		SetAnimatorFlag(AnimatorFlag.tHatchRight,true);

		m_cHatch.Open();

        GravityEnabled									=	false;

		// Set up IK
		m_cIKGoalLeftHand 								= 	m_cHatch.m_cHatchIK; 
		m_cIKGoalRightHand 								= 	m_cHatch.m_cHatchIK;
		
		m_bIKPositionLeftHandEnabled					=	true;
		m_bIKPositionRightHandEnabled					=	true;
		
		EnableIK(0.24f,0.51f,m_nHatchRightState,0f,0.62f);
		
		// Set the match target
		m_vecMatchTargetRootPosition = m_cHatch.m_cHatchTarget.position;
	}

	// HatchRightExecute - used by HatchRight states 
	void HatchRightExecute()
	{
		if(m_cCurrentStateInfo.nameHash == m_nHatchRightState  && !m_cAnimator.IsInTransition(0))
		{	
			if(m_cCurrentStateInfo.normalizedTime >= 1.0f)
			{
				m_cHatch.AbeEnteredHatch();
			}

			// Get Abe into the middle of the hatch
			Animator.MatchTarget(m_cHatch.m_cRightMarker.position, Quaternion.identity, AvatarTarget.Root, 
			                     new MatchTargetWeightMask(new Vector3(1.0f,0.0f,1.0f),0.0f), 0f, 0.25f );
			
			// Match the target.
			Animator.MatchTarget(MatchTargetRootPosition, Quaternion.identity, AvatarTarget.Root,
			                     new MatchTargetWeightMask(new Vector3(1.0f,0.0f,1.0f),0.0f), 0.74f, 0.81f );
			
		}
		UpdateIK();
	}
	
	// HatchRightExit - used by HatchRight states 
	void HatchRightExit()
	{
		ResetIK();
		
		GravityEnabled			=	true;
		
		m_bUsingHatch = false;
	}
	
	// MountEnter - used by Mount states
	void MountEnter()
	{
		m_eState = Character.States.Mount;
		
		// Uses Abe's own facing here, while dismounting uses the mount's facing.
		if(FacingRight)
		{
			SetAnimatorFlag(AnimatorFlag.tMountRight,true);
		}
		else
		{
			SetAnimatorFlag(AnimatorFlag.tMountLeft,true);
		}

		// Set the match target
		var position = m_cElum.m_cMountPointController.Position;
		// Keeps Abe's current height so the root match moves him only horizontally toward the
		// mount point.
		position.y = transform.position.y;
		m_vecMatchTargetRootPosition	=	position;
	}
}

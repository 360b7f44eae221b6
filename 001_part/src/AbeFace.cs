/*
 * Drives the animated Abe face on the main menu as a state machine built on JAWStateDriven, where
 * each state is a trio of enter, execute and exit callbacks handed to SetState. Public Say and
 * Climb methods pick a state; its Enter records m_eState and raises one Animator trigger through
 * SetAnimatorFlag. Most Execute callbacks poll the Animator and return to Idle once the base idle
 * animation is reached outside a transition. Exits of ClimbIn, ClimbOut, Hello, FollowMe and
 * Goodbye report back to m_mainMenu. Update counts down two delayed-speech timers, and in Idle on
 * the gamespeak menu, player input chooses the next state.
 */
using UnityEngine;

public class AbeFace : JAWStateDriven
{
#region REFERENCES

	/// <summary>
	/// Receives completion callbacks from several exit handlers and starts the follow-me sequence
	/// from Idle, so it must be assigned before any of those states runs.
	/// </summary>
	public MainMenuController m_mainMenu;
	/// <summary>
	/// When false, IdleExecute ignores gamespeak and chant input, so the face only changes state
	/// through the public methods.
	/// </summary>
	public bool m_menuIsGamespeak;

#endregion

#region ABE_FACE_STATES

	public enum abeFaceStates
	{
		// Always
		IdleOffScreen,
		Idle,
		Chant,

		// Manual
		Hello,
		FollowMe,
		Wait,
		Angry,
		Whistle1,
		Whistle2,
		Fart,
		Laugh,
		AllOYa,
		OK,

		// Kanji
		ClimbIn,
		ClimbOut,
		Goodbye,
	};

	/// <summary>
	/// Written by every Enter callback, so it always names the state whose callbacks are active.
	/// </summary>
	public abeFaceStates m_eState;

//--- Animator hash tags

	private static int m_nIdleState = Animator.StringToHash("Base Layer.Abe Face Idle");

	/// <summary>
	/// Full-path hashes of the clips in the Confirm layer, which OKEnter chooses among by trigger.
	/// </summary>
	private static int m_nConfirmOKState = Animator.StringToHash("Confirm.Abe Face OK");
	private static int m_nConfirmYepState = Animator.StringToHash("Confirm.Abe Face Yep");
	private static int m_nConfirmHereWeGoState = Animator.StringToHash("Confirm.Abe Face HereWeGo");
	private static int m_nConfirmMmhmm1State = Animator.StringToHash("Confirm.Abe Face Mmhmm1");
	private static int m_nConfirmMmhmm2State = Animator.StringToHash("Confirm.Abe Face Mmhmm2");
	private static int m_nConfirmUhhuhState = Animator.StringToHash("Confirm.Abe Face Uhhuh");

	// AnimatorFlags must be synchronized with those in Assets\Art\Animation\MainMenus\AbeFace\AbeFace.controller
	private enum AnimatorFlag
	{
		None,

		tIdle,
		tChant,

		tHello,
		tAngry,
		tFart,
		tFollowMe,
		tLaugh,
		tWait,
		tWhistle1,
		tWhistle2,
		tAlloya,

		tOK,
		tYep,
		tMmhmm1,
		tMmhmm2,
		tHereWeGo,
		tUhhuh,

		tClimbIn,
		tClimbInQuick,
		tClimbOut,
		tGoodbye,

		NumItems,
	}

	/// <summary>
	/// Holds every flag name except None and NumItems, which is why the length is NumItems - 1:
	/// NumItems is 22, so the table holds 21 names.
	/// </summary>
	string[] m_astrAnimatorFlags = new string[ (int)AnimatorFlag.NumItems - 1 ];

#endregion

#region GENERAL

	/// <summary>
	/// The name table is filled before base.Awake and Init, so it is ready before any state
	/// callback can call SetAnimatorFlag.
	/// </summary>
	void Awake()
	{
		int iEntry = 0;
		foreach (string strName in System.Enum.GetNames(typeof(AnimatorFlag)))
		{
			// Skipping the two sentinel names keeps the written count at exactly the array length;
			// writing either one would index past the end.
			if (strName != AnimatorFlag.None.ToString() && strName != AnimatorFlag.NumItems.ToString())
			{
				m_astrAnimatorFlags[iEntry] = strName;
				iEntry++;
			}
		}

		base.Awake();

		// Starts the machine in IdleOffScreen, which only clears the Animator flags and waits for
		// ClimbIn.
		Init(IdleOffScreenEnter, IdleOffScreenExecute, IdleOffScreenExit);
	}

	void Update()
	{
		// Each timer counts down only while positive; for example 0.5 at 0.02 seconds per frame
		// fires on the 25th frame, and the Say call then zeroes both timers.
		if (m_fFollowMeDelayed > 0)
		{
			m_fFollowMeDelayed -= Time.deltaTime;
			if (m_fFollowMeDelayed <= 0)
				SayFollowMe();
		}

		if (m_fOkDelayed > 0)
		{
			m_fOkDelayed -= Time.deltaTime;
			if (m_fOkDelayed <= 0)
				SayOK();
		}

		// Timers run first, so a delayed request that fires this frame gets its new state's
		// execute step in the same base update.
		base.Update();
	}

	/// <summary>
	/// Drops every named parameter to false so that a trigger left from an earlier request cannot
	/// carry over into the next one.
	/// </summary>
	void ClearAnimatorFlags()
	{
		for (int i=0; i < m_astrAnimatorFlags.Length; i++)
		{
			m_cAnimator.SetBool(m_astrAnimatorFlags[i], false);
		}
	}

	/// <summary>
	/// Only the requested flag stays raised; passing None just clears everything, which
	/// IdleOffScreenEnter uses to stop all face animation requests.
	/// </summary>
	void SetAnimatorFlag(AnimatorFlag eAnimatorFlag)
	{
		ClearAnimatorFlags();
		if (eAnimatorFlag != AnimatorFlag.None)
			m_cAnimator.SetTrigger(eAnimatorFlag.ToString());
	}

	/// <summary>
	/// Raises a trigger without clearing others, so any flag already set stays set alongside it.
	/// </summary>
	void SetAnimatorFlagNoClear(AnimatorFlag eAnimatorFlag)
	{
		m_cAnimator.SetTrigger(eAnimatorFlag.ToString());
	}

#endregion

#region EXTERNAL_FUNCTIONS

	/// <summary>
	/// Read by ClimbInEnter to choose between the normal and quick climb-in triggers.
	/// </summary>
	private bool m_bClimbInQuick;
	private float m_fFollowMeDelayed=0, m_fOkDelayed=0;

	/// <summary>
	/// The quick flag is stored before SetState because ClimbInEnter reads it. Like every immediate
	/// request, this also cancels any pending delayed speech.
	/// </summary>
	public void ClimbIn(bool bQuick=false)
	{
		m_bClimbInQuick = bQuick;
		SetState(ClimbInEnter, ClimbInExecute, ClimbInExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void ClimbOut()
	{
		SetState(ClimbOutEnter, ClimbOutExecute, ClimbOutExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void SayHello()
	{
		SetState(HelloEnter, HelloExecute, HelloExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void SayFollowMe()
	{
		SetState(FollowMeEnter, FollowMeExecute, FollowMeExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void SayWait()
	{
		SetState(WaitEnter, WaitExecute, WaitExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void SayAlloya()
	{
		SetState(AllOYaEnter, AllOYaExecute, AllOYaExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void SayWhistle1()
	{
		SetState(Whistle1Enter, Whistle1Execute, Whistle1Exit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void SayFart()
	{
		SetState(FartEnter, FartExecute, FartExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void SayWhistle2()
	{
		SetState(Whistle2Enter, Whistle2Execute, Whistle2Exit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void SayLaugh()
	{
		SetState(LaughEnter, LaughExecute, LaughExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void SayChant()
	{
		SetState(ChantEnter, ChantExecute, ChantExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	public void SayOK()
	{
		SetState(OKEnter, OKExecute, OKExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

	/// <summary>
	/// Only one delayed request can be pending: setting this one cancels a pending OK. A time of
	/// zero or less never counts down, so nothing is said.
	/// </summary>
	public void SayFollowMeDelayed(float fTime)
	{
		m_fFollowMeDelayed = fTime;
		m_fOkDelayed = 0;
	}
	
	/// <summary>
	/// Mirror of SayFollowMeDelayed; a pending follow-me is cancelled. When the timer runs out,
	/// Update calls SayOK.
	/// </summary>
	public void SayOKDelayed(float fTime)
	{
		m_fOkDelayed = fTime;
		m_fFollowMeDelayed = 0;
	}
	
	public void SayGoodbye()
	{
		SetState(GoodbyeEnter, GoodbyeExecute, GoodbyeExit);
		m_fFollowMeDelayed = 0;
		m_fOkDelayed = 0;
	}

#endregion

#region INTERNAL_STATES

//----IDLE_OFF_SCREEN

	void IdleOffScreenEnter()
	{
		m_eState = abeFaceStates.IdleOffScreen;
		SetAnimatorFlag(AnimatorFlag.None);
	}

	void IdleOffScreenExecute()
	{
	}

	void IdleOffScreenExit()
	{
	}

//----CLIMB_IN

	void ClimbInEnter()
	{
		m_eState = abeFaceStates.ClimbIn;
		// Both triggers lead back to the base idle state, which ClimbInExecute waits for.
		if (m_bClimbInQuick)
			SetAnimatorFlag(AnimatorFlag.tClimbInQuick);
		else
			SetAnimatorFlag(AnimatorFlag.tClimbIn);
	}

	void ClimbInExecute()
	{
		// Waiting until the transition has also finished keeps Idle from re-triggering tIdle while
		// the climb-in is still blending out.
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void ClimbInExit()
	{
		// Runs on any exit, so the menu is told the climb-in ended even if another request
		// interrupts it before idle is reached.
		m_mainMenu.FinishClimbIn();
	}

//----CLIMB_OUT

	void ClimbOutEnter()
	{
		m_eState = abeFaceStates.ClimbOut;
		SetAnimatorFlag(AnimatorFlag.tClimbOut);
	}

	void ClimbOutExecute()
	{
		// A normalizedTime above 1 means the current clip has played through once. The looping
		// idle state and any blend out of it are skipped, since idle already counts past 1. The
		// state change and the FinishClimbOut report wait for that.
		AnimatorStateInfo cInfo = m_cAnimator.GetCurrentAnimatorStateInfo ( 0 );
		if (cInfo.nameHash != m_nIdleState && !m_cAnimator.IsInTransition(0) && cInfo.normalizedTime > 1f)
			SetState(IdleOffScreenEnter, IdleOffScreenExecute, IdleOffScreenExit);
	}

	void ClimbOutExit()
	{
		// Reached once the clip has played through, or sooner if another request replaces
		// ClimbOut.
		m_mainMenu.FinishClimbOut();
	}

//----IDLE

	void IdleEnter()
	{
		m_eState = abeFaceStates.Idle;
		SetAnimatorFlag(AnimatorFlag.tIdle);
	}

	void IdleExecute()
	{
		// If not in Idle state play some animations
		if (m_cAnimator.IsInTransition(0))
			return;

		if (m_menuIsGamespeak)
		{
			if (InputManager.AbeGamespeak().HasValue)
			{
				// Gamespeak is read before chant, so a gamespeak input and a held chant in the
				// same frame start the gamespeak reaction; values without a case fall through to
				// the chant check.
				switch (InputManager.AbeGamespeak().Value)
				{
				case Character.States.GamespeakHello:
					SetState(HelloEnter, HelloExecute, HelloExit);
					return;
				case Character.States.GamespeakFollowMe:
					// Follow-me leaves the face in Idle and hands control to the menu, which can
					// then bring the face into FollowMe through SayFollowMe or SayFollowMeDelayed.
					m_mainMenu.StartFollowMe(MainMenuController.FinishedFollowMeAction.Nothing,false);
					return;
				case Character.States.GamespeakWait:
					SetState(WaitEnter, WaitExecute, WaitExit);
					return;
				case Character.States.GamespeakAngry:
					SetState(AngryEnter, AngryExecute, AngryExit);
					return;
				case Character.States.GamespeakLaugh:
					SetState(LaughEnter, LaughExecute, LaughExit);
					return;
				case Character.States.GamespeakFart:
					SetState(FartEnter, FartExecute, FartExit);
					return;
				case Character.States.GamespeakWhistle1:
					SetState(Whistle1Enter, Whistle1Execute, Whistle1Exit);
					return;
				case Character.States.GamespeakWhistle2:
					SetState(Whistle2Enter, Whistle2Execute, Whistle2Exit);
					return;
				case Character.States.GamespeakAllOYa:
					SetState(AllOYaEnter, AllOYaExecute, AllOYaExit);
					return;
				}
			}
			
			if (InputManager.Chant())
			{
				SetState(ChantEnter, ChantExecute, ChantExit);
			}
		}
	}

	void IdleExit()
	{
	}

//----CHANT

	void ChantEnter()
	{
		m_eState = abeFaceStates.Chant;
		SetAnimatorFlag(AnimatorFlag.tChant);
		// The loop sound is started on enter and stopped in ChantExit, so leaving Chant by any
		// route stops it.
		AkSoundEngine.PostEvent("Play_vo_abe_chant_loop", gameObject);
	}

	void ChantExecute()
	{
		// Chant lasts only while the input is held; releasing it returns to Idle, which fires
		// ChantExit.
		if (!InputManager.Chant())
		{
			SetState(IdleEnter, IdleExecute, IdleExit);
		}
	}

	void ChantExit()
	{
		AkSoundEngine.PostEvent("Stop_vo_abe_chant_loop", gameObject);
	}

//----HELLO

	void HelloEnter()
	{
		m_eState = abeFaceStates.Hello;
		SetAnimatorFlag(AnimatorFlag.tHello);
	}

	void HelloExecute()
	{
		// Same completion test as ClimbInExecute; Hello, FollowMe, Goodbye, Wait, Angry, Whistle,
		// Fart, Laugh, AllOYa and OK all end this way.
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void HelloExit()
	{
		// The menu is told when Hello ends, whether it returned to Idle or was cut short by
		// another request.
		m_mainMenu.FinishedHello();
	}

//----FOLLOW_ME

	void FollowMeEnter()
	{
		m_eState = abeFaceStates.FollowMe;
		SetAnimatorFlag(AnimatorFlag.tFollowMe);
	}

	void FollowMeExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void FollowMeExit()
	{
		// Reports completion to the menu, the counterpart of the StartFollowMe call made from
		// IdleExecute.
		m_mainMenu.FinishedFollowMe();
	}

//----GOODBYE

	void GoodbyeEnter()
	{
		m_eState = abeFaceStates.Goodbye;
		SetAnimatorFlag(AnimatorFlag.tGoodbye);
	}
	
	void GoodbyeExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void GoodbyeExit()
	{
		// Called on every exit from Goodbye, including when it is interrupted.
		m_mainMenu.FinishedGoodbye();
	}

//----WAIT

	void WaitEnter()
	{
		m_eState = abeFaceStates.Wait;
		SetAnimatorFlag(AnimatorFlag.tWait);
	}

	void WaitExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void WaitExit()
	{
	}

//----ANGRY

	void AngryEnter()
	{
		m_eState = abeFaceStates.Angry;
		SetAnimatorFlag(AnimatorFlag.tAngry);
	}

	void AngryExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void AngryExit()
	{
	}

//----WHISTLE_1

	void Whistle1Enter()
	{
		m_eState = abeFaceStates.Whistle1;
		SetAnimatorFlag(AnimatorFlag.tWhistle1);
	}

	void Whistle1Execute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void Whistle1Exit()
	{
	}

//----FART

	void FartEnter()
	{
		m_eState = abeFaceStates.Fart;
		SetAnimatorFlag(AnimatorFlag.tFart);
	}

	void FartExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void FartExit()
	{
	}

//----WHISTLE_2

	void Whistle2Enter()
	{
		m_eState = abeFaceStates.Whistle2;
		SetAnimatorFlag(AnimatorFlag.tWhistle2);
	}

	void Whistle2Execute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void Whistle2Exit()
	{
	}

//----LAUGH

	void LaughEnter()
	{
		m_eState = abeFaceStates.Laugh;
		SetAnimatorFlag(AnimatorFlag.tLaugh);
	}

	void LaughExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void LaughExit()
	{
	}

//----ALL_OYA

	void AllOYaEnter()
	{
		m_eState = abeFaceStates.AllOYa;
		SetAnimatorFlag(AnimatorFlag.tAlloya);
	}

	void AllOYaExecute()
	{
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void AllOYaExit()
	{
	}

//----OK

	void OKEnter()
	{
		m_eState = abeFaceStates.OK;

		// The integer Random.Range excludes its upper bound, so it yields 1 to 6, one value for
		// each of the six cases below, chosen with equal odds.
		switch (Random.Range(1,7))	// Must count tOK - tUhuh below to get range, if change, change 7
		{
		case 1:	SetAnimatorFlag(AnimatorFlag.tOK); break;
		case 2: SetAnimatorFlag(AnimatorFlag.tYep); break;
		case 3: SetAnimatorFlag(AnimatorFlag.tMmhmm1); break;
		case 4: SetAnimatorFlag(AnimatorFlag.tMmhmm2); break;
		case 5: SetAnimatorFlag(AnimatorFlag.tHereWeGo); break;
		case 6: SetAnimatorFlag(AnimatorFlag.tUhhuh); break;
		}
	}

	void OKExecute()
	{
		// Any of the six confirm clips ends back at base idle, so one hash check covers them all.
		if (m_cCurrentStateInfo.nameHash == m_nIdleState && !m_cAnimator.IsInTransition(0))
			SetState(IdleEnter, IdleExecute, IdleExit);
	}

	void OKExit()
	{
	}

#endregion
}

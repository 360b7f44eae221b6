	/*
	 * Runs a speech lock for the player's slig as an eight-state machine registered in Start.
	 * Activation greets the slig and waits for a hello. The lock then plays m_sequence one symbol
	 * per Idle pause, '1' as a BS chirp and anything else as a SmoBS croak. Heard words are
	 * appended to m_playerResponses and checked against the sequence's prefix: a wrong word
	 * restarts the replay, and a full match raises the unlock event and ends the lock for good.
	 * Update steps a flipbook on the screen material, and StoreState and RestoreState carry
	 * everything through SligLockObjectState.
	 */
	using System.Collections.Generic;
	using System.Diagnostics;
	using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/SligLock/SligLock")]
	public class SligLock : JAWStateDriven
	{
		public class SligLockObjectState : StateDrivenObjectState
		{
			#region Constants

			private const int nVersion = 0;

			#endregion

			public SligLock.States m_savedState;

			public float m_savedAnimationTimer;
			public int m_savedAnimationXOffset;
			public int m_savedAnimationYOffset;
			public int m_savedAnimationTexture;

			public int m_savedSequencePointer;
			public string m_savedPlayerResponses;
			public bool m_savedDoingSequence;
			public bool m_savedWaitingForHello;
			public bool m_savedWaitingForResponse;
			public bool m_savedHasFinished;
			public bool m_savedJustStarted;
			public bool m_savedActivated;
			public float m_savedResponseTimer;
			public float m_savedWordTimer;
			public Ear2.Word m_savedExpectedResponse;
			public float m_savedTimeOfLastResponse;

			public int m_savedInteractionTargetReference;
			public TimerState m_cSavedRestartTimerState;

			public SligLockObjectState()
			{
			}

			private SligLockObjectState(SligLockObjectState state) : base(state)
			{
				m_savedState = state.m_savedState;
				m_savedAnimationTimer = state.m_savedAnimationTimer;
				m_savedAnimationXOffset = state.m_savedAnimationXOffset;
				m_savedAnimationYOffset = state.m_savedAnimationYOffset;
				m_savedAnimationTexture = state.m_savedAnimationTexture;
				m_savedSequencePointer = state.m_savedSequencePointer;
				m_savedPlayerResponses = state.m_savedPlayerResponses;
				m_savedDoingSequence = state.m_savedDoingSequence;
				m_savedWaitingForHello = state.m_savedWaitingForHello;
				m_savedWaitingForResponse = state.m_savedWaitingForResponse;
				m_savedHasFinished = state.m_savedHasFinished;
				m_savedJustStarted = state.m_savedJustStarted;
				m_savedActivated = state.m_savedActivated;
				m_savedResponseTimer = state.m_savedResponseTimer;
				m_savedWordTimer = state.m_savedWordTimer;
				m_savedExpectedResponse = state.m_savedExpectedResponse;
				m_savedTimeOfLastResponse = state.m_savedTimeOfLastResponse;
				m_savedInteractionTargetReference = state.m_savedInteractionTargetReference;
				m_cSavedRestartTimerState = state.m_cSavedRestartTimerState;
			}

			#region ScriptedObjectState Members

			#region Public

			public override ScriptedObjectState Clone()
			{
				return new SligLockObjectState(this);
			}

			public override void IO()
			{
				// The order of these calls is the stream layout: a version value of 0, then the
				// fields in declaration order, the restart timer, and base.IO last.
				var nVersionForBinaryIO = 0;
				IOStream.IO(ref nVersionForBinaryIO);
				IOStream.IOEnum(ref m_savedState);
				IOStream.IO(ref m_savedAnimationTimer);
				IOStream.IO(ref m_savedAnimationXOffset);
				IOStream.IO(ref m_savedAnimationYOffset);
				IOStream.IO(ref m_savedAnimationTexture);
				IOStream.IO(ref m_savedSequencePointer);
				IOStream.IO(ref m_savedPlayerResponses);
				IOStream.IO(ref m_savedDoingSequence);
				IOStream.IO(ref m_savedWaitingForHello);
				IOStream.IO(ref m_savedWaitingForResponse);
				IOStream.IO(ref m_savedHasFinished);
				IOStream.IO(ref m_savedJustStarted);
				IOStream.IO(ref m_savedActivated);
				IOStream.IO(ref m_savedResponseTimer);
				IOStream.IO(ref m_savedWordTimer);
				IOStream.IOEnum(ref m_savedExpectedResponse);
				IOStream.IO(ref m_savedTimeOfLastResponse);
				IOStream.IO(ref m_savedInteractionTargetReference);
				App.SaveLoadSystem.IOTimerState(ref m_cSavedRestartTimerState);
				base.IO();
			}

			public override SaveLoad.ClassID GetClassID()
			{
				return SaveLoad.ClassID.SligLockObjectState;
			}

			#endregion

			#endregion
		}

public enum States
		{
			Off = 0,
			Idle,
			Hello,
			BS,
			SmoBS,
			DoSequence,
			Restart,
			Correct
		}

		/// <summary>
		/// Minimum time the Restart state holds before returning to Idle. RestartExecute also waits
		/// for the speaking animation, so the longer of the two wins.
		/// </summary>
		private const float m_fDurationOfLongestSligLockFail = 2.3f;
		
		public States m_state;

		public Texture m_offTex;
		public Texture m_idleTex;
		public Texture m_speakTex;

		public Texture m_texBSTex;
		public Texture m_texSmoBSTex;

		public Transform m_cBSParticle;
		public Transform m_cSmoBSParticle;

		public Transform m_cParticleSpawnPoint;

		/// <summary>
		/// Filled in Start in the order off, idle, speak, BS, SmoBS. Saves keep a texture's index
		/// in this list, so the order must stay stable, and index 0 (off) is the fallback.
		/// </summary>
		private List<Texture> m_textures;
		public Transform m_screen;
		private Material m_screenMaterial;

		public float m_framesPerSecond;
		public int m_framesInAnimation;

		private float m_animationTime;
		private float m_animationTimer;
		private int m_animationXOffset;
		private int m_animationXOffsetLimit;
		private int m_animationYOffset;
		private int m_animationYOffsetLimit;

		public string m_sequence;
		/// <summary>
		/// Index of the next sequence symbol to play. BSExit and SmoBSExit advance it, and Hello,
		/// Restart and Idle reset it.
		/// </summary>
		private int m_sequencePointer;
		/// <summary>
		/// Replies heard so far, one character each: '1' for BS, '2' for SmoBS, '3' for any other
		/// newer word.
		/// </summary>
		private string m_playerResponses;
		private bool m_doingSequence;
		private bool m_waitingForHello;
		private bool m_waitingForResponse;
		private bool m_hasFinished;
		private bool m_justStarted;
		private bool m_activated;

		/// <summary>
		/// Extra Idle time, counted only after the word time has passed, before an unanswered hello
		/// or sequence is repeated or restarted.
		/// </summary>
		public float m_responseTime;
		private float m_responseTimer;

		public float m_wordTime;
		private float m_wordTimer;

		private Ear2.Word m_expectedResponse;
		/// <summary>
		/// Spoken-time stamp of the last word acted on. ListenToSlig ignores any word not newer
		/// than it, so one utterance is not counted again on later frames.
		/// </summary>
		private float m_timeOfLastResponse;

		public Slig m_interactionTarget;

		private Timer m_cRestartTimer;

		/// <summary>
		/// Offsets start at 1 because the flipbook position is 1-based, and m_justStarted keeps the
		/// first OffEnter silent.
		/// </summary>
		public SligLock()
		{
			m_cRestartTimer = TimerManager.GetTimer();

			m_textures = new List<Texture>();
			m_animationXOffset = 1;
			m_animationYOffset = 1;
			m_justStarted = true;
		}

		private void Start()
		{
			Dictionary<JAWStateMachine.SMStates, JAWState> stateDictionary = new Dictionary<JAWStateMachine.SMStates, JAWState>(MyStateMachineComparer.Instance);
			stateDictionary.Add(JAWStateMachine.SMStates.SligLockOff, new JAWState(OffEnter, OffExecute, OffExit));
			stateDictionary.Add(JAWStateMachine.SMStates.SligLockIdle, new JAWState(IdleEnter, IdleExecute, IdleExit));
			stateDictionary.Add(JAWStateMachine.SMStates.SligLockHello, new JAWState(HelloEnter, HelloExecute, HelloExit));
			stateDictionary.Add(JAWStateMachine.SMStates.SligLockBS, new JAWState(BSEnter, BSExecute, BSExit));
			stateDictionary.Add(JAWStateMachine.SMStates.SligLockSmoBS, new JAWState(SmoBSEnter, SmoBSExecute, SmoBSExit));
			stateDictionary.Add(JAWStateMachine.SMStates.SligLockCorrect, new JAWState(CorrectEnter, CorrectExecute, CorrectExit));
			stateDictionary.Add(JAWStateMachine.SMStates.SligLockDoSequence, new JAWState(DoSequenceEnter, DoSequenceExecute, DoSequenceExit));
			stateDictionary.Add(JAWStateMachine.SMStates.SligLockRestart, new JAWState(RestartEnter, RestartExecute, RestartExit));
			m_screenMaterial = m_screen.renderer.material;
			// Limits for the flipbook position; with 4 and 4, Update cycles through 16 positions.
			m_animationXOffsetLimit = m_screenMaterial.GetInt("_XOffset");
			m_animationYOffsetLimit = m_screenMaterial.GetInt("_YOffset");
			m_animationTime = 1.0f / m_framesPerSecond;
			m_timeOfLastResponse = 0f;
			m_playerResponses = string.Empty;
			Init(stateDictionary, JAWStateMachine.SMStates.SligLockOff);
			
			m_textures.Add(m_offTex);
			m_textures.Add(m_idleTex);
			m_textures.Add(m_speakTex);
			m_textures.Add(m_texBSTex);
			m_textures.Add(m_texSmoBSTex);

			base.Start();
		}

		private void Update()
		{
			if(m_state != States.Off)
			{
				m_animationTimer += Time.deltaTime;
				// Advances at most one frame per Update and drops leftover time. Y steps first and
				// carries into X: with an X limit of 2 and a Y limit of 3, (X,Y) goes
				// (1,1),(1,2),(1,3),(2,1),(2,2),(2,3), then back to (1,1).
				if(m_animationTimer > m_animationTime)
				{
					m_animationTimer = 0f;
					m_animationYOffset++;
					if(m_animationYOffset > m_animationYOffsetLimit)
					{
						m_animationYOffset = 1;
						m_animationXOffset++;
						if(m_animationXOffset > m_animationXOffsetLimit)
						{
							m_animationXOffset = 1;
						}
						m_screenMaterial.SetInt("_XAnimationOffset", m_animationXOffset);
					}
					m_screenMaterial.SetInt("_YAnimationOffset", m_animationYOffset);
				}
			}
			base.Update();
		}

		private void newAnimation(Texture tex)
		{
			m_animationTimer = 0f;
			m_animationXOffset = 1;
			m_screenMaterial.SetInt("_XAnimationOffset", m_animationXOffset);
			m_animationYOffset = 1;
			m_screenMaterial.SetInt("_YAnimationOffset", m_animationYOffset);
			m_screenMaterial.SetTexture("_FlipTex", tex);
		}

		/// <summary>
		/// Ignored once the lock has been solved or while it is already active. The queued Hello
		/// waits until IdleExecute calls NextState after its word pause.
		/// </summary>
		public void SligLockActivate()
		{
			if(!m_hasFinished && !m_activated)
			{
				m_activated = true;
				ReInitStateMachine(JAWStateMachine.SMStates.SligLockIdle);
				EnqueueState(JAWStateMachine.SMStates.SligLockHello);
			}
		}

		/// <summary>
		/// Clears m_activated so the trigger can wake the lock again. Off is queued, not set, so
		/// the current state carries on until Idle calls NextState.
		/// </summary>
		public void SligLockDeActivate()
		{
			m_activated = false;
			m_wordTimer = 0f;
			EnqueueState(JAWStateMachine.SMStates.SligLockOff);
		}

		/// <summary>
		/// Nothing is heard unless the target slig is currently vocal. While a hello is expected,
		/// only SligHi counts, and it moves straight to DoSequence. At any other time, a BS or
		/// SmoBS from the target appends one reply character and then runs CheckSequence, even when
		/// the word was too old to append anything.
		/// </summary>
		private void ListenToSlig()
		{
			Transform targetTransform = m_interactionTarget.transform;
			if(Ear2.GetInstance().CheckTargetIsVocal(targetTransform))
			{
				if(m_expectedResponse == Ear2.Word.SligHi)
				{
					//Check for hello
					if(Ear2.GetInstance().CheckWordFromTarget(m_expectedResponse, targetTransform))
					{
						Ear2.WordSpokenData wordCheck = Ear2.GetInstance().CheckWord(m_expectedResponse);
						float fWordSpokenTime = wordCheck.fWordSpokenTime;
						if(fWordSpokenTime > m_timeOfLastResponse)
						{
							m_timeOfLastResponse = fWordSpokenTime;

							m_doingSequence = true;
							SetState(JAWStateMachine.SMStates.SligLockDoSequence);
							m_expectedResponse = Ear2.Word.None;
						}
					}
				}
				else if(Ear2.GetInstance().CheckWordFromTarget(Ear2.Word.SligBS, targetTransform) ||
						  Ear2.GetInstance().CheckWordFromTarget(Ear2.Word.SligSmoBS, targetTransform))
				{
					//Check for bs
					Ear2.WordSpokenData bsCheck = Ear2.GetInstance().CheckWord(Ear2.Word.SligBS);
					Ear2.WordSpokenData smoCheck = Ear2.GetInstance().CheckWord(Ear2.Word.SligSmoBS);
					// BS is checked before SmoBS, so if both have a sender the BS reply is
					// recorded.
					if(bsCheck.cSender != null)
					{
						float fWordSpokenTime = bsCheck.fWordSpokenTime;
						if(fWordSpokenTime > m_timeOfLastResponse)
						{
							m_timeOfLastResponse = fWordSpokenTime;

							m_playerResponses += "1";
							m_responseTimer = 0f;
						}
					}
					else if(smoCheck.cSender != null)
					{
						float fWordSpokenTime = smoCheck.fWordSpokenTime;
						if(fWordSpokenTime > m_timeOfLastResponse)
						{
							m_timeOfLastResponse = fWordSpokenTime;

							m_playerResponses += "2";
							// A valid reply resets the response timer, giving the slig a full
							// m_responseTime again in Idle.
							m_responseTimer = 0f;
						}
					}
					else
					{
						Ear2.WordSpokenData lastWord = Ear2.GetInstance().GetLastWord();
						float fWordSpokenTime = lastWord.fWordSpokenTime;
						if(fWordSpokenTime > m_timeOfLastResponse)
						{
							m_timeOfLastResponse = fWordSpokenTime;

							// A '3' does not reset the response timer, and it fails the check
							// wherever the sequence holds '1' or '2'.
							m_playerResponses += "3";
						}
					}

					//Stop expecting BS/smoBS and check sequence
					CheckSequence();
				}
			}
		}

		/// <summary>
		/// Compares the replies so far against the same-length start of the sequence; for example
		/// sequence "121" with replies "12" is still in progress, "11" restarts. Replies longer
		/// than the sequence also restart.
		/// </summary>
		private void CheckSequence()
		{
			// An empty reply string equals an empty prefix, so it changes nothing unless
			// m_sequence is also empty, in which case Correct is enqueued.
			string checkTheseResponses = m_playerResponses.Length <= m_sequence.Length ? m_sequence.Substring(0, m_playerResponses.Length) : null;
			if(checkTheseResponses != m_playerResponses)
			{
				EnqueueState(JAWStateMachine.SMStates.SligLockRestart);
			}
			else if(m_sequence == m_playerResponses)
			{
				EnqueueState(JAWStateMachine.SMStates.SligLockCorrect);
			}
		}

		private bool SpeakComplete()
		{
			// True when X times Y equals m_framesInAnimation; with a 4 by 4 cycle and 16 frames,
			// that is the last position (4,4). Each position is held for a whole frame time, so
			// the Execute methods polling this see it.
			return m_animationXOffset * m_animationYOffset == m_framesInAnimation;
		}

		#region JAWStateDriven

		public override bool StoreState()
		{
			// A fresh snapshot replaces ObjectState on every call, so nothing carries over from an
			// earlier save.
			ObjectState = new SligLockObjectState();
			SligLockObjectState pstate = ObjectState as SligLockObjectState;

			pstate.m_savedState = m_state;

			pstate.m_savedAnimationTimer = m_animationTimer;
			pstate.m_savedAnimationXOffset = m_animationXOffset;
			pstate.m_savedAnimationYOffset = m_animationYOffset;
			// IndexOf gives -1 when the current screen texture is not in the list, and that is
			// stored as 0, the off texture.
			int index = m_textures.IndexOf(m_screenMaterial.GetTexture("_FlipTex"));
			if(index < 0 || index >= m_textures.Count)
			{
				index = 0;
			}
			pstate.m_savedAnimationTexture = index;

			pstate.m_savedSequencePointer = m_sequencePointer;
			pstate.m_savedPlayerResponses = m_playerResponses;
			pstate.m_savedDoingSequence = m_doingSequence;
			pstate.m_savedWaitingForHello = m_waitingForHello;
			pstate.m_savedWaitingForResponse = m_waitingForResponse;
			pstate.m_savedHasFinished = m_hasFinished;
			pstate.m_savedJustStarted = m_justStarted;
			pstate.m_savedActivated = m_activated;
			pstate.m_savedResponseTimer = m_responseTimer;
			pstate.m_savedWordTimer = m_wordTimer;
			pstate.m_savedExpectedResponse = m_expectedResponse;
			pstate.m_savedTimeOfLastResponse = m_timeOfLastResponse;

			pstate.m_savedInteractionTargetReference = Savable.GetSligReference(m_interactionTarget);
			pstate.m_cSavedRestartTimerState = Savable.SaveTimerState(m_cRestartTimer);
			
			base.StoreState();
			return true;
		}

		public override void RestoreState(bool bForceRestore = false)
		{
			// Unless forced, a lock that resets on level load skips the restore.
			if(!bForceRestore && WillResetOnLevelLoad())
			{
				return;
			}

			SligLockObjectState pstate = ObjectState as SligLockObjectState;

			// The base restore always gets false here, whatever bForceRestore was.
			base.RestoreState(false);

			m_state = pstate.m_savedState;

			m_animationTimer = pstate.m_savedAnimationTimer;
			m_animationXOffset = pstate.m_savedAnimationXOffset;
			m_animationYOffset = pstate.m_savedAnimationYOffset;

			m_sequencePointer = pstate.m_savedSequencePointer;
			m_playerResponses = pstate.m_savedPlayerResponses;
			m_doingSequence = pstate.m_savedDoingSequence;
			m_waitingForHello = pstate.m_savedWaitingForHello;
			m_waitingForResponse = pstate.m_savedWaitingForResponse;
			m_hasFinished = pstate.m_savedHasFinished;
			m_justStarted = pstate.m_savedJustStarted;
			m_activated = pstate.m_savedActivated;
			m_responseTimer = pstate.m_savedResponseTimer;
			m_wordTimer = pstate.m_savedWordTimer;
			m_expectedResponse = pstate.m_savedExpectedResponse;
			m_timeOfLastResponse = pstate.m_savedTimeOfLastResponse;

			m_interactionTarget = Savable.GetSlig(pstate.m_savedInteractionTargetReference);
			Savable.RestoreTimerState(pstate.m_cSavedRestartTimerState, ref m_cRestartTimer);

			// The material is not part of the snapshot, so the flipbook position and texture are
			// pushed back to it. This needs Start to have set m_screenMaterial.
			m_screenMaterial.SetInt("_XAnimationOffset", m_animationXOffset);
			m_screenMaterial.SetInt("_YAnimationOffset", m_animationYOffset);

			int index = 0;
			if(pstate.m_savedAnimationTexture >= 0 && pstate.m_savedAnimationTexture < m_textures.Count)
			{
				index = pstate.m_savedAnimationTexture;
			}
			m_screenMaterial.SetTexture("_FlipTex", m_textures[index]);
		}

		public override bool UpdateState()
		{
			return StoreState();
		}

		#endregion JAWStateDriven

		#region States

		#region BS

		/// <summary>
		/// Shows the BS animation, plays its chirp and spawns the BS particle. Setting SligBS as
		/// the expected word routes ListenToSlig into its BS/SmoBS branch.
		/// </summary>
		private void BSEnter()
		{
			m_state = States.BS;

			//Update texture
			newAnimation(m_texBSTex);

			//Play Sound
			AkSoundEngine.PostEvent("Play_sliglock_BS_chirp", gameObject);

			//CreateSparkyBits
			Object.Instantiate(m_cBSParticle, m_cParticleSpawnPoint.position, Quaternion.identity);

			//Listen for slig sound
			m_expectedResponse = Ear2.Word.SligBS;
		}

		private void BSExecute()
		{
			if(SpeakComplete())
			{
				SetState(JAWStateMachine.SMStates.SligLockIdle);
			}
			ListenToSlig();
		}

		private void BSExit()
		{
			// Advancing on exit moves Idle to the next symbol. Moving past the end is what Idle
			// treats as the sequence being finished.
			m_sequencePointer++;
		}

		#endregion BS

		#region Hello

		private void HelloEnter()
		{
			m_state = States.Hello;
			m_sequencePointer = 0;
			//Update texture
			newAnimation(m_speakTex);

			//Play Sound
			AkSoundEngine.PostEvent("Play_sliglock_greet", gameObject);

			//Listen for response
			m_expectedResponse = Ear2.Word.SligHi;
			// Greets with a fresh reply string and pointer. m_waitingForHello makes Idle repeat
			// this greeting whenever the response time runs out unanswered.
			m_waitingForHello = true;
			m_playerResponses = string.Empty;
			m_sequencePointer = 0;
			m_doingSequence = false;
			m_waitingForHello = true;
			m_waitingForResponse = false;
		}

		private void HelloExecute()
		{
			if(SpeakComplete())
			{
				SetState(JAWStateMachine.SMStates.SligLockIdle);
			}
			ListenToSlig();
		}

		private void HelloExit()
		{

		}

		#endregion Hello

		#region SmoBS

		private void SmoBSEnter()
		{
			m_state = States.SmoBS;

			//Update texture
			newAnimation(m_texSmoBSTex);

			//Play Sound
			AkSoundEngine.PostEvent("Play_sliglock_mo_BS_croak", gameObject);

			//CreateSparkyBits
			Object.Instantiate(m_cSmoBSParticle, m_cParticleSpawnPoint.position, Quaternion.identity);

			//listen for slig sound
			m_expectedResponse = Ear2.Word.SligSmoBS;
		}

		private void SmoBSExecute()
		{
			if(SpeakComplete())
			{
				SetState(JAWStateMachine.SMStates.SligLockIdle);
			}
			ListenToSlig();
		}

		private void SmoBSExit()
		{
			m_sequencePointer++;
		}

		#endregion SmoBS

		#region Correct

		/// <summary>
		/// Reached only through CheckSequence on a full match. Sets m_hasFinished, which makes
		/// SligLockActivate ignore every later activation.
		/// </summary>
		private void CorrectEnter()
		{
			m_state = States.Correct;
			//Update texture
			newAnimation(m_speakTex);

			//Play Sound
			AkSoundEngine.PostEvent("Play_vox_slig_sliglock_success", gameObject);

			//Trigger the unlock event.
			ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod.SligLockUnlocked, ScriptedEvent.ScriptedEventMask.Abe);
			
			m_hasFinished = true;
		}

		private void CorrectExecute()
		{
			if(SpeakComplete())
			{
				SetState(JAWStateMachine.SMStates.SligLockIdle);
				// Off is queued behind Idle, so the lock switches off after Idle's word pause.
				EnqueueState(JAWStateMachine.SMStates.SligLockOff);
			}
		}

		private void CorrectExit()
		{

		}

		#endregion Correct

		#region DoSequence

		private void DoSequenceEnter()
		{
			m_state = States.DoSequence;

			//Do next character - next state depending on whether BS or SmoBS
			if(m_sequence[m_sequencePointer] == '1')
			{
				SetState(JAWStateMachine.SMStates.SligLockBS);
			}
			else
			{
				SetState(JAWStateMachine.SMStates.SligLockSmoBS);
			}
			m_waitingForHello = false;
			// From here, an unanswered sequence sends Idle to Restart rather than back to Hello.
			m_waitingForResponse = true;
		}

		private void DoSequenceExecute()
		{
			ListenToSlig();
		}

		private void DoSequenceExit()
		{

		}

		#endregion DoSequence

		#region Restart

		private void RestartEnter()
		{
			m_state = States.Restart;
			//Update texture
			newAnimation(m_speakTex);

			//Play Sound
			AkSoundEngine.PostEvent("Play_vox_slig_sliglock_fail", gameObject);

			//Reset Sequence
			m_playerResponses = string.Empty;
			m_sequencePointer = 0;
			m_doingSequence = false;
			m_waitingForHello = false;
			m_waitingForResponse = false;

			// Stopping first means a repeated failure starts the full duration again rather than
			// continuing an older countdown.
			m_cRestartTimer.Stop(true);
			m_cRestartTimer.Start(m_fDurationOfLongestSligLockFail);
		}

		private void RestartExecute()
		{
			if(SpeakComplete() && m_cRestartTimer.State == Timer.TimerState.Expired)
			{
				SetState(JAWStateMachine.SMStates.SligLockIdle);
			}
		}

		private void RestartExit()
		{
			// Turns m_doingSequence on with the pointer at 0, so Idle replays the whole sequence
			// from the start without a new hello.
			m_doingSequence = true;
			m_sequencePointer = 0;
		}

		#endregion Restart

		#region Idle

		private void IdleEnter()
		{
			m_state = States.Idle;
			//Update texture
			newAnimation(m_idleTex);

			// Zeroing both timers gives each symbol or reply a full word pause before anything
			// happens.
			m_responseTimer = 0f;
			m_wordTimer = 0f;
		}

		/// <summary>
		/// Listens every frame, then counts the word pause; Idle moves on only once m_wordTime has
		/// passed. With symbols pending it plays the next one. Otherwise it counts response time,
		/// and after m_wordTime plus m_responseTime of silence (for example 0.5 + 3 = 3.5 s) it
		/// repeats Hello or goes to Restart, depending on which wait flag is set.
		/// </summary>
		private void IdleExecute()
		{
			ListenToSlig();

			//check word time.
			m_wordTimer += Time.deltaTime;
			if(m_wordTimer > m_wordTime)
			{
				if(m_doingSequence && m_sequencePointer < m_sequence.Length)
				{
					SetState(JAWStateMachine.SMStates.SligLockDoSequence);
				}
				else
				{
					// A pointer at or past the end means the sequence has been played, so the
					// pointer is reset while replies keep being collected.
					m_doingSequence = false;
					m_sequencePointer = 0;
					//Check response time.
					m_responseTimer += Time.deltaTime;
					if(m_responseTimer > m_responseTime)
					{
						m_responseTimer = 0f;

						//If didnt do sequence - restart.
						if(m_waitingForHello)
						{
							//Do Hello.
							ClearStateQueue();
							SetState(JAWStateMachine.SMStates.SligLockHello);
							return;
						}
						else if(m_waitingForResponse)
						{
							//Restart
							ClearStateQueue();
							SetState(JAWStateMachine.SMStates.SligLockRestart);
							return;
						}
					}
				}

				// Reached after either branch unless a return fired. The queue is cleared after
				// NextState, so anything left in it is dropped.
				NextState();
				ClearStateQueue();
			}
		}

		private void IdleExit()
		{

		}

		#endregion Idle

		#region Off

		private void OffEnter()
		{
			m_state = States.Off;
			//Switch off screen.
			m_screenMaterial.SetTexture("_FlipTex", m_offTex);

			// The first entry into Off is silent; every later one plays the switch-off sound.
			if(m_justStarted)
			{
				m_justStarted = false;
			}
			else
			{
				AkSoundEngine.PostEvent("Play_sliglock_off", gameObject);
			}
		}

		private void OffExecute()
		{

		}

		private void OffExit()
		{
			AkSoundEngine.PostEvent("Play_sliglock_on", gameObject);
		}

		#endregion Off

		#endregion States
	}//SligLock

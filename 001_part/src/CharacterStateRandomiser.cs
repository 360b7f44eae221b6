/*
 * Picks random Animator states for a character while it is in certain state-machine states. Awake
 * hashes each option's state name and maps each SMStates value to its list of options by list
 * index. Update restarts a random-length timer whenever the character enters a mapped state. When
 * the timer expires, Update crossfades to a different option that fits overhead and pushes that
 * option's gravity, spline, bound-search, kill and exit flags onto the character. Looping picks
 * restart the timer at once, while non-looping picks stop it, and the completion check in Update
 * later undoes the flags and restarts it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CharacterStateRandomiser : MonoBehaviour
{
    [Serializable]
    public class ListWrapper
    {
        /// <summary>
        /// Candidate animations for one state-machine state.
        /// </summary>
        public List<RandomisedStateInfo> m_lstPaths = new List<RandomisedStateInfo>();
    }

    [Serializable]
    public class RandomisedStateInfo
    {
        public bool m_bPositionOffSpline = false;
        public bool m_bRotateOffSpline = false;
        public bool m_bCanKill = false;
        public bool m_bCanFitCheck = false;

        /// <summary>
        /// Filled in Awake from m_strStateHash through Animator.StringToHash and compared against
        /// the Animator's current nameHash.
        /// </summary>
        public int m_nStateHash = 0;
        public string m_strStateHash = string.Empty;
        public bool m_bIsLooping = true;
        public float m_fCrossfadeTransitionDuration = 0.1f;
        public bool m_bGravityEnabled = true;
        public bool m_bLogicCanExitThisAnimation = true;
        public bool m_bAutomaticBoundSearchEnabled = true;
        /// <summary>
        /// Upward raycast distance that CanFit uses when m_bCanFitCheck is set.
        /// </summary>
        public float m_fCanFitCheckSize = 1.0f;
    }

    /// <summary>
    /// Paired with m_lstSMStates by index, so it must hold at least as many entries as
    /// m_lstSMStates.
    /// </summary>
    public List<ListWrapper> m_lstStatePaths = new List<ListWrapper>();
    public List<JAWStateMachine.SMStates> m_lstSMStates = new List<JAWStateMachine.SMStates>();

    /// <summary>
    /// The custom comparer compares the enum by value and hashes it as its integer.
    /// </summary>
    Dictionary<JAWStateMachine.SMStates, List<RandomisedStateInfo>> m_dictSMStateStateInfo = new Dictionary<JAWStateMachine.SMStates, List<RandomisedStateInfo>>(MyStateRandomiserComparer.Instance);
    private JAWStateMachine.SMStates m_eState;
    /// <summary>
    /// Null until the first pick; from then on it is the option whose flags are applied to the
    /// character.
    /// </summary>
    private CharacterStateRandomiser.RandomisedStateInfo m_sCurrentRandomisedStateInfo = null;

    private Animator m_cAnimator;
    private Character m_cCharacter;

    private Timer m_cRandomisationTimer = TimerManager.GetTimer();
    /// <summary>
    /// The delay before each new pick is drawn between these; for example, with 0.1 and 1.0, any
    /// delay from 0.1 to 1.0 seconds.
    /// </summary>
    public float m_fRandomisationMin = 0.1f;
    public float m_fRandomisationMax = 1.0f;

    /// <summary>
    /// Cleared while a non-looping pick marked not exitable is playing; LogicCanExit reports it.
    /// </summary>
    private bool m_bLogicCanExit = true;

    private void Awake()
    {
        m_cAnimator = GetComponent<Animator>();

        m_cCharacter = GetComponent<Character>();

        for (int nStateIndex = 0; nStateIndex < m_lstSMStates.Count; ++nStateIndex)
        {
            for (int nPathIndex = 0; nPathIndex < m_lstStatePaths[nStateIndex].m_lstPaths.Count; ++nPathIndex)
            {
                // Hashes are computed once here, so later comparisons are integer checks against
                // the Animator's state hash.
                m_lstStatePaths[nStateIndex].m_lstPaths[nPathIndex].m_nStateHash = Animator.StringToHash(m_lstStatePaths[nStateIndex].m_lstPaths[nPathIndex].m_strStateHash);
            }
            // Dictionary.Add throws if the same state appears twice in m_lstSMStates.
            m_dictSMStateStateInfo.Add(m_lstSMStates[nStateIndex], m_lstStatePaths[nStateIndex].m_lstPaths);
        }
    }

    void Update()
    {
        // Detects a state change; the timer is restarted only when the new state has options, and
        // Update ignores unmapped states.
        if (m_eState != m_cCharacter.m_eCurrentState)
        {
            m_eState = m_cCharacter.m_eCurrentState;
            if (m_dictSMStateStateInfo.ContainsKey(m_eState))
            {
                RestartRandomisationTimer();
            }
        }

        if (m_dictSMStateStateInfo.ContainsKey(m_eState))
        {
            // Only Animator layer 0 is read, for both the completion check and the duplicate
            // filter.
            AnimatorStateInfo sCurrentStateInfo = m_cAnimator.GetCurrentAnimatorStateInfo(0);

            // A non-looping animation counts as finished once the Animator is on a different state
            // and not blending. The timer is stopped while that animation plays, and Running is
            // the stopped state, so this check runs only while it is stopped.
            if (!m_cAnimator.IsInTransition(0) && m_cRandomisationTimer.State == Timer.TimerState.Running && !m_sCurrentRandomisedStateInfo.m_bIsLooping && sCurrentStateInfo.nameHash != m_sCurrentRandomisedStateInfo.m_nStateHash)
            {
                // If the current animation was not looping and the current animation has finished, restart the timer for the next randomised animation.

                if (!m_bLogicCanExit)
                {
                    m_bLogicCanExit = true;
                }

                // Each undo reverses only what the finished pick changed; for example, a pick with
                // gravity disabled gets gravity turned back on.
                if (!m_sCurrentRandomisedStateInfo.m_bGravityEnabled)
                {
                    m_cCharacter.GravityEnabled = true;
                }

                if (m_sCurrentRandomisedStateInfo.m_bPositionOffSpline)
                {
                    m_cCharacter.SmartSplineController.PositioningOffSpline = false;
                }

                if (m_sCurrentRandomisedStateInfo.m_bRotateOffSpline)
                {
                    m_cCharacter.SmartSplineController.RotatingOffSpline = false;
                }

                if (!m_sCurrentRandomisedStateInfo.m_bAutomaticBoundSearchEnabled)
                {
                    m_cCharacter.SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
                }

                if (m_sCurrentRandomisedStateInfo.m_bCanKill)
                {
                    m_cCharacter.CanKill = false;
                }

                RestartRandomisationTimer();
            }

            if (m_cRandomisationTimer.State == Timer.TimerState.Expired)
            {
                // If the timer is expired then find a new animation that is not the same as the
                // current and play it.
                List<RandomisedStateInfo> lstRandomisedStateInfo = new List<RandomisedStateInfo>(m_dictSMStateStateInfo[m_eState]);
                // Filters a copy so the stored list is untouched. Decrementing after RemoveAt
                // revisits the shifted slot; for example, with [A, B, C] and A current, A is
                // removed, the index goes to -1 and then back to 0, which is now B.
                for (int nStateIndex = 0; nStateIndex < lstRandomisedStateInfo.Count; nStateIndex++)
                {
                    if (lstRandomisedStateInfo[nStateIndex].m_nStateHash == sCurrentStateInfo.nameHash)
                    {
                        lstRandomisedStateInfo.RemoveAt(nStateIndex);
                        --nStateIndex;
                    }
                    else if (lstRandomisedStateInfo[nStateIndex].m_bCanFitCheck == true && CanFit(lstRandomisedStateInfo[nStateIndex].m_fCanFitCheckSize) == false)
                    {
                        // Options whose CanFit test fails are dropped, so the pick never chooses
                        // an animation that needs more headroom than is free above the character.
                        lstRandomisedStateInfo.RemoveAt(nStateIndex);
                        --nStateIndex;
                    }
                }

                // If every option was filtered out, the timer is restarted and no new pick is
                // made.
                if (lstRandomisedStateInfo.Count == 0)
                {
                    RestartRandomisationTimer();
                    return;
                }

                // The integer overload excludes the upper bound, so the index is always valid for
                // the filtered list.
                int nChosenIndex = UnityEngine.Random.Range(0, lstRandomisedStateInfo.Count);

                m_sCurrentRandomisedStateInfo = lstRandomisedStateInfo[nChosenIndex];

                if (m_sCurrentRandomisedStateInfo.m_bIsLooping)
                {
                    // Looping picks start at a random normalized time, anywhere in their cycle,
                    // and the timer is restarted so the next pick comes after a fresh random
                    // delay.
                    m_cAnimator.CrossFade(lstRandomisedStateInfo[nChosenIndex].m_nStateHash, lstRandomisedStateInfo[nChosenIndex].m_fCrossfadeTransitionDuration, 0, UnityEngine.Random.Range(0.0f, 1.0f));
                    RestartRandomisationTimer();
                }
                else
                {

                    m_cAnimator.CrossFade(lstRandomisedStateInfo[nChosenIndex].m_nStateHash, lstRandomisedStateInfo[nChosenIndex].m_fCrossfadeTransitionDuration, 0, 0.0f);
                    // Non-looping picks start from the beginning with the timer stopped, leaving
                    // the completion check above to end them.
                    ResetRandomisationTimer();
                }

                // Set whether or not gravity should be enabled for the chosen animation.
                if (m_sCurrentRandomisedStateInfo.m_bGravityEnabled)
                {
                    // The gravity, exit, spline, bound-search and kill flags below are copied
                    // straight from the chosen option onto the character.
                    m_cCharacter.GravityEnabled = true;
                }
                else
                {
                    m_cCharacter.GravityEnabled = false;
                }

                if (m_sCurrentRandomisedStateInfo.m_bLogicCanExitThisAnimation)
                {
                    m_bLogicCanExit = true;
                }
                else
                {
                    m_bLogicCanExit = false;
                }

                if (m_sCurrentRandomisedStateInfo.m_bPositionOffSpline)
                {
                    m_cCharacter.SmartSplineController.PositioningOffSpline = true;
                }
                else
                {
                    m_cCharacter.SmartSplineController.PositioningOffSpline = false;
                }

                if (m_sCurrentRandomisedStateInfo.m_bRotateOffSpline)
                {
                    m_cCharacter.SmartSplineController.RotatingOffSpline = true;
                }
                else
                {
                    m_cCharacter.SmartSplineController.RotatingOffSpline = false;
                }

                if (m_sCurrentRandomisedStateInfo.m_bAutomaticBoundSearchEnabled)
                {
                    m_cCharacter.SmartSplineController.m_bAutomaticBoundSearchEnabled = true;
                }
                else
                {
                    m_cCharacter.SmartSplineController.m_bAutomaticBoundSearchEnabled = false;
                }

                if (m_sCurrentRandomisedStateInfo.m_bCanKill)
                {
                    m_cCharacter.CanKill = true;
                }
                else
                {
                    m_cCharacter.CanKill = false;
                }
            }
        }
    }

    bool CanFit(float fDesiredCapsuleHeight)
    {
        RaycastHit sRaycastHit;
        // Casts up from the character's position for fCanFitCheckSize units against the floor and
        // wall layers; a hit means no room. For example, a size of 1.0 under a ceiling 0.8 units
        // up returns false.
        if (!Physics.Raycast(transform.position, Vector3.up, out sRaycastHit, fDesiredCapsuleHeight, PhysicsMasks.CombinePhysicsMasks(PhysicsMasks.FloorLayerMask, PhysicsMasks.WallLayerMask)))
        {
            return true;
        }
        return false;
    }

    public bool LogicCanExit()
    {
        // Stays true except while a non-looping pick with m_bLogicCanExitThisAnimation off is
        // playing.
        return m_bLogicCanExit;
    }

    private void ResetRandomisationTimer()
    {
        // Stops the timer with Stop(true); RestartRandomisationTimer calls this before starting it
        // again.
        m_cRandomisationTimer.Stop(true);
    }

    private void RestartRandomisationTimer()
    {
        ResetRandomisationTimer();

        // A new random delay is drawn on every restart, so the gaps between picks vary.
        m_cRandomisationTimer.Start(UnityEngine.Random.Range(m_fRandomisationMin, m_fRandomisationMax));
    }

    private class MyStateRandomiserComparer : IEqualityComparer<JAWStateMachine.SMStates>
    {
        public static readonly MyStateRandomiserComparer Instance = new MyStateRandomiserComparer();

        public bool Equals(JAWStateMachine.SMStates x, JAWStateMachine.SMStates y)
        {
            // Plain value equality on the enum.
            return x == y;
        }

        public int GetHashCode(JAWStateMachine.SMStates obj)
        {
            // Uses the enum's integer value as its hash, so distinct states hash differently.
            return (int)obj;
        }
    }
}

/*
 * Converts each configured state name into a "Base Layer." path hash and records the animator's
 * current state at Start. Each frame, once layer 0 is out of transition and the tracked state has
 * played 90% of its normalized time, it crossfades to a random listed state other than the current
 * one. OnEnable re-reads the current state so the tracked hash matches the animator again.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimatorRandomiser: MonoBehaviour {

    public List<string> m_lstStateNames;

    private List<int> m_lstStateHashes = new List<int>();
	private int m_nCurrentStateHash;
	
	//Refs
	private Animator m_cAnimator;

	void Start ()
    {
		m_cAnimator = GetComponent<Animator>();

        for (int i = 0; i < m_lstStateNames.Count; ++i)
        {
            // The prefix yields full-path hashes, which are the values compared against layer 0's
            // nameHash in Update.
            m_lstStateHashes.Add(Animator.StringToHash("Base Layer." + m_lstStateNames[i]));
        }

		m_nCurrentStateHash = m_cAnimator.GetCurrentAnimatorStateInfo(0).nameHash;

	}

	void Update ()
    {
        // Wait until we're not in transition
        if (m_cAnimator.IsInTransition(0))
            return;

        if (m_cAnimator.GetCurrentAnimatorStateInfo(0).nameHash == m_nCurrentStateHash)
        {
            // normalizedTime keeps growing past 1 on looping states, so once 0.9 is reached this
            // check stays true until a switch happens.
            if (m_cAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 0.9f)
            {
                // We're in the current state, and it's almost over 
                // so build a list of all states except the current 
                // one
                List<int> otherstates = new List<int>();

                for (int i = 0; i < m_lstStateHashes.Count; i++)
                {
                    if (m_lstStateHashes[i] != m_nCurrentStateHash)
                    {
                        otherstates.Add(m_lstStateHashes[i]);
                    }
                }

                // Reached when the list is empty or every listed name hashes to the current state.
                if (otherstates.Count == 0)
                    return;

				// Pick one of the others at random
                int hashAnimationState = otherstates[Random.Range(0, otherstates.Count)];

				// A 0.1 normalized crossfade on layer 0, starting the target at time 0; the
				// transition makes Update return early until it finishes.
				m_cAnimator.CrossFade(hashAnimationState, 0.1f, 0, 0.0f);
				m_nCurrentStateHash = hashAnimationState;
            }
        }
    }

    void OnEnable()
	{
		// On the first enable this runs before Start, when the animator is not yet cached, so the
		// guard skips it.
		if (m_cAnimator != null)
       		m_nCurrentStateHash = m_cAnimator.GetCurrentAnimatorStateInfo(0).nameHash;
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks one of a list of state machine states at random, letting the same pick come up at most
/// m_nDuplicateOutcomesAllowed times in a row.
/// </summary>
public class AnimationRandomiser
{
	private List<JAWStateMachine.SMStates> m_lstOutcomes;
	private int m_nDuplicateOutcomesAllowed;
	private int m_nLastOutcome = -1;
	private int m_nDuplicateCount = 0;

	public AnimationRandomiser(List<JAWStateMachine.SMStates> lstOutcomes, int nDuplicateOutcomesAllowed)
	{
		m_lstOutcomes = lstOutcomes;
		m_nDuplicateOutcomesAllowed = nDuplicateOutcomesAllowed;
	}

	public JAWStateMachine.SMStates Randomise()
	{
		int nOutcome = Random.Range(0, m_lstOutcomes.Count);

		// Once the last pick has come up as often in a row as allowed, the draw is made among the
		// others.
		if (nOutcome == m_nLastOutcome && m_nDuplicateCount >= m_nDuplicateOutcomesAllowed && m_lstOutcomes.Count > 1)
		{
			nOutcome = Random.Range(0, m_lstOutcomes.Count - 1);
			if (nOutcome >= m_nLastOutcome)
			{
				nOutcome++;
			}
		}

		if (nOutcome == m_nLastOutcome)
		{
			m_nDuplicateCount++;
		}
		else
		{
			m_nLastOutcome = nOutcome;
			m_nDuplicateCount = 1;
		}

		return m_lstOutcomes[nOutcome];
	}
}

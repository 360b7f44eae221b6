using UnityEngine;

/// <summary>
/// Switches its Well off once every Scrabania hub trial is complete.
/// </summary>
[AddComponentMenu("Scripts/Mechanical/Well/Well Scrabania")]
public class WellScrabania : MonoBehaviour
{
    private Well m_well;

    bool m_trailsCompleted = true;

	// Use this for initialization
	void Start () 
    {
        m_well = GetComponent<Well>();

        // check if all levels have hub victories
        foreach (bool isComplete in App.getInstance().m_lstScrabHubTrials)
        {
            if (!isComplete)
            {
                m_trailsCompleted = false;
            }
        }

        // if done, then turn off the PERMA well here
        if (m_trailsCompleted)
        {
            m_well.On = false;
        }
	}
}

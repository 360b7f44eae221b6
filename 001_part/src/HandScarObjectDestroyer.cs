/*
 * At start, keeps this object only when App's two temple-completion flags exactly equal the two
 * check flags, and otherwise hides and destroys it. A check flag set to true therefore requires
 * that temple to be complete, and false requires it to be incomplete. For example, checks (true,
 * false) keep the object only when Para is done and Scrab is not.
 */
using UnityEngine;

public class HandScarObjectDestroyer : MonoBehaviour
{
	public bool m_CheckParaTempleComplete;
	public bool m_CheckScrabTempleComplete;

	private void Start() 
	{
		bool bParaTempleComplete = App.getInstance().m_bParaTempleComplete;
		bool bScrabTempleComplete = App.getInstance().m_bScrabTempleComplete;

		if( m_CheckParaTempleComplete &&  m_CheckScrabTempleComplete )
		{
			if( bParaTempleComplete == true && bScrabTempleComplete == true )
				return;
		}
		else if( m_CheckParaTempleComplete && !m_CheckScrabTempleComplete )
		{
			if( bParaTempleComplete == true && bScrabTempleComplete == false )
				return;
		}
		else if( !m_CheckParaTempleComplete && m_CheckScrabTempleComplete )
		{
			if( bParaTempleComplete == false && bScrabTempleComplete == true )
				return;
		}
		else if( !m_CheckParaTempleComplete && !m_CheckScrabTempleComplete )
		{
			if( bParaTempleComplete == false && bScrabTempleComplete == false )
				return;
		}

		gameObject.SetActive(false);
		Destroy(gameObject);
	}
}

/*
 * Removes this object at start unless App's m_bAlfDLCReturn flag matches the chosen state: WithAlf
 * objects stay only while it is set, WithoutAlf only while it is clear.
 */
using UnityEngine;

public class AlfDLCObjectDestroyer : MonoBehaviour
{
	public AlfDLCState m_eAlfDLCState;

	public enum AlfDLCState
	{
		AlfDLCWithAlf,
		AlfDLCWithoutAlf,
	}

	private void Start() 
	{
		switch( m_eAlfDLCState )
		{
			case AlfDLCState.AlfDLCWithoutAlf:
				if( App.getInstance().m_bAlfDLCReturn )
				{
					// Deactivating first hides the object at once, because Destroy only takes
					// effect at the end of the frame.
					gameObject.SetActive(false);
					Destroy(gameObject);
				}
				break;

			case AlfDLCState.AlfDLCWithAlf:
				if( !App.getInstance().m_bAlfDLCReturn )
				{
					gameObject.SetActive(false);
					Destroy(gameObject);
				}
				break;
		}
	}
}

/*
 * At start, keeps ZulagEscape objects only while App's m_bReturnToZulag is false and ZulagReturn
 * objects only while it is true. Any object that fails its check is hidden and then destroyed.
 */
using UnityEngine;

[AddComponentMenu("Scripts/ZulagReturn")]
public class ZulagReturn : MonoBehaviour 
{
	public zulagstate m_zulagState;

	public enum zulagstate
	{
		ZulagEscape,
		ZulagReturn,
	}

	private void Start() 
	{
		switch( m_zulagState )
		{
			case zulagstate.ZulagEscape:
			{
				if( App.getInstance().m_bReturnToZulag )
				{
					gameObject.SetActive(false);
					Destroy(gameObject);
				}
			}
			break;
			
			case zulagstate.ZulagReturn:
			{
				if( App.getInstance().m_bReturnToZulag == false )
				{
					gameObject.SetActive(false);
					Destroy(gameObject);
				}
			}
			break;
		}
	}
}

/*
 * At Awake, destroys this object when the flag for App's current difficulty level is false, so a
 * designer can keep it on chosen difficulties only. Any other level value leaves it untouched.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GameDifficulty")]
public class GameDifficulty : MonoBehaviour 
{
	public bool 				m_bEasy;
	public bool 				m_bNormal;
	public bool 				m_bHard;

	private void Awake() 
	{
		switch (App.getInstance().m_eDifficultyLevel) 
		{
			case App.DifficultyLevel.Easy:
				if (!m_bEasy)
				{
					Destroy (gameObject);
				}
				break;
			
			case App.DifficultyLevel.Normal:
				if (!m_bNormal)
				{
					Destroy (gameObject);
				}
				break;
			
			case App.DifficultyLevel.Hard:
				if (!m_bHard)
				{
					Destroy (gameObject);
				}
				break;
		}
	}
}

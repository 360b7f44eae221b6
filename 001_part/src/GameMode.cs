/*
 * At Awake, destroys objects marked ClassicOnly on Easy or Normal and objects marked NnTOnly on
 * Hard. Each mode therefore survives only on its own difficulty levels.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GameMode")]
public class GameMode : MonoBehaviour 
{
	public enum Mode
	{
		ClassicOnly,
		NnTOnly
	}
	
	public Mode m_gameMode;
	
	private void Awake() 
	{
		switch (App.getInstance().m_eDifficultyLevel) 
		{
			case App.DifficultyLevel.Hard:
				if (m_gameMode == Mode.NnTOnly)
				{
					Destroy (gameObject);
				}
				break;
			
			case App.DifficultyLevel.Easy:
			case App.DifficultyLevel.Normal:
				if (m_gameMode == Mode.ClassicOnly)
				{
					Destroy (gameObject);
				}
				break;
		}
	}
}

// Stand-in for NGUI's NGUITools (Tasharen NGUI): the one helper the game calls.
using UnityEngine;

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActive(state);
		}
	}
}

// Stand-in for NGUI's UIPanel (Tasharen NGUI): holds the panel's alpha; nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

// Stand-in for NGUI's UIScrollView (Tasharen NGUI): scrolling is layout of drawn widgets, so there is no scroll offset here to reset.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition()
	{
	}
}

// Stand-in for NGUI's UIButtonKeys (Tasharen NGUI): arrow keys move UICamera.selectedObject to the linked neighbour.
using UnityEngine;

/// <summary>
/// Takes the selection at Start only if none exists; unlinked directions leave it unchanged.
/// </summary>
public class UIButtonKeys : MonoBehaviour
{
	public bool startsSelected;
	public UIButtonKeys selectOnUp;
	public UIButtonKeys selectOnDown;
	public UIButtonKeys selectOnLeft;
	public UIButtonKeys selectOnRight;

	void Start()
	{
		if (startsSelected && UICamera.selectedObject == null)
		{
			UICamera.selectedObject = gameObject;
		}
	}

	void OnKey(KeyCode key)
	{
		if (!enabled)
		{
			return;
		}
		UIButtonKeys cNext = null;
		switch (key)
		{
		case KeyCode.UpArrow:
			cNext = selectOnUp;
			break;
		case KeyCode.DownArrow:
			cNext = selectOnDown;
			break;
		case KeyCode.LeftArrow:
			cNext = selectOnLeft;
			break;
		case KeyCode.RightArrow:
			cNext = selectOnRight;
			break;
		}
		if (cNext != null)
		{
			UICamera.selectedObject = cNext.gameObject;
		}
	}
}

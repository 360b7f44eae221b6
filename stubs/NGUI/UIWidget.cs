// Stand-in for NGUI's UIWidget (Tasharen NGUI): a widget's colour and left anchor offset; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public class AnchorPoint
	{
		public int absolute;
	}

	public Color color = Color.white;
	public AnchorPoint leftAnchor = new AnchorPoint();
}

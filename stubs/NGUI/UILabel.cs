// Stand-in for NGUI's UILabel (Tasharen NGUI): holds its text and text settings; nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
	}

	public string text = string.Empty;
	public Effect effectStyle;
	public bool multiLine = true;
	public Font trueTypeFont;
}

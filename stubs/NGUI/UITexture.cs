// Stand-in for NGUI's UITexture (Tasharen NGUI): holds the texture it shows; nothing is drawn.
using UnityEngine;

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

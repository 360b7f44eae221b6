// Stand-in for NGUI's TweenColor (Tasharen NGUI): tweens a colour from 'from' to 'to' and gives it to the UIWidget on its object.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;
	public Color value = Color.white;

	protected override void OnUpdate(float fFactor)
	{
		value = Color.Lerp(from, to, fFactor);
		UIWidget cWidget = GetComponent<UIWidget>();
		if (cWidget != null)
		{
			cWidget.color = value;
		}
	}
}

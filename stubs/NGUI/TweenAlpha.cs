// Stand-in for NGUI's TweenAlpha (Tasharen NGUI): tweens an alpha from 'from' to 'to' and gives it to the UIPanel, or else the UIWidget, on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;
	public float value = 1f;

	protected override void OnUpdate(float fFactor)
	{
		value = Mathf.Lerp(from, to, fFactor);
		UIPanel cPanel = GetComponent<UIPanel>();
		if (cPanel != null)
		{
			cPanel.alpha = value;
			return;
		}
		UIWidget cWidget = GetComponent<UIWidget>();
		if (cWidget != null)
		{
			Color col = cWidget.color;
			col.a = value;
			cWidget.color = col;
		}
	}
}

// Stand-in for NGUI's UISlider (Tasharen NGUI): a value from 0 to 1 that left/right keys step; every change runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public delegate void OnDragFinished();

	/// <summary>
	/// One key press moves the value by a tenth, the unit the settings menus show.
	/// </summary>
	const float m_fKeyStep = 0.1f;

	public Transform thumb;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	public OnDragFinished onDragFinished;

	float m_fValue = 1f;

	public float value
	{
		get
		{
			return m_fValue;
		}
		set
		{
			float fValue = Mathf.Clamp01(value);
			if (m_fValue != fValue)
			{
				m_fValue = fValue;
				EventDelegate.Execute(onChange);
			}
		}
	}

	void OnKey(KeyCode key)
	{
		if (!enabled)
		{
			return;
		}
		if (key == KeyCode.LeftArrow)
		{
			value = m_fValue - m_fKeyStep;
		}
		else if (key == KeyCode.RightArrow)
		{
			value = m_fValue + m_fKeyStep;
		}
	}
}

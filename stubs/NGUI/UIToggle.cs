// Stand-in for NGUI's UIToggle (Tasharen NGUI): a check box value; a click flips it and every change runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool m_bValue;

	public bool value
	{
		get
		{
			return m_bValue;
		}
		set
		{
			if (m_bValue != value)
			{
				m_bValue = value;
				EventDelegate.Execute(onChange);
			}
		}
	}

	void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}
}

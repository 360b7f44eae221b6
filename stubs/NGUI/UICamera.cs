// Stand-in for NGUI's UICamera (Tasharen NGUI): holds the selection, sends OnSelect late in the frame, and turns keys and axes into OnKey/OnPress/OnClick messages to the selected object. No touch or mouse picking.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ControlScheme
	{
		Touch,
		Controller,
	}

	public static ControlScheme currentScheme = ControlScheme.Controller;

	static UICamera s_cEventHandler;
	static GameObject s_cSelectedObject;
	// The object that was last sent OnSelect(true).
	static GameObject s_cNotifiedObject;

	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;

	public KeyCode submitKey0 = KeyCode.Return;
	public KeyCode submitKey1 = KeyCode.JoystickButton0;
	public KeyCode cancelKey0 = KeyCode.Escape;
	public KeyCode cancelKey1 = KeyCode.JoystickButton1;

	public string horizontalAxisName = "Horizontal";
	public string verticalAxisName = "Vertical";
	public string scrollAxisName = "Mouse ScrollWheel";

	/// <summary>
	/// The game's own addition to NGUI: while false no input is handed on.
	/// </summary>
	public bool m_bAllowInput = true;

	float m_fLastHorizontal;
	float m_fLastVertical;

	/// <summary>
	/// The UICamera that handles events: the first one found in the scene.
	/// </summary>
	public static UICamera eventHandler
	{
		get
		{
			if (s_cEventHandler == null)
			{
				s_cEventHandler = FindObjectOfType(typeof(UICamera)) as UICamera;
			}
			return s_cEventHandler;
		}
	}

	/// <summary>
	/// Setting it changes the selection; OnSelect(false) to the object that lost it and OnSelect(true)
	/// to the one that has it follow later in the frame, as NGUI sends them.
	/// </summary>
	public static GameObject selectedObject
	{
		get
		{
			return s_cSelectedObject != null ? s_cSelectedObject : null;
		}
		set
		{
			s_cSelectedObject = value;
		}
	}

	void Awake()
	{
		if (s_cEventHandler == null)
		{
			s_cEventHandler = this;
		}
	}

	void OnDestroy()
	{
		if (s_cEventHandler == this)
		{
			s_cEventHandler = null;
		}
	}

	void Update()
	{
		if (eventHandler != this || !m_bAllowInput)
		{
			return;
		}
		float fHorizontal = ReadAxis(horizontalAxisName);
		float fVertical = ReadAxis(verticalAxisName);

		GameObject cSelected = selectedObject;
		if (cSelected != null && cSelected.activeInHierarchy && (useKeyboard || useController))
		{
			if (Input.GetKeyDown(submitKey0) || Input.GetKeyDown(submitKey1))
			{
				cSelected.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
				cSelected.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
				cSelected.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
			}
			else if (Input.GetKeyDown(cancelKey0) || Input.GetKeyDown(cancelKey1))
			{
				cSelected.SendMessage("OnKey", KeyCode.Escape, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				KeyCode eKey = KeyCode.None;
				if (useKeyboard)
				{
					eKey = Input.GetKeyDown(KeyCode.UpArrow) ? KeyCode.UpArrow
						: Input.GetKeyDown(KeyCode.DownArrow) ? KeyCode.DownArrow
						: Input.GetKeyDown(KeyCode.LeftArrow) ? KeyCode.LeftArrow
						: Input.GetKeyDown(KeyCode.RightArrow) ? KeyCode.RightArrow
						: KeyCode.None;
				}
				// A stick counts once each time it is pushed past half way.
				if (eKey == KeyCode.None && useController)
				{
					if (Pushed(fVertical, m_fLastVertical))
					{
						eKey = fVertical > 0f ? KeyCode.UpArrow : KeyCode.DownArrow;
					}
					else if (Pushed(fHorizontal, m_fLastHorizontal))
					{
						eKey = fHorizontal > 0f ? KeyCode.RightArrow : KeyCode.LeftArrow;
					}
				}
				if (eKey != KeyCode.None)
				{
					cSelected.SendMessage("OnKey", eKey, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		m_fLastHorizontal = fHorizontal;
		m_fLastVertical = fVertical;
	}

	void LateUpdate()
	{
		GameObject cPrevious = s_cNotifiedObject;
		GameObject cSelected = selectedObject;
		if (eventHandler != this || cPrevious == cSelected)
		{
			return;
		}
		s_cNotifiedObject = cSelected;
		if (cPrevious != null)
		{
			cPrevious.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
		}
		if (cSelected != null && s_cSelectedObject == cSelected)
		{
			cSelected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	static float ReadAxis(string strName)
	{
		return string.IsNullOrEmpty(strName) ? 0f : Input.GetAxis(strName);
	}

	static bool Pushed(float fValue, float fLast)
	{
		return Mathf.Abs(fValue) >= 0.5f && Mathf.Abs(fLast) < 0.5f;
	}
}

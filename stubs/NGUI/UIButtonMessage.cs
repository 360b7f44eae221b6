// Stand-in for NGUI's UIButtonMessage (Tasharen NGUI): on click, sends functionName to target (or to itself), with this object as the argument.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName))
		{
			return;
		}
		GameObject cReceiver = target != null ? target : gameObject;
		cReceiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// Stand-in for NGUI's UIButtonOffset (Tasharen NGUI): moves a button's picture on hover and press; nothing is drawn here, so it only exists to be switched on and off.
using UnityEngine;

public class UIButtonOffset : MonoBehaviour
{
}

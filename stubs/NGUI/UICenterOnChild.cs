// Stand-in for NGUI's UICenterOnChild (Tasharen NGUI): centring a list on a child is layout of drawn widgets, so nothing moves here.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	public void CenterOn(Transform target)
	{
	}
}

/*
 * On start, fetches the BezierSplineGOController on this GameObject and calls its Search method.
 */
using UnityEngine;

public class ParamiteHiveMarker : MonoBehaviour {

	public BezierSplineGOController m_cBezierSplineGOController;
	
	private void Start () {
		m_cBezierSplineGOController = GetComponent<BezierSplineGOController>();
		m_cBezierSplineGOController.Search();
	}
}

// Stand-in for the Standard Assets image effect ColorCorrectionCurves: a camera component that holds its saturation; nothing is drawn.
using UnityEngine;

public class ColorCorrectionCurves : MonoBehaviour
{
	public float saturation = 1f;
}

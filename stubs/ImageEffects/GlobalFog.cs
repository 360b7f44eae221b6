// Stand-in for the Standard Assets image effect GlobalFog: a camera component that holds its fog settings; nothing is drawn.
using UnityEngine;

public class GlobalFog : MonoBehaviour
{
	public float startDistance;
	public float globalDensity;
	public float heightScale;
	public float height;
	public Color globalFogColor;
}

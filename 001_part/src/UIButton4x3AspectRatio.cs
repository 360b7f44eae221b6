/*
 * On Awake, for screens near 4:3, shifts this object or its direct children by world-space offsets
 * and multiplies their scale.
 */
using UnityEngine;

public class UIButton4x3AspectRatio : MonoBehaviour {
	public float offset;
	public bool applyToSelfOnly;
	public float yoffset;
	public float scale = 1f;
	
	public virtual void Awake () 
	{
		var target = (float)Screen.width / (float)Screen.height;
		
		// Exclusive band around 4:3. For example, 1024x768 gives 1.333 and applies; 16:9 gives
		// 1.778 and changes nothing.
		if(target > 1.2333333f && target < 1.4333334f)
		{
			if(applyToSelfOnly)
			{
				transform.position = transform.position + new Vector3(offset,yoffset,0);
				transform.localScale = transform.localScale * scale;
			}
			else
			{
				// Only direct children move; grandchildren follow as children, and this object
				// stays put.
				foreach (Transform t in this.transform) {
					t.position = t.position + new Vector3(offset,yoffset,0);
					t.localScale = t.localScale * scale;
				}
			}
			
		}
	}
}

/*
 * Box volumes that register in a static list and describe camera placement. Each gets a save ID
 * from its position among its parent's children, tests points against its rotated, scaled box,
 * filters character states by bitmasks whose bits match StateTable rows, and gives points on a
 * rail across its width.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraVolume : MonoBehaviour
{
	public enum Mask
	{
		Lift = 1 << 0,
		Death = 1 << 1,
		Fall = 1 << 2,
		Well = 1 << 3
	}

	public static List<CameraVolume> m_CameraVolumes = new List<CameraVolume>();
	/// <summary>
	/// Row i holds the states for mask bit 1 &lt;&lt; i, in the order of Mask.
	/// </summary>
	static Character.States[][] StateTable = new Character.States[][]
	{
		new Character.States[]{Character.States.Lift},
		new Character.States[]{Character.States.DeathShotFront,Character.States.DeathShotBack,Character.States.DeathShotIdleFront,Character.States.DeathGrinder,Character.States.DeathExplosion,Character.States.DeathZap},
		new Character.States[]{Character.States.Fall,Character.States.ToFall},
		new Character.States[]{Character.States.WellBallistic}
	};

	public bool IgnoreLeftEdge = true;
	public bool IgnoreRightEdge = true;
	public bool IgnoreTopEdge = true;
	public bool IgnoreBottomEdge = true;

	public float cameraHeight = 0;
	public float cameraDistance = 10;
	public float cameraOffset = 0;
	public int exclusiveMask = 0;
	public int inclusiveMask = -1;
	public bool hardEdge = false;
	public bool cameraRail = true;
	public bool tilt = true;
	public bool tiltVertical = true;
	public bool tiltHorizontal = true;
	public bool frameFrontEdges = false;
	public float cameraPitch = 0;
	public float cameraYaw = 0;
    public bool cut = false;

    // Use this for initialization
	void Awake ()
	{
		m_CameraVolumes.Add(this);

        Transform parent = transform.parent;
        if (parent != null)
        {
            int siblingIndex = 0;
            foreach (Transform cameraVolumeTransform in parent.transform)
            {
                if (cameraVolumeTransform == transform)
                {
                    // The ID is 900000 plus the sibling index, so the third child gets 900002; a
                    // volume without a parent gets no Savable.
                    Savable savable = gameObject.AddComponent<Savable>();
                    savable.ID = 900000 + siblingIndex;
                    break;
                }
                ++siblingIndex;
            }
        }
    }

	void OnDestroy ()
	{
		m_CameraVolumes.Remove(this);
	}
	
	public bool CheckMask(Character.States state)
	{
		// -1 admits every state; otherwise the state must sit in a row whose bit is set, and
		// states in no row are refused. Example: Fall with inclusiveMask 2 fails, since its bit is
		// 4.
		if (inclusiveMask != -1)
		{
			bool found = false;
			for (int i = 0; i < StateTable.Length; ++i)
			{
				bool valid = false;
				for (int j = 0; j < StateTable[i].Length && !valid; ++j)
					if (StateTable[i][j] == state)
						valid = true;
				if (valid && ((1 << i) & inclusiveMask) != 0)
					found = true;
			}
			if (!found) return found;
		}
		
		// A state in any row whose bit is in exclusiveMask is refused.
		if (exclusiveMask != 0)
		{
			for (int i = 0; i < StateTable.Length; ++i)
			{
				bool valid = false;
				for (int j = 0; j < StateTable[i].Length && !valid; ++j)
					if (StateTable[i][j] == state)
						valid = true;
				if (valid && ((1 << i) & exclusiveMask) != 0) 
					return false;
			}
		}
		
		return true;
	}
	
	public bool IsInside(Vector3 point)
	{
		// The offset is rotated into local axes without scaling and compared with half the local
		// scale; points exactly on a face count as outside.
		Vector3 p = transform.InverseTransformDirection(point - transform.position);
		Vector3 t = transform.localScale * 0.5f;
		return p.x < t.x && p.x > -t.x && p.y < t.y && p.y > -t.y && p.z < t.z && p.z > -t.z;
	}

	public Vector3 GetCameraRailPoint(float delta)
	{
		// delta 0 maps to the left end and 1 to the right end of the local x width; the rail form
		// adds height upward and offset forward.
		delta -= 0.5f;
		
		if (cameraRail)
			return transform.position + transform.right * transform.localScale.x * delta + transform.up * cameraHeight + transform.forward * cameraOffset;
		else
			return transform.position + transform.right * transform.localScale.x * delta;
	}
}

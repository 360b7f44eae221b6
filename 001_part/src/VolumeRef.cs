/*
 * Computes a CameraVolume box's centre and four edge midpoints, both in world space and in the
 * local space of a given transform, and provides comparers that order these records by those local
 * points. Set offsets the points back along the box's forward axis. It then decides which box axis
 * counts as horizontal and stores local copies of the points. The comparers read only the local
 * copies, so Set must run before any sort.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class VolumeRef
{
		public CameraVolume volume;
		public Vector3 centre;
		public Vector3 leftmost;
		public Vector3 rightmost;
		public Vector3 topmost;
		public Vector3 bottommost;	
		public Vector3 camcentre;
		public Vector3 camleftmost;
		public Vector3 camrightmost;
		public Vector3 camtopmost;
		public Vector3 cambottommost;	
	
		public VolumeRef ()
		{
		}
		
		public void Set (Transform transform, CameraVolume vol) {
			volume = vol;	
			
			// Each edge point is the box position plus or minus half the scale along right or up;
			// btopmost lies on the negative up side.
			Vector3 bleftmost = (volume.transform.position - volume.transform.right * volume.transform.localScale.x * 0.5f);
			Vector3 brightmost = (volume.transform.position + volume.transform.right * volume.transform.localScale.x * 0.5f);							
			Vector3 btopmost = (volume.transform.position - volume.transform.up * volume.transform.localScale.y * 0.5f);
			Vector3 bbottommost = (volume.transform.position + volume.transform.up * volume.transform.localScale.y * 0.5f);
			// Points move back along forward by a quarter of the depth, or by half (the
			// negative-forward face) when frameFrontEdges is set; a depth of 8 gives 2 or 4.
			float lengthFactor = 0.25f;
			if (volume.frameFrontEdges) {
				lengthFactor = 0.5f;
			}
			bleftmost -= volume.transform.forward * volume.transform.localScale.z * lengthFactor;
			brightmost -= volume.transform.forward * volume.transform.localScale.z * lengthFactor;					
			btopmost -= volume.transform.forward * volume.transform.localScale.z * lengthFactor;
			bbottommost -= volume.transform.forward * volume.transform.localScale.z * lengthFactor;				
			centre = volume.transform.position - volume.transform.forward * volume.transform.localScale.z * lengthFactor;
			float rotationAmount = Vector3.Dot(volume.transform.right, transform.right);
			float rotationAmountY = Vector3.Dot(volume.transform.up, transform.right);
			// If the box is turned 90 degrees about forward, these dot products are 0 and ±1, so
			// its up axis becomes left/right.
			if (Mathf.Abs(rotationAmount) > Mathf.Abs(rotationAmountY)) {
				leftmost = bleftmost;
				rightmost = brightmost;
				topmost = bbottommost;
				bottommost = btopmost;
			}else {
				leftmost = btopmost;
				rightmost = bbottommost;
				topmost = brightmost;
				bottommost = bleftmost;
			}
			
			// These local points include the transform's scale.
			camleftmost = transform.InverseTransformPoint(leftmost);
			camrightmost = transform.InverseTransformPoint(rightmost);
			cambottommost = transform.InverseTransformPoint(bottommost);
			camtopmost = transform.InverseTransformPoint(topmost);
			camcentre = transform.InverseTransformPoint(centre);
		}
}

/// <summary>
/// Each comparer sorts ascending by one local coordinate and returns 0 on ties.
/// </summary>
public class SortCamMinX : IComparer<VolumeRef>{
		public int Compare(VolumeRef a, VolumeRef b) {
			if (a.camleftmost.x > b.camleftmost.x) return 1;
			if (a.camleftmost.x < b.camleftmost.x) return -1;
			return 0;
		}
		
}

public class SortCamMaxX : IComparer<VolumeRef>{
		public int Compare(VolumeRef a, VolumeRef b) {
			if (a.camrightmost.x > b.camrightmost.x) return 1;
			if (a.camrightmost.x < b.camrightmost.x) return -1;
			return 0;
		} 	
}

public class SortCamMinY : IComparer<VolumeRef>{
		public int Compare(VolumeRef a, VolumeRef b) {
			if (a.cambottommost.y > b.cambottommost.y) return 1;
			if (a.cambottommost.y < b.cambottommost.y) return -1;
			return 0;
		} 	
}

public class SortCamMaxY : IComparer<VolumeRef>{
		public int Compare(VolumeRef a, VolumeRef b) {
			if (a.camtopmost.y > b.camtopmost.y) return 1;
			if (a.camtopmost.y < b.camtopmost.y) return -1;
			return 0;
		} 	
}

/*
 * Answers spatial questions about Transforms: distance tests compare squared lengths, side and
 * on-screen tests work in the camera's viewport space, and a facing test compares yaw only.
 * Several methods come in pairs that take either a Transform or a Vector3 target and share the
 * same logic, so a change to one should be mirrored in its twin. On-screen lookups take their
 * candidates from ScriptedObject.FindScriptedObjectsOfType and filter them. The rest order targets
 * by distance or snap a direction or a local rotation to the nearest principal axis.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public static class TransformUtilities
{
	public enum Side
	{
		Left,
		Right,
		Above,
		Below
	}
	
	public enum TargetLocation
	{
		Centre,
		Bottom,
		Top
	}
	
	/// <summary>
	/// Squared distance is compared with fRange squared, so no square root is taken and a target
	/// exactly at fRange counts as in range.
	/// </summary>
	public static bool TransformInRange(Transform cOrigin, Transform cTarget, float fRange)
	{
		var fSqrDistance = (cTarget.position - cOrigin.position).sqrMagnitude;
		if ( fSqrDistance > fRange * fRange ) {
			return false;
		}
		return true;
	}
	
	public static bool TransformInRange(Transform cOrigin, Vector3 vecTarget, float fRange)
	{
		var fSqrDistance = (vecTarget - cOrigin.position).sqrMagnitude;
		if ( fSqrDistance > fRange * fRange ) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Each flatten flag copies the origin's coordinate into the target on that axis, which removes
	/// that axis from the distance; with bFlattenY, origin (0,0,0) and target (3,10,4) are 5 apart.
	/// Unlike the other overloads the test is strict, so a target exactly at fRange is out of
	/// range.
	/// </summary>
	public static bool TransformInRange(Transform cOrigin, Transform cTarget, float fRange, bool bFlattenX, bool bFlattenY, bool bFlattenZ)
	{
		var vecTargetPos = cTarget.position;
		if (bFlattenX == true) {
			vecTargetPos.x = cOrigin.position.x;
		}
		if (bFlattenY == true) {
			vecTargetPos.y = cOrigin.position.y;
		}
		if (bFlattenZ == true) {
			vecTargetPos.z = cOrigin.position.z;
		}
		
		var fSqrDistance = (vecTargetPos - cOrigin.position).sqrMagnitude;
		if ( fSqrDistance < fRange * fRange ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Viewport x runs from left to right and y from bottom to top. eSide says where the origin
	/// lies relative to the target: Left is true when the origin's x is at or left of the target's,
	/// and Above when its y is at or above. Equal coordinates satisfy both opposing sides.
	/// </summary>
	public static bool TransformOnSide(Transform cOrigin, Transform cTarget, Camera cCamera, Side eSide)
	{
		var vecOriginViewSpace = cCamera.WorldToViewportPoint(cOrigin.position);
		var vecTargetViewSpace = cCamera.WorldToViewportPoint(cTarget.position);
		
		switch (eSide) {
			case Side.Left:
				if ( vecOriginViewSpace.x <= vecTargetViewSpace.x ) {
					return true;
				}
				break;
			case Side.Right:
				if ( vecOriginViewSpace.x >= vecTargetViewSpace.x ) {
					return true;
				}
				break;
			case Side.Above:
				if ( vecOriginViewSpace.y >= vecTargetViewSpace.y ) {
					return true;
				}
				break;
			case Side.Below:
				if ( vecOriginViewSpace.y <= vecTargetViewSpace.y ) {
					return true;
				}
				break;
		}
		
		return false;
	}
	
	public static bool TransformOnSide(Transform cOrigin, Vector3 vecTarget, Camera cCamera, Side eSide)
	{
		var vecOriginViewSpace = cCamera.WorldToViewportPoint(cOrigin.position);
		var vecTargetViewSpace = cCamera.WorldToViewportPoint(vecTarget);
		
		switch (eSide) {
			case Side.Left:
				if ( vecOriginViewSpace.x <= vecTargetViewSpace.x ) {
					return true;
				}
				break;
			case Side.Right:
				if ( vecOriginViewSpace.x >= vecTargetViewSpace.x ) {
					return true;
				}
				break;
			case Side.Above:
				if ( vecOriginViewSpace.y >= vecTargetViewSpace.y ) {
					return true;
				}
				break;
			case Side.Below:
				if ( vecOriginViewSpace.y <= vecTargetViewSpace.y ) {
					return true;
				}
				break;
		}
		
		return false;
	}
	
	/// <summary>
	/// Compares the origin's y Euler angle with the yaw of a rotation looking from origin to
	/// target. Mathf.DeltaAngle wraps the difference into -180..180, so 350 against 10 gives 20 and
	/// counts as facing; exactly 90 degrees does not.
	/// </summary>
	public static bool TransformFacing(Transform cOrigin, Transform cTarget)
	{
		Vector3 relativeposition = cTarget.position - cOrigin.position;
		Quaternion targetRotation = Quaternion.LookRotation(relativeposition, Vector3.up);
		
		float fAngleBetween = Mathf.DeltaAngle( cOrigin.rotation.eulerAngles.y, targetRotation.eulerAngles.y);
		
		if ( fAngleBetween > -90.0f && fAngleBetween < 90.0f ) {
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Bounds are inclusive, so a point on a screen edge counts; only viewport x and y are tested.
	/// </summary>
	public static bool TransformOnScreen(Transform cTransform, Camera cCamera)
	{
		var vecScreenPoint = cCamera.WorldToViewportPoint(cTransform.position);
		if ( vecScreenPoint.x >= 0.0f && vecScreenPoint.x <= 1.0f && vecScreenPoint.y >= 0.0f && vecScreenPoint.y <= 1.0f ) {
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first item, in the order FindScriptedObjectsOfType supplies, whose
	/// ScriptedObject is Active and whose position is in the viewport, or null if none qualify.
	/// </summary>
	public static Transform TransformOfTypeOnScreen(Type cType, Camera cCamera)
	{
		var lstItems = ScriptedObject.FindScriptedObjectsOfType(cType);
		for(int iTraverser=0; iTraverser<lstItems.Count; iTraverser++) {
			if ( lstItems[iTraverser].GetComponent<ScriptedObject>().Active == false ) {
				continue;
			}
			var vecScreenPoint = cCamera.WorldToViewportPoint(lstItems[iTraverser].position);
			if ( vecScreenPoint.x >= 0.0f && vecScreenPoint.x <= 1.0f && vecScreenPoint.y >= 0.0f && vecScreenPoint.y <= 1.0f ) {
				return lstItems[iTraverser];
			}
		}
		
		return null;
	}
    
    /// <summary>
    /// Collects every match instead of the first, and also skips objects inactive in the hierarchy,
    /// which the single-result version does not check. The result is an empty list, not null, when
    /// nothing matches.
    /// </summary>
    public static List<Transform> TransformsOfTypeOnScreen(Type cType, Camera cCamera)
    {
        var lstItems = ScriptedObject.FindScriptedObjectsOfType(cType);
        var lstItemsOnScreen = new List<Transform>();
        for(int iTraverser=0; iTraverser<lstItems.Count; iTraverser++) {
            if ( lstItems[iTraverser].GetComponent<ScriptedObject>().Active == false || lstItems[iTraverser].gameObject.activeInHierarchy == false) {
                continue;
            }
            var vecScreenPoint = cCamera.WorldToViewportPoint(lstItems[iTraverser].position);
            if ( vecScreenPoint.x >= 0.0f && vecScreenPoint.x <= 1.0f && vecScreenPoint.y >= 0.0f && vecScreenPoint.y <= 1.0f ) {
                lstItemsOnScreen.Add(lstItems[iTraverser]);
            }
        }
        
        return lstItemsOnScreen;
    }
	
	/// <summary>
	/// Keys are squared distances. Two targets at the same distance are kept apart by nudging the
	/// later key up until it is free, as Add throws on a duplicate key; the step grows with the key
	/// so that it always changes it. An empty input gives an empty list.
	/// </summary>
	public static SortedList<float, Transform> SortBySqrMagnitude(Transform cOrigin, List<Transform> lstTargets)
	{
		// SortedList keeps keys ascending, so index 0 holds the nearest target.
		var lstResult = new SortedList<float, Transform>();
		
		foreach ( var cTarget in lstTargets ) {
			var fMag = Vector3.SqrMagnitude( cTarget.position - cOrigin.position );
			while ( lstResult.ContainsKey(fMag) ) {
				// For example, a duplicate key of 4 becomes 4 + 0.00001 + 0.000004 = 4.000014, and
				// the loop runs again if that key is also taken.
				fMag += 0.00001f + fMag * 0.000001f;
			}
			lstResult.Add(fMag, cTarget);
		}
		
		return lstResult;
	}
	
	public static SortedList<float, Transform> SortBySqrMagnitude(Vector3 vecOrigin, List<Transform> lstTargets)
	{
		var lstResult = new SortedList<float, Transform>();
		
		foreach ( var cTarget in lstTargets ) {
			var fMag = Vector3.SqrMagnitude( cTarget.position - vecOrigin );
			while ( lstResult.ContainsKey(fMag) ) {
				fMag += 0.00001f + fMag * 0.000001f;
			}
			lstResult.Add(fMag, cTarget);
		}
		
		return lstResult;
	}
	
	/// <summary>
	/// Picks the target axis (forward, right or up), with its sign, whose absolute dot product with
	/// the given direction is largest; the direction's length does not change the choice. Ties fall
	/// to the later check: equal forward and right scores go on to right or up, and equal right and
	/// up go to up. Dots of forward -0.9, right 0.1 and up 0.4 give -target.forward.
	/// </summary>
	public static Vector3 GetClosestAxis(Vector3 forward, Transform target) {
		var dot = Vector3.Dot(target.forward, forward);
		var dotX = Vector3.Dot(target.right, forward);
		var dotY = Vector3.Dot(target.up, forward);
		if (Mathf.Abs(dot) > Mathf.Abs(dotX)) {
			if (Mathf.Abs(dot) > Mathf.Abs(dotY)) {
				//forward
				if (dot >= 0) {
					// Same direction
					return target.forward;
				} else {
					return -target.forward;
				}
			} else {
				//up
				if (dotY >= 0) {
					return target.up;
				} else {
					return -target.up;
				}
			}
		} else {
			if (Mathf.Abs(dotX) > Mathf.Abs(dotY)) {
				//right
				if (dotX >= 0) {
					return target.right;
				} else {
					return -target.right;
				}
			} else {
				//up
				if (dotY >= 0) {
					return target.up;
				} else {
					return -target.up;
				}
			}
		}
	}
	
	/// <summary>
	/// Snaps the local rotation so that its forward matches the nearest of the six parent-space
	/// axis directions, chosen as in GetClosestAxis, and drops any roll. Level directions use
	/// Vector3.up as the up hint. When forward snaps to straight up or down, Vector3.forward with
	/// the opposite sign serves as the hint, because a hint parallel to the look direction leaves
	/// roll undefined.
	/// </summary>
	public static void Align2LocalAxis(Transform transform) {
		var forward = transform.localRotation * Vector3.forward;
		var right = transform.localRotation * Vector3.right;
		
		var dot = Vector3.Dot(Vector3.forward, forward);
		var dotX = Vector3.Dot(Vector3.right, forward);
		var dotY = Vector3.Dot(Vector3.up, forward);
		if (Mathf.Abs(dot) > Mathf.Abs(dotX)) {
			if (Mathf.Abs(dot) > Mathf.Abs(dotY)) {
				//forward
				if (dot >= 0) {
					// Same direction
					transform.localRotation = Quaternion.LookRotation(Vector3.forward, Vector3.up);
				} else {
					transform.localRotation = Quaternion.LookRotation(-Vector3.forward, Vector3.up);
				}
			} else {
				//up
				if (dotY >= 0) {
					transform.localRotation = Quaternion.LookRotation(Vector3.up, -Vector3.forward);
				} else {
					transform.localRotation = Quaternion.LookRotation(-Vector3.up, Vector3.forward);
				}
			}
		} else {
			if (Mathf.Abs(dotX) > Mathf.Abs(dotY)) {
				//right
				if (dotX >= 0) {
					transform.localRotation = Quaternion.LookRotation(Vector3.right, Vector3.up);
				} else {
					transform.localRotation = Quaternion.LookRotation(-Vector3.right, Vector3.up);
				}
			} else {
				//up
				if (dotY >= 0) {
					transform.localRotation = Quaternion.LookRotation(Vector3.up, -Vector3.forward);
				} else {
					transform.localRotation = Quaternion.LookRotation(-Vector3.up, Vector3.forward);
				}
			}
		}
	}
}

/*
 * Attaches a MonoBehaviour to one Bezier spline and keeps its parametric position on it, choosing
 * the spline by searching the static BezierSplineGO.BezierSplineGOs registry. Every search keeps
 * splines whose Type contains all bits of m_eType and drops those whose bounds miss the transform
 * position or a given box; with searchBelow, the "or above" tests are used instead. It then
 * gathers the matching curves and picks the one closest to the transform. The public searches
 * rebind only when that curve belongs to another spline, while the protected ones always rebind
 * and move the transform only on request. Whenever the transform is moved onto a spline, it keeps
 * its own y height.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Has no members of its own.
/// </summary>
public class BezierSplineGOPoint : MonoBehaviour
{

}

[System.Serializable]
[AddComponentMenu("Scripts/Spline Controller/BezierSplineGOController")]
public class BezierSplineGOController : MonoBehaviour
{
    /// <summary>
    /// Bit mask that a spline's Type must fully contain to be a search candidate; a value of zero
    /// accepts every spline.
    /// </summary>
    [SerializeField]
    private BezierSplineGO.BezierSplineGOTypes m_eType;

    [SerializeField]
    private BezierSplineGO m_cBezierSplineGO = null;

    /// <summary>
    /// Parametric position on m_cBezierSplineGO; its T drives Position and every tangent lookup,
    /// and it is reassigned on each rebind.
    /// </summary>
    public BezierSplineGO.Position m_position;

    public BezierSplineGO.BezierSplineGOTypes Type
    {
        get
        {
            return m_eType;
        }
        set
        {
            m_eType = value;
        }
    }

    public BezierSplineGO BezierSplineGO
    {
        get
        {
            return m_cBezierSplineGO;
        }
        set
        {
            m_cBezierSplineGO = value;
        }
    }
	
	/// <summary>
	/// The point on the spline at T, at the spline's own height, which can differ from the
	/// transform's height because searches keep the transform's y.
	/// </summary>
	public Vector3 Position 
	{
		get
		{
			return m_cBezierSplineGO.CalculatePoint(m_position.T);
		}
	}

    /// <summary>
    /// The point fDistance along the spline from the current position, computed by the spline's
    /// AddDistance; the result is only returned.
    /// </summary>
    public Vector3 CalculatePointAlongSpline(float fDistance)
    {
        return m_cBezierSplineGO.CalculatePoint(m_cBezierSplineGO.AddDistance(m_position, fDistance).T);
    }

    /// <summary>
    /// Point-based search around transform.position. Without exclusions, a spline must also be
    /// active in the hierarchy; with exclusions, activity is not checked and a spline is dropped
    /// when its Type contains all bits of any excluded type, so a zero entry drops every spline.
    /// Example: with m_eType bit 1 and exclusion bit 2, a spline of type 1 is kept and one of type
    /// 3 is dropped. Returns true only when the transform was moved onto a different spline.
    /// </summary>
    public virtual bool Search(bool searchBelow, params BezierSplineGO.BezierSplineGOTypes[] aeExcludeTypes)
    {
        List<BezierSplineGO> acBezierSplineGOs = new List<BezierSplineGO>();

        for (int i = 0; i < BezierSplineGO.BezierSplineGOs.Count; i++)
        {
            BezierSplineGO cPotentialBezierSplineGO = BezierSplineGO.BezierSplineGOs[i];

            if (aeExcludeTypes.Length == 0)
            {
                if ((cPotentialBezierSplineGO.Type & m_eType) == m_eType && cPotentialBezierSplineGO.gameObject.activeInHierarchy)
                {
                    acBezierSplineGOs.Add(cPotentialBezierSplineGO);
                }
            }
            else
            {
                if ((cPotentialBezierSplineGO.Type & m_eType) == m_eType)
                {
                    bool bExcludeBezierSplineGO = false;

                    for (int j = 0; j < aeExcludeTypes.Length; j++)
                    {
                        if ((cPotentialBezierSplineGO.Type & aeExcludeTypes[j]) == aeExcludeTypes[j])
                        {
                            bExcludeBezierSplineGO = true;

                            break;
                        }
                    }

                    if (!bExcludeBezierSplineGO)
                    {
                        acBezierSplineGOs.Add(cPotentialBezierSplineGO);
                    }
                }
            }
        }

        if (acBezierSplineGOs.Count == 0)
        {
            return false;
        }

        // Lets find all BezierSplineGO's whom the player object intersects with
        List<int> acIntersectingBezierSplineGOIndices = new List<int>();
        // Despite the list's name, this collects the indices of splines whose bounds do not hold
        // the position, which are then removed.
        for (int i = 0; i < acBezierSplineGOs.Count; i++)
        {
            if (searchBelow)
            {
                if (!(acBezierSplineGOs[i].AABBContainsOrAbove(transform.position)))
                {
                    acIntersectingBezierSplineGOIndices.Add(i);
                }
            }
            else
            {
                if (!(acBezierSplineGOs[i].AABBContains(transform.position)))
                {
                    acIntersectingBezierSplineGOIndices.Add(i);
                }
            }
        }

        // Removal runs from the highest index down so earlier indices stay valid while the
        // elements shift.
        for (int i = acIntersectingBezierSplineGOIndices.Count - 1; i >= 0; i--)
        {
            acBezierSplineGOs.RemoveAt(acIntersectingBezierSplineGOIndices[i]);
        }

        List<BezierSplineGO.BezierCurveGO> acBezierCurveGOs = new List<BezierSplineGO.BezierCurveGO>();

        for (int i = 0; i < acBezierSplineGOs.Count; i++)
        {
            if (searchBelow)
            {
                acBezierCurveGOs.AddRange(acBezierSplineGOs[i].GetBezierCurvesContainingOrAbove(transform.position));
            }
            else
            {
                acBezierCurveGOs.AddRange(acBezierSplineGOs[i].GetBezierCurvesContaining(transform.position));
            }
        }

        if (acBezierCurveGOs.Count == 0)
        {
            return false;
        }
		
		int nClosestBezierCurveGOSegment = -1;
		int nClosestBezierCurveGOIndex = 0;
		float fClosestDistance = Mathf.Infinity;
		
		// For each curve, the closest T is refined from the index in element 1 of
		// CalculateClosestDistance, and the curve whose point at that T is nearest the transform
		// wins; on ties the earlier curve is kept.
		for (int i = 0; i < acBezierCurveGOs.Count; i++)
		{
			List<float> afClosestDistance = acBezierCurveGOs[i].CalculateClosestDistance(transform.position);
			float fClosestT = acBezierCurveGOs[i].CalculateClosestT(transform.position, (int)afClosestDistance[1]);
			float fCurveDistance = (acBezierCurveGOs[i].CalculatePoint(fClosestT) - transform.position).magnitude;
			
			if (fCurveDistance < fClosestDistance)
			{
				fClosestDistance = fCurveDistance;
				nClosestBezierCurveGOSegment = (int)afClosestDistance[1];
				nClosestBezierCurveGOIndex = i;
			}
		}

        // If the nearest curve is on the spline already bound, nothing changes, including
        // m_position, and the method returns false.
        if (acBezierCurveGOs[nClosestBezierCurveGOIndex].Parent != m_cBezierSplineGO)
        {
			float fClosestT = acBezierCurveGOs[nClosestBezierCurveGOIndex].CalculateClosestT(transform.position, nClosestBezierCurveGOSegment);
            m_cBezierSplineGO = acBezierCurveGOs[nClosestBezierCurveGOIndex].Parent;
            m_position = m_cBezierSplineGO.CreatePosition(fClosestT);
            Vector3 vecPosition = m_cBezierSplineGO.CalculatePoint(m_position.T);
            vecPosition.y = transform.position.y; // preserve the y height of the object, as we dont have a 2 point bezier curve going inwards
            transform.position = vecPosition;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Point-based search without exclusions or an activity check; it can optionally skip the
    /// current spline so a caller can move to another one. Unlike the public search, it rebinds and
    /// updates m_position whenever a curve is found, even on the current spline. It moves the
    /// transform only when bSetTransformPosition is set.
    /// </summary>
    protected bool Search(bool searchBelow, bool bSetTransformPosition, bool bIgnoreCurrentBezierSpline)
    {
        List<BezierSplineGO> acBezierSplineGOs = new List<BezierSplineGO>();

        for (int i = 0; i < BezierSplineGO.BezierSplineGOs.Count; i++)
        {
            BezierSplineGO cPotentialBezierSplineGO = BezierSplineGO.BezierSplineGOs[i];

            if ((cPotentialBezierSplineGO.Type & m_eType) == m_eType)
            {
                if (bIgnoreCurrentBezierSpline)
                {
                    if (cPotentialBezierSplineGO != m_cBezierSplineGO)
                    {
                        acBezierSplineGOs.Add(cPotentialBezierSplineGO);
                    }
                }
                else
                {
                    acBezierSplineGOs.Add(cPotentialBezierSplineGO);
                }
            }
        }

        if (acBezierSplineGOs.Count == 0)
        {
            return false;
        }

        // Lets find all BezierSplineGO's whom the player object intersects with
        List<int> acIntersectingBezierSplineGOIndices = new List<int>();
        for (int i = 0; i < acBezierSplineGOs.Count; i++)
        {
            if (searchBelow)
            {
                if (!(acBezierSplineGOs[i].AABBContainsOrAbove(transform.position)))
                {
                    acIntersectingBezierSplineGOIndices.Add(i);
                }
            }
            else
            {
                if (!(acBezierSplineGOs[i].AABBContains(transform.position)))
                {
                    acIntersectingBezierSplineGOIndices.Add(i);
                }
            }
        }

        for (int i = acIntersectingBezierSplineGOIndices.Count - 1; i >= 0; i--)
        {
            acBezierSplineGOs.RemoveAt(acIntersectingBezierSplineGOIndices[i]);
        }

        List<BezierSplineGO.BezierCurveGO> acBezierCurveGOs = new List<BezierSplineGO.BezierCurveGO>();

        for (int i = 0; i < acBezierSplineGOs.Count; i++)
        {
            if (searchBelow)
            {
                acBezierCurveGOs.AddRange(acBezierSplineGOs[i].GetBezierCurvesContainingOrAbove(transform.position));
            }
            else
            {
                acBezierCurveGOs.AddRange(acBezierSplineGOs[i].GetBezierCurvesContaining(transform.position));
            }
        }

        if (acBezierCurveGOs.Count == 0)
        {
            return false;
        }

        // Here the curve is chosen by element 0 of CalculateClosestDistance alone, keeping the
        // first curve on ties; element 1 of the winner then feeds CalculateClosestT.
        List<float> afClosestDistance = acBezierCurveGOs[0].CalculateClosestDistance(transform.position);
        int nClosestBezierCurveGOIndex = 0;

        for (int i = 1; i < acBezierCurveGOs.Count; i++)
        {
            List<float> afConsiderClosestDistance = acBezierCurveGOs[i].CalculateClosestDistance(transform.position);

            if (afClosestDistance[0] > afConsiderClosestDistance[0])
            {
                afClosestDistance = afConsiderClosestDistance;

                nClosestBezierCurveGOIndex = i;
            }
        }

		float fClosestT = acBezierCurveGOs[nClosestBezierCurveGOIndex].CalculateClosestT(transform.position, (int)afClosestDistance[1]);
        m_cBezierSplineGO = acBezierCurveGOs[nClosestBezierCurveGOIndex].Parent;
        m_position = m_cBezierSplineGO.CreatePosition(fClosestT);

        if (bSetTransformPosition)
        {
            Vector3 vecPosition = m_cBezierSplineGO.CalculatePoint(m_position.T);
            vecPosition.y = transform.position.y; // preserve the y height of the object, as we dont have a 2 point bezier curve going inwards
            transform.position = vecPosition;
        }

        return true;
    }

    /// <summary>
    /// Point-based search with no exclusions, so inactive splines are skipped.
    /// </summary>
    public void Search()
    {
        Search(false, new BezierSplineGO.BezierSplineGOTypes[0]);
    }

    //
    // Start AABB Search Functions
    //

    public virtual bool Search(bool searchBelow, Bounds cAABB, params BezierSplineGO.BezierSplineGOTypes[] aeExcludeTypes)
    {
        // Bounds-based version of the public search: splines and curves are filtered by whether
        // they intersect cAABB, but the nearest curve is still measured from transform.position.
        // It does not check activity, even when there are no exclusions.
        List<BezierSplineGO> acBezierSplineGOs = new List<BezierSplineGO>();

        for (int i = 0; i < BezierSplineGO.BezierSplineGOs.Count; i++)
        {
            BezierSplineGO cPotentialBezierSplineGO = BezierSplineGO.BezierSplineGOs[i];

            if (aeExcludeTypes.Length == 0)
            {
                if ((cPotentialBezierSplineGO.Type & m_eType) == m_eType)
                {
                    acBezierSplineGOs.Add(cPotentialBezierSplineGO);
                }
            }
            else
            {
                if ((cPotentialBezierSplineGO.Type & m_eType) == m_eType)
                {
                    bool bExcludeBezierSplineGO = false;

                    for (int j = 0; j < aeExcludeTypes.Length; j++)
                    {
                        if ((cPotentialBezierSplineGO.Type & aeExcludeTypes[j]) == aeExcludeTypes[j])
                        {
                            bExcludeBezierSplineGO = true;

                            break;
                        }
                    }

                    if (!bExcludeBezierSplineGO)
                    {
                        acBezierSplineGOs.Add(cPotentialBezierSplineGO);
                    }
                }
            }
        }

        if (acBezierSplineGOs.Count == 0)
        {
            return false;
        }

        // Lets find all BezierSplineGO's whom the player object intersects with
        List<int> acIntersectingBezierSplineGOIndices = new List<int>();
        for (int i = 0; i < acBezierSplineGOs.Count; i++)
        {
            if (searchBelow)
            {
                if (!(acBezierSplineGOs[i].AABBIntersectsOrAbove(cAABB)))
                {
                    acIntersectingBezierSplineGOIndices.Add(i);
                }
            }
            else
            {
                if (!(acBezierSplineGOs[i].AABBIntersects(cAABB)))
                {
                    acIntersectingBezierSplineGOIndices.Add(i);
                }
            }
        }

        for (int i = acIntersectingBezierSplineGOIndices.Count - 1; i >= 0; i--)
        {
            acBezierSplineGOs.RemoveAt(acIntersectingBezierSplineGOIndices[i]);
        }

        List<BezierSplineGO.BezierCurveGO> acBezierCurveGOs = new List<BezierSplineGO.BezierCurveGO>();

        for (int i = 0; i < acBezierSplineGOs.Count; i++)
        {
            if (searchBelow)
            {
                acBezierCurveGOs.AddRange(acBezierSplineGOs[i].GetBezierCurvesIntersectingOrAbove(cAABB));
            }
            else
            {
                acBezierCurveGOs.AddRange(acBezierSplineGOs[i].GetBezierCurvesIntersecting(cAABB));
            }
        }

        if (acBezierCurveGOs.Count == 0)
        {
            return false;
        }

        // The nearest curve is picked by element 0 of CalculateClosestDistance; ties keep the
        // earlier curve.
        List<float> afClosestDistance = acBezierCurveGOs[0].CalculateClosestDistance(transform.position);
        int nClosestBezierCurveGOIndex = 0;

        for (int i = 1; i < acBezierCurveGOs.Count; i++)
        {
            List<float> afConsiderClosestDistance = acBezierCurveGOs[i].CalculateClosestDistance(transform.position);

            if (afClosestDistance[0] > afConsiderClosestDistance[0])
            {
                afClosestDistance = afConsiderClosestDistance;

                nClosestBezierCurveGOIndex = i;
            }
        }

        // Rebinds and moves the transform only when the nearest curve belongs to another spline; a
        // match on the current spline returns false and leaves m_position unchanged.
        // SmartSplineController's Update relies on this to switch splines once its box leaves the
        // current one.
        if (acBezierCurveGOs[nClosestBezierCurveGOIndex].Parent != m_cBezierSplineGO)
        {
			float fClosestT = acBezierCurveGOs[nClosestBezierCurveGOIndex].CalculateClosestT(transform.position, (int)afClosestDistance[1]);
            m_cBezierSplineGO = acBezierCurveGOs[nClosestBezierCurveGOIndex].Parent;
            m_position = m_cBezierSplineGO.CreatePosition(fClosestT);
            Vector3 vecPosition = m_cBezierSplineGO.CalculatePoint(m_position.T);
            vecPosition.y = transform.position.y; // preserve the y height of the object, as we dont have a 2 point bezier curve going inwards
            transform.position = vecPosition;

            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Bounds-based twin of the protected point search, called by SmartSplineController with its
    /// own AABB. The nearest curve is chosen by the measured distance from the transform to each
    /// curve's closest point, and the binding is always replaced when any curve qualifies.
    /// </summary>
    protected bool Search(bool searchBelow, bool bSetTransformPosition, bool bIgnoreCurrentBezierSpline, Bounds cAABB)
    {
        List<BezierSplineGO> acBezierSplineGOs = new List<BezierSplineGO>();

        for (int i = 0; i < BezierSplineGO.BezierSplineGOs.Count; i++)
        {
            BezierSplineGO cPotentialBezierSplineGO = BezierSplineGO.BezierSplineGOs[i];

            if ((cPotentialBezierSplineGO.Type & m_eType) == m_eType)
            {
                if (bIgnoreCurrentBezierSpline)
                {
                    if (cPotentialBezierSplineGO != m_cBezierSplineGO)
                    {
                        acBezierSplineGOs.Add(cPotentialBezierSplineGO);
                    }
                }
                else
                {
                    acBezierSplineGOs.Add(cPotentialBezierSplineGO);
                }
            }
        }

        if (acBezierSplineGOs.Count == 0)
        {
            return false;
        }

        // Lets find all BezierSplineGO's whom the player object intersects with
        List<int> acIntersectingBezierSplineGOIndices = new List<int>();
        for (int i = 0; i < acBezierSplineGOs.Count; i++)
        {
            if (searchBelow)
            {
                if (!(acBezierSplineGOs[i].AABBIntersectsOrAbove(cAABB)))
                {
                    acIntersectingBezierSplineGOIndices.Add(i);
                }
            }
            else
            {
                if (!(acBezierSplineGOs[i].AABBIntersects(cAABB)))
                {
                    acIntersectingBezierSplineGOIndices.Add(i);
                }
            }
        }

        for (int i = acIntersectingBezierSplineGOIndices.Count - 1; i >= 0; i--)
        {
            acBezierSplineGOs.RemoveAt(acIntersectingBezierSplineGOIndices[i]);
        }

        List<BezierSplineGO.BezierCurveGO> acBezierCurveGOs = new List<BezierSplineGO.BezierCurveGO>();

        for (int i = 0; i < acBezierSplineGOs.Count; i++)
        {
            if (searchBelow)
            {
                acBezierCurveGOs.AddRange(acBezierSplineGOs[i].GetBezierCurvesIntersectingOrAbove(cAABB));
            }
            else
            {
                acBezierCurveGOs.AddRange(acBezierSplineGOs[i].GetBezierCurvesIntersecting(cAABB));
            }
        }

        if (acBezierCurveGOs.Count == 0)
        {
            return false;
        }

		// The winning curve's segment index is kept so that T is recomputed below on that same
		// segment.
		int nClosestBezierCurveGOSegment = -1;
		int nClosestBezierCurveGOIndex = 0;
		float fClosestDistance = Mathf.Infinity;
		
		for (int i = 0; i < acBezierCurveGOs.Count; i++)
		{
			List<float> afClosestDistance = acBezierCurveGOs[i].CalculateClosestDistance(transform.position);
			float fCurveClosestT = acBezierCurveGOs[i].CalculateClosestT(transform.position, (int)afClosestDistance[1]);
			float fCurveDistance = (acBezierCurveGOs[i].CalculatePoint(fCurveClosestT) - transform.position).magnitude;
			
			if (fCurveDistance < fClosestDistance)
			{
				fClosestDistance = fCurveDistance;
				nClosestBezierCurveGOSegment = (int)afClosestDistance[1];
				nClosestBezierCurveGOIndex = i;
			}
		}
		
		// T is computed again for the winning curve rather than being carried over from the loop.
		float fClosestT = acBezierCurveGOs[nClosestBezierCurveGOIndex].CalculateClosestT(transform.position, nClosestBezierCurveGOSegment);
        m_cBezierSplineGO = acBezierCurveGOs[nClosestBezierCurveGOIndex].Parent;
        m_position = m_cBezierSplineGO.CreatePosition(fClosestT);

        if (bSetTransformPosition)
        {
            Vector3 vecPosition = m_cBezierSplineGO.CalculatePoint(m_position.T);
            vecPosition.y = transform.position.y; // preserve the y height of the object, as we dont have a 2 point bezier curve going inwards
            transform.position = vecPosition;
        }

        return true;
    }

    /// <summary>
    /// Bounds-based public search with no exclusions and without searching below.
    /// </summary>
    public void Search(Bounds cAABB)
    {
        Search(false, cAABB, new BezierSplineGO.BezierSplineGOTypes[0]);
    }
    
    //
    // End AABB Search Functions
    //

    public void Attach(BezierSplineGO cBezierSplineGO, bool bAttachToStart = false, bool bAttachTransform = true)
    {
        // Without bAttachToStart, the spline's curves are scanned for the one nearest the
        // transform by element 0 of CalculateClosestDistance. This reads the first curve directly,
        // so the spline needs at least one curve; no type or bounds check is made.
        if (!bAttachToStart)
        {
            List<BezierSplineGO.BezierCurveGO> acBezierCurveGOs = new List<BezierSplineGO.BezierCurveGO>();

            acBezierCurveGOs.AddRange(cBezierSplineGO.BezierCurveGOs);

            List<float> afClosestDistance = acBezierCurveGOs[0].CalculateClosestDistance(transform.position);
            int nClosestBezierCurveGOIndex = 0;

            for (int i = 1; i < acBezierCurveGOs.Count; i++)
            {
                List<float> afConsiderClosestDistance = acBezierCurveGOs[i].CalculateClosestDistance(transform.position);

                if (afClosestDistance[0] > afConsiderClosestDistance[0])
                {
                    afClosestDistance = afConsiderClosestDistance;

                    nClosestBezierCurveGOIndex = i;
                }
            }

			float fClosestT = acBezierCurveGOs[nClosestBezierCurveGOIndex].CalculateClosestT(transform.position, (int)afClosestDistance[1]);
            m_cBezierSplineGO = cBezierSplineGO;
            m_position = m_cBezierSplineGO.CreatePosition(fClosestT);
            if (bAttachTransform)
            {
                Vector3 vecPosition = m_cBezierSplineGO.CalculatePoint(m_position.T);
                vecPosition.y = transform.position.y; // preserve the y height of the object, as we dont have a 2 point bezier curve going inwards
                transform.position = vecPosition;
            }
        }
        else
        {
            // Attaching at the start uses a T of 0 directly.
            m_cBezierSplineGO = cBezierSplineGO;
            m_position = m_cBezierSplineGO.CreatePosition(0.0f);
            if (bAttachTransform)
            {
                Vector3 vecPosition = m_cBezierSplineGO.CalculatePoint(m_position.T);
                vecPosition.y = transform.position.y; // preserve the y height of the object, as we dont have a 2 point bezier curve going inwards
                transform.position = vecPosition;
            }
        }
    }

    /// <summary>
    /// Takes over another controller's spline and position; the transform is not moved.
    /// </summary>
    protected void Mirror(BezierSplineGOController cMirror)
    {
        m_cBezierSplineGO = cMirror.BezierSplineGO;
        m_position = cMirror.m_position;
    }
}

/*
 * Binds a character to a Bezier spline and tracks where it stands along it. It also keeps the
 * character's facing direction, a bounding box that grows as parts are added, and whether it
 * overlaps other characters on the same spline. Every instance adds itself to a static list in
 * Awake and removes itself in OnDestroy; overlap queries scan that list for Slig characters on the
 * current spline whose Type bits match m_eBlockedBy. Each Update records the previous spline
 * position, runs the inherited bounds search again when the box no longer touches the current
 * spline, and rebuilds the overlap list for Sligs. Move turns a world-space delta into travel
 * along the spline tangent and returns the world offset for the caller to apply; the Search
 * overloads rebind to a spline and work out the facing again.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SmartSplineController : BezierSplineGOController
{
    /// <summary>
    /// When true, Update searches for a new spline whenever AABB stops intersecting the current
    /// spline's bounds, unless the character is being positioned off spline.
    /// </summary>
    public bool m_bAutomaticBoundSearchEnabled = true;
    /// <summary>
    /// Only enables the search that runs when PositioningOffSpline is switched back to false.
    /// </summary>
    public bool m_bPositioningOffSplineSearchEnabled = false;

	public bool m_bPositioningOffSpline = false;
	public bool m_bRotatingOffSpline = false;

	/// <summary>
	/// Set by the Search overloads, EvaluateDirection and Mirror: true when the transform's yaw is
	/// within 90 degrees of the spline tangent at the current T.
	/// </summary>
	public bool m_bFacingRight = false;
	
    /// <summary>
    /// Signed distance along the spline from the last Move: the move delta projected onto the unit
    /// tangent.
    /// </summary>
    public float m_fDeltaDistance = 0.0f;

    /// <summary>
    /// Used as a half-width: overlap tests treat DistanceFromStart plus and minus this value as the
    /// extent along the spline.
    /// </summary>
    public float m_fPlayerWidth;
    public bool m_bOverlappingLeft = false;
    public bool m_bOverlappingRight = false;
    /// <summary>
    /// Other controllers report IsBlocked or WillBecomeBlockedWithinRange only for candidates that
    /// have this flag set.
    /// </summary>
    public bool m_bBlocker = false;
    /// <summary>
    /// Bit mask tested against each candidate's Character.Type; a candidate counts only when the
    /// AND is nonzero, so a value of zero filters out every candidate.
    /// </summary>
    public Character.Types m_eBlockedBy; // Self defined blockers

    /// <summary>
    /// Captured at the start of Update before any search, so for the rest of the frame it still
    /// holds the position the previous frame left.
    /// </summary>
    public BezierSplineGO.Position m_sPositionLastFrame;

    /// <summary>
    /// Rebuilt by EvaluateOverlaps, which runs only for Slig characters; for other characters it
    /// keeps whatever contents it already had.
    /// </summary>
    public List<SmartSplineController> m_lstOverlappingPlayerControllers = new List<SmartSplineController>();

    public Character m_cCharacter = null;

    /// <summary>
    /// Grows through UpdateAABB and is reset by InitAABB, ReInitAABB or ResetAABB; Update and the
    /// Search overloads pass it to the spline bounds tests.
    /// </summary>
    private Bounds m_cAABB = new Bounds();


    //
    // PUBLIC PROPERTIES
    //



    public Bounds AABB
    {
        get
        {
            return m_cAABB;
        }
    }

    public bool PositioningOffSpline
    {
        get
        {
            return m_bPositioningOffSpline;
        }
        set
        {
            m_bPositioningOffSpline = value;

            // Rebinds to the nearest spline around AABB without moving the transform; the rotation
            // snaps to the tangent only when the character is not also rotating off spline.
            if (m_bPositioningOffSplineSearchEnabled && !m_bPositioningOffSpline)
            {
                // Make sure we are always on a spline after being positioned off spline.
                Search(false, false, !m_bRotatingOffSpline, false);
            }
        }
    }

    public bool RotatingOffSpline
    {
        get
        {
            return m_bRotatingOffSpline;
        }
        set
        {
            m_bRotatingOffSpline = value;

            // Turning off rotate-off-spline recomputes only the facing flag; the transform's
            // rotation is left unchanged.
            if (!m_bRotatingOffSpline)
            {
                EvaluateDirection(); //re-evaluate the direction of the spline then
            }
        }
    }

    public bool FacingRight
    {
        get
        {
            return m_bFacingRight;
        }
    }

    /// <summary>
    /// Registry of every live controller, filled in Awake and emptied in OnDestroy, and shared by
    /// all instances.
    /// </summary>
    private static List<SmartSplineController> m_lstPlayerControllers = new List<SmartSplineController>();
    /// <summary>
    /// Scratch list reused by GetPossibleOverlappingControllers, so the list it returns is
    /// overwritten by the next call from any controller.
    /// </summary>
    private static List<SmartSplineController> lstPossibleOverlappingControllers = new List<SmartSplineController>();

    //
    // INITIALIZATION
    //

    public void Awake()
    {
        m_lstPlayerControllers.Add(this);
        // May be null; overlap queries skip controllers that have no Character.
        m_cCharacter = GetComponent<Character>();
    }

    private void OnDestroy()
    {
        m_lstPlayerControllers.Remove(this);
    }

    //
    // UPDATE
    //

    private void Update()
    {
        m_sPositionLastFrame.Set(m_position.T, m_position.CurvePosition, m_position.DistanceFromStart);
        // Runs the inherited bounds search with no excluded types; it rebinds and moves the
        // transform only when the nearest intersecting curve belongs to another spline.
        if (m_bAutomaticBoundSearchEnabled && !PositioningOffSpline && BezierSplineGO != null && !BezierSplineGO.AABBIntersects(AABB))
            Search(false, AABB);

        if (m_cCharacter is Slig)
            EvaluateOverlaps();
    }


    public bool IsOverlapping
    {
        get
        {
            if (m_lstOverlappingPlayerControllers.Count > 0)
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// True when any controller that the last EvaluateOverlaps found overlapping is a blocker.
    /// </summary>
    public bool IsBlocked
    {
        get
        {
            for (int i = 0; i < m_lstOverlappingPlayerControllers.Count; i++)
            {
                if (m_lstOverlappingPlayerControllers[i].m_bBlocker)
                    return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Projects this controller's leading edge fRange ahead in its facing direction and reports the
    /// first blocker candidate whose near edge that projected edge reaches. Example, facing right:
    /// at distance 10 with width 0.5 and range 2 the edge is at 12.5; a blocker at 13 with width
    /// 0.5 has its left edge at 12.5, so it is returned through the ref argument. When the method
    /// returns false, cBlockingController is left untouched.
    /// </summary>
    public bool WillBecomeBlockedWithinRange(float fRange, ref SmartSplineController cBlockingController)
    {
        List<SmartSplineController> potentialControllers = GetPossibleOverlappingControllers();

        // Facing left turns the range into backward travel, so the same sums below move toward the
        // start of the spline.
        if (!FacingRight) fRange *= -1;

        for (int i = 0; i < potentialControllers.Count; i++)
        {
            if (FacingRight && m_position.DistanceFromStart + fRange + m_fPlayerWidth >= potentialControllers[i].m_position.DistanceFromStart - potentialControllers[i].m_fPlayerWidth
                || !FacingRight && m_position.DistanceFromStart + fRange - m_fPlayerWidth <= potentialControllers[i].m_position.DistanceFromStart + potentialControllers[i].m_fPlayerWidth)
            {
                if (potentialControllers[i].m_bBlocker)
                {
                    cBlockingController = potentialControllers[i];
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Shifts this controller's span by fRange in its facing direction and returns true if any
    /// candidate's span touches it; both spans use this controller's m_fPlayerWidth. Example: at 10
    /// with width 1 and range 3 facing right, the span is 12 to 14; a candidate at 14.5 has its
    /// left edge at 13.5, inside that span, so the result is true.
    /// </summary>
    public bool WillOverlapWithinRange(float fRange)
    {
        List<SmartSplineController> potentialControllers = GetPossibleOverlappingControllers();

        if (!FacingRight) fRange *= -1;

        for (int i = 0; i < potentialControllers.Count; i++)
        {
            if (potentialControllers[i].m_position.DistanceFromStart - m_fPlayerWidth <= m_position.DistanceFromStart + fRange + m_fPlayerWidth && potentialControllers[i].m_position.DistanceFromStart - m_fPlayerWidth >= m_position.DistanceFromStart + fRange - m_fPlayerWidth ||
                m_position.DistanceFromStart + fRange - m_fPlayerWidth >= potentialControllers[i].m_position.DistanceFromStart - m_fPlayerWidth && m_position.DistanceFromStart + fRange - m_fPlayerWidth <= potentialControllers[i].m_position.DistanceFromStart + m_fPlayerWidth)
            {
                return true;
            }
        }

        return false; //No overlapping potentialControllers found
    }

    /// <summary>
    /// Collects the Slig controllers on this controller's spline, excluding itself, whose Type
    /// shares a bit with m_eBlockedBy. It returns the static scratch list, so callers that keep the
    /// result must copy it.
    /// </summary>
    public List<SmartSplineController> GetPossibleOverlappingControllers()
    {
        lstPossibleOverlappingControllers.Clear();

        for (int i = 0; i < m_lstPlayerControllers.Count; i++)
        {
            SmartSplineController cController = m_lstPlayerControllers[i];
            Character character = cController.m_cCharacter;
            if (character != null && character is Slig)
            {
                if (cController != this && cController.BezierSplineGO == BezierSplineGO && (character.Type & m_eBlockedBy) != 0)
                {
                    lstPossibleOverlappingControllers.Add(cController);
                }
            }
        }

        return lstPossibleOverlappingControllers;
    }

    /// <summary>
    /// Copies the candidates first because the scratch list is shared, then drops each one whose
    /// span lies fully outside this controller's span; the candidate's span is centred on its
    /// distance and uses this controller's width.
    /// </summary>
    private void EvaluateOverlaps()
    {
        m_lstOverlappingPlayerControllers.Clear();
        m_lstOverlappingPlayerControllers.AddRange(GetPossibleOverlappingControllers());

        for (int i = m_lstOverlappingPlayerControllers.Count - 1; i >= 0; i--)
        {
            if (m_lstOverlappingPlayerControllers[i].m_position.DistanceFromStart + m_fPlayerWidth < m_position.DistanceFromStart - m_fPlayerWidth ||
                m_lstOverlappingPlayerControllers[i].m_position.DistanceFromStart - m_fPlayerWidth > m_position.DistanceFromStart + m_fPlayerWidth)
            {
                m_lstOverlappingPlayerControllers.RemoveAt(i);
            }
        }

        // Sides come only from the overlaps that remain; a candidate at exactly the same distance
        // sets neither flag.
        m_bOverlappingLeft = false;
        m_bOverlappingRight = false;

        for (int i = 0; i < m_lstOverlappingPlayerControllers.Count; i++)
        {
            if (m_lstOverlappingPlayerControllers[i].m_position.DistanceFromStart > m_position.DistanceFromStart)
            {
                m_bOverlappingRight = true;
            }
            else if (m_lstOverlappingPlayerControllers[i].m_position.DistanceFromStart < m_position.DistanceFromStart)
            {
                m_bOverlappingLeft = true;
            }
        }
    }

    //
    // UTILITIES
    //

    public void InitAABB()
    {
        // Resets to a default Bounds, which is a zero-size box at the world origin.
        m_cAABB = new Bounds();
    }

    public void ReInitAABB(Vector3 vecPos)
    {
        // Collapses the box to zero size at vecPos, so later UpdateAABB calls grow it from that
        // point.
        m_cAABB.SetMinMax(vecPos, vecPos);
    }

    public void UpdateAABB(Bounds cBounds)
    {
        // Encapsulate only grows the box; it never shrinks until one of the reset methods runs.
        m_cAABB.Encapsulate(cBounds);
    }

    public void ResetAABB(Bounds cBound)
    {
        m_cAABB.SetMinMax(cBound.min, cBound.max);
    }

    /// <summary>
    /// Advances along the spline by the part of vecMoveDelta that lies along the unit tangent at
    /// the current T, and updates m_position. It does not move the transform; the returned vector
    /// is the world offset to the new point. Example: with tangent (1,0,0), a delta of
    /// (0.3,0.5,0.2) travels 0.3 along the spline, adds 0.5 to the height and drops the 0.2.
    /// </summary>
    public Vector3 Move(Vector3 vecMoveDelta, bool bLockRotationToSpline = true)
    {
        Vector3 curveTangent = BezierSplineGO.CalculateTangent(m_position.T).normalized;
        m_fDeltaDistance = Vector3.Dot(vecMoveDelta, curveTangent);

        // The returned Vector4 carries the new point in xyz and the new T in w; the assignment
        // below keeps only xyz.
        Vector4 n = BezierSplineGO.Move(m_position.T, m_fDeltaDistance);

        m_position = BezierSplineGO.CreatePosition(n.w);

        Vector3 vecPosition = n;
        vecPosition.y = transform.position.y + vecMoveDelta.y; // preserve the y height of the object, as we dont have a 2 point bezier curve going inwards

        // With the lock set, the transform faces along the tangent at the old T, turned 180
        // degrees when facing left; EvaluateDirection then compares that rotation with the tangent
        // at the new T.
        if (bLockRotationToSpline)
        {
            Quaternion vecAngle = Quaternion.LookRotation(curveTangent, Vector3.up);

            if (!m_bFacingRight)
            {
                Vector3 vecTemp = vecAngle.eulerAngles;
                vecTemp.y += 180.0f;
                vecAngle.eulerAngles = vecTemp;
            }

            transform.rotation = vecAngle;
        }

        EvaluateDirection();

        //Return the delta move
        return (vecPosition - transform.position);
    }

    //
    // AUTOMATIC BEZIER SPLINE SEARCHING FUNCTIONS
    //

    public bool Search(bool searchBelow, params BezierSplineGO.BezierSplineGOTypes[] aeExcludeTypes)
    {
        // Uses the bounds-based base search with AABB. On a switch to another spline, facing is
        // set from the yaw difference between the transform and the tangent, and the transform
        // snaps to the tangent, flipped 180 degrees when facing left. Example: a transform yaw of
        // 180 and a tangent yaw of 0 give a delta of -180, so facing becomes left and the yaw
        // stays at 180.
        if (base.Search(searchBelow, AABB, aeExcludeTypes))
        {
            Vector3 tangent = BezierSplineGO.CalculateTangent(m_position.T);
            Quaternion vecAngle = Quaternion.LookRotation(tangent, Vector3.up);

            float delta = Mathf.DeltaAngle(transform.rotation.eulerAngles.y, vecAngle.eulerAngles.y);
            
            if (delta > -90.0f && delta < 90.0f)
            {
                m_bFacingRight = true;
            }
            else
            {
                m_bFacingRight = false;
                vecAngle = Quaternion.AngleAxis(vecAngle.eulerAngles.y + 180, Vector3.up);
            }
			
			transform.rotation = vecAngle;
			
            return true;
        }

        return false;
    }

    public bool Search(bool searchBelow, bool bSetTransformPosition, bool bSetTransformRotation, bool bIgnoreCurrentBezierSpline = false)
    {
        // The protected bounds search rebinds whenever any curve intersects AABB, even when that
        // curve is on the current spline. Rotation and facing are updated only on request, using
        // the same 90-degree rule as the other overload.
        if (base.Search(searchBelow, bSetTransformPosition, bIgnoreCurrentBezierSpline, AABB))
        {
            if (bSetTransformRotation)
            {
                Vector3 tangent = BezierSplineGO.CalculateTangent(m_position.T);
                Quaternion vecAngle = Quaternion.LookRotation(tangent, Vector3.up);

                float delta = Mathf.DeltaAngle(transform.rotation.eulerAngles.y, vecAngle.eulerAngles.y);
                
                if (delta > -90.0f && delta < 90.0f)
                {
                    m_bFacingRight = true;
                }
                else
                {
                    m_bFacingRight = false;
                    vecAngle = Quaternion.AngleAxis(vecAngle.eulerAngles.y + 180, Vector3.up);
                }
                
                transform.rotation = vecAngle;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Recomputes only the facing flag, from the current rotation and the tangent at T; when no
    /// spline is bound it leaves the flag unchanged.
    /// </summary>
    public void EvaluateDirection()
    {
        if (BezierSplineGO != null)
        {
            Vector3 tangent = BezierSplineGO.CalculateTangent(m_position.T);
            Quaternion vecAngle = Quaternion.LookRotation(tangent, Vector3.up);

            float delta = Mathf.DeltaAngle(transform.rotation.eulerAngles.y, vecAngle.eulerAngles.y);
            
            if (delta > -90.0f && delta < 90.0f)
            {
                m_bFacingRight = true;
            }
            else
            {
                m_bFacingRight = false;
            }                
        }
    }

    /// <summary>
    /// Copies the facing flag first, then the spline and position, from another controller.
    /// </summary>
    public void Mirror(SmartSplineController cMirror)
    {
        m_bFacingRight = cMirror.FacingRight;
        base.Mirror(cMirror);
    }

    /// <summary>
    /// The spline's tangent rotation at T, turned 180 degrees in yaw when facing left;
    /// RotationOpposite applies the turn in the other case instead.
    /// </summary>
    public Quaternion Rotation
    {
        get
        {
            Vector3 euler = BezierSplineGO.CalculateTangentRotation(m_position.T, false).eulerAngles;
            if (!FacingRight) euler.y -= 180.0f;
            return Quaternion.Euler(euler);
        }
    }

    public Quaternion RotationOpposite
    {
        get
        {
            Vector3 euler = BezierSplineGO.CalculateTangentRotation(m_position.T, false).eulerAngles;            
            if (FacingRight) euler.y -= 180.0f;
            return Quaternion.Euler(euler);
        }
    }

    public Vector3 CalculateNormal()
    {
        return BezierSplineGO.CalculateNormal(m_position.T);
    }

    //Debug
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireCube(m_cAABB.center, m_cAABB.size);
    }
}

/*
 * Joins cubic Bézier curves end to end into one spline addressed by a global parameter t, where
 * the integer part of t picks the curve and the fractional part is the position inside it. Awake
 * initialises each nested curve with its index as its t offset, bakes its control-point
 * GameObjects into stored positions, sums the curve lengths, merges their bounds and can sample a
 * lookup table of points. Distance walking goes through two Position structs: the spline one wraps
 * the curve one, which keeps an index into that curve's table of arc-length markers, so leftover
 * distance is carried from curve to curve. Enabled instances sit in a static registry, and a
 * coroutine started by Start, and started again on later enables, refreshes a visibility flag
 * against the camera frustum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Spline/BezierSplineGO")]
[System.Serializable]
public class BezierSplineGO : MonoBehaviour
{
    public List<BezierSplineGO> m_lstForegroundSplines = new List<BezierSplineGO>();
    public List<BezierSplineGO> m_lstBackgroundSplines = new List<BezierSplineGO>();

    /// <summary>
    /// A point on the spline: global t, the matching position inside its curve, and the arc length
    /// from the start of the first curve.
    /// </summary>
    public struct Position
    {
        [SerializeField]
        public float m_t;
        [SerializeField]
        public BezierCurveGO.Position m_curvePosition;
        [SerializeField]
        public float m_distanceFromStart;

        public Position(float t, BezierCurveGO.Position curvePosition, float distanceFromStart)
        {
            this.m_t = t;
            this.m_curvePosition = curvePosition;
            this.m_distanceFromStart = distanceFromStart;
        }

        public float T
        {
            get { return m_t; }
        }

        public BezierCurveGO.Position CurvePosition
        {
            get { return m_curvePosition; }
        }

        public float DistanceFromStart
        {
            get { return m_distanceFromStart; }
        }

        /// <summary>
        /// Overwrites all three fields in place; called on a copy of the struct, such as one read
        /// through a property, the change does not reach the original.
        /// </summary>
        public void Set(float t, BezierCurveGO.Position curvePosition, float distanceFromStart)
        {
            this.m_t = t;
            this.m_curvePosition = curvePosition;
            this.m_distanceFromStart = distanceFromStart;
        }
    }

    /// <summary>
    /// Static because it needs no instance data: t 0, start of a curve, distance 0.
    /// </summary>
    public static Position StartPosition
    {
        get
        {
            return new Position(0, BezierCurveGO.StartPosition, 0);
        }
    }

    /// <summary>
    /// t equals the curve count, the curve part is the last curve's end and the distance is the
    /// whole Length; needs at least one curve.
    /// </summary>
    public Position EndPosition
    {
        get
        {
            return new Position(MaxT, m_lstBezierCurveGOs[m_lstBezierCurveGOs.Count - 1].EndPosition, Length);
        }
    }

    /// <summary>
    /// Builds a full Position by summing the lengths of all curves before the one that t falls in,
    /// then adding the distance inside that curve. Example: curve lengths 4 and 6, t = 1.5, and
    /// curve 1 reports 3 at local t 0.5, so the result is 4 + 3 = 7.
    /// </summary>
    public Position CreatePosition(float t)
    {
        int curveIndex = GetCurveIndex(t);
        // GetCurveIndex maps t from MaxT up to MaxT + 1 onto the last curve, so only larger t
        // lands here and clamps to the end.
        if (curveIndex >= m_lstBezierCurveGOs.Count)
        {
            return EndPosition;
        }
        float distanceOfPreviousCurves = 0;
        for (int i = 0; i< curveIndex; i++)
        {
            distanceOfPreviousCurves += m_lstBezierCurveGOs[i].Length;
        }
        // NormalizeT turns the global t into the curve's local t in [0,1].
        BezierCurveGO.Position curvePosition = m_lstBezierCurveGOs[curveIndex].CreatePosition(NormalizeT(t));
        distanceOfPreviousCurves += curvePosition.DistanceFromStart;
        return new Position(t, curvePosition, distanceOfPreviousCurves);
    }

    public float CalculateDistanceFromStart(float t)
    {
        return CreatePosition(t).DistanceFromStart;
    }

    public float CalculateDistance(float t0, float t1)
    {
        // Argument order does not matter because of the absolute value.
        return Mathf.Abs(CreatePosition(t0).DistanceFromStart - CreatePosition(t1).DistanceFromStart);
    }

    /// <summary>
    /// Walks backwards by arc length. Inside a curve the work is done by the curve's own
    /// SubtractDistance; across curves the leftover distance is carried to the previous curve's
    /// end. Negative distances are sent to AddDistance, and running past the first curve clamps to
    /// StartPosition.
    /// </summary>
    public Position SubtractDistance(Position position, float subDistance)
    {
        if (subDistance < 0)
        {
            return AddDistance(position, -subDistance);
        }
        int curveIndex = GetCurveIndex(position.T);
        if (curveIndex >= m_lstBezierCurveGOs.Count)
        {
            // A t beyond the last curve is first clamped onto the spline's end.
            position = EndPosition;
            curveIndex = m_lstBezierCurveGOs.Count - 1;
        }
        BezierCurveGO.Position curvePosition = position.CurvePosition;
        // Despite its name this holds the distance from the position to the end of the current
        // curve, so the target below is measured backwards from that curve's end.
        float currentCurveDistanceFromStart = m_lstBezierCurveGOs[curveIndex].Length - curvePosition.DistanceFromStart;
        // Example: curve lengths 4 and 6, position in curve 1 at curve distance 3, subtract 5.
        // Remaining to the end is 6 - 3 = 3 and the target is 8. 8 is not below 6, so the target
        // drops to 2 from the end of curve 0, and 2 < 4 gives a point 2 before curve 0's end.
        float currentCurveTargetDistance = currentCurveDistanceFromStart + subDistance;
        for (int i = curveIndex; i >= 0; i--)
        {
            if (currentCurveTargetDistance < m_lstBezierCurveGOs[i].Length)
            {
                // On the first pass this subtracts exactly subDistance. Later the value before the
                // subtraction is 0 and curvePosition is the previous curve's end, so the whole
                // remaining target is subtracted from there.
                curvePosition = m_lstBezierCurveGOs[i].SubtractDistance(curvePosition, currentCurveTargetDistance - currentCurveDistanceFromStart);
                // The spline distance is derived from the input position, not added up again from
                // the curves.
                return new Position(i + curvePosition.T, curvePosition, position.DistanceFromStart - subDistance);
            }
            if (i > 0)
            {
                currentCurveTargetDistance -= m_lstBezierCurveGOs[i].Length;
                // Restarts from the end of the earlier curve, whose remaining distance to its own
                // end is 0.
                curvePosition = m_lstBezierCurveGOs[i - 1].EndPosition;
                currentCurveDistanceFromStart = 0;
            }
        }
        // The distance reached past the start of the first curve.
        return StartPosition;
    }

    public float SubtractDistance(float t, float subDistance)
    {
        return SubtractDistance(CreatePosition(t), subDistance).T;
    }

    /// <summary>
    /// Walks forwards by arc length. The target distance, counted from the current curve's start,
    /// is reduced by each curve length until it fits inside a curve; going past the last curve
    /// gives EndPosition.
    /// </summary>
    public Position AddDistance(Position position, float addDistance)
    {
        if (addDistance < 0)
        {
            return SubtractDistance(position, -addDistance);
        }
        int curveIndex = GetCurveIndex(position.T);
        if (curveIndex >= m_lstBezierCurveGOs.Count)
        {
            return EndPosition;
        }
        
        BezierCurveGO.Position curvePosition = position.CurvePosition;
        // Example: curve lengths 4 and 6, position at curve distance 2 in curve 0, add 5. The
        // target is 7, which is not below 4, so it becomes 3 measured from the start of curve 1,
        // giving t = 1 + that curve's local t and a spline distance of 2 + 5 = 7.
        float currentCurveTargetDistance = curvePosition.DistanceFromStart + addDistance;
        for (int i = curveIndex; i < m_lstBezierCurveGOs.Count; i++)
        {
            if (currentCurveTargetDistance < m_lstBezierCurveGOs[i].Length)
            {
                // On the first pass this adds exactly addDistance; after a curve change
                // curvePosition is the start, so the whole remaining target is added.
                curvePosition = m_lstBezierCurveGOs[i].AddDistance(curvePosition, currentCurveTargetDistance - curvePosition.DistanceFromStart);
                return new Position(i + curvePosition.T, curvePosition, position.DistanceFromStart + addDistance);
            }
            currentCurveTargetDistance -= m_lstBezierCurveGOs[i].Length;
            curvePosition = BezierCurveGO.StartPosition;
        }
        return EndPosition;
    }

    public float AddDistance(float t, float addDistance)
    {
        return AddDistance(CreatePosition(t), addDistance).T;
    }

    /// <summary>
    /// The values are distinct powers of two: 1, 2, 4 and 8.
    /// </summary>
    public enum BezierSplineGOTypes
    {
        character = 1,
        NPC = 2,
        camera = 4,
        lift = 8
    }

    /// <summary>
    /// Frustum planes shared by all instances and recomputed at most once per frame, by whichever
    /// instance's coroutine first runs in that frame; frameNumber records which frame that was.
    /// </summary>
    private static Plane[] planes;

    [SerializeField]
    private BezierSplineGOTypes m_eType;
    public Vector3 m_vecSnapOffset = Vector3.zero;
    /// <summary>
    /// Sample count passed to every curve's Init; it sets the first sampling pass that decides how
    /// many samples the curve finally keeps.
    /// </summary>
    private int m_nPrecision = 16;
    /// <summary>
    /// Union of the curve boxes, built in Awake; used for the frustum test and the spline-level
    /// AABB queries.
    /// </summary>
    private Bounds m_cAABB;
    [SerializeField]
    private Vector3 m_vecSnap;
    /// <summary>
    /// Sum of the curve lengths, which come from each curve's distance markers; stays 0 when the
    /// spline has no curves.
    /// </summary>
    private float m_fLength;
    [SerializeField]
    List<BezierCurveGO> m_lstBezierCurveGOs;

    public bool m_bBackgroundLayer = false;

    /// <summary>
    /// Scratch array written by BezierCurveGO.CalculatePointAndTangent. It is static, so every
    /// curve of every spline overwrites the same four slots on each call.
    /// </summary>
    private static Vector3[] vecPosList = new Vector3[4];

    public BezierSplineGOTypes Type
    {
        get { return m_eType; }
        set { m_eType = value; }
    }

    public Bounds AABB
    {
        get { return m_cAABB; }
        set { m_cAABB = value; }
    }

    public Vector3 SnapVector
    {
        get { return m_vecSnap; }
        set { m_vecSnap = value; }
    }

    public Vector3 SnapOffsetVector
    {
        get { return m_vecSnapOffset; }
        set { m_vecSnapOffset = value; }
    }

    public int Precision
    {
        get { return m_nPrecision; }
        set { m_nPrecision = value; }
    }

    public float Length
    {
        get { return m_fLength; }
    }

    public List<BezierCurveGO> BezierCurveGOs
    {
        get { return m_lstBezierCurveGOs; }
    }

    /// <summary>
    /// Registry of instances, filled in Awake and OnEnable and emptied in OnDisable and OnDestroy.
    /// </summary>
    private static List<BezierSplineGO> m_lstBezierSplineGOs = new List<BezierSplineGO>();
    public static List<BezierSplineGO> BezierSplineGOs
    {
        // Returns the live list itself, so callers see later additions and removals.
        get { return m_lstBezierSplineGOs; }
    }

    public bool BackgroundLayer
    {
        get { return m_bBackgroundLayer; }
    }

    /// <summary>
    /// The curve count, which is also the largest global t.
    /// </summary>
    public int MaxT
    {
        get { return m_lstBezierCurveGOs.Count; }
    }
    /// <summary>
    /// When set, Awake samples m_numPrecalcPositions points at evenly spaced t, and CalculatePoint
    /// reads them back, lerping between neighbours if m_bLerpPositions is set.
    /// </summary>
    public bool m_bPrecalcPositions = false;
    public int m_numPrecalcPositions = 64;
    public bool m_bLerpPositions = true;
    private Vector3[] m_precalcPosList;


    [SerializeField]
    private bool m_UpdateOnlyWhenVisible = false;

    /// <summary>
    /// Starts true, so the spline counts as visible until the coroutine's first pass.
    /// </summary>
    private bool mVisible = true;

    public bool UpdateOnlyWhenVisible
    {
        get { return m_UpdateOnlyWhenVisible; }
        set { m_UpdateOnlyWhenVisible = value; }
    }

    public bool isVisible
    {
        get { return mVisible; }
    }

    private static int frameNumber = 0;

    /// <summary>
    /// Set by Start, so OnEnable only starts a loop of its own once Start has already started one.
    /// </summary>
    private bool m_bStarted = false;

    void Start()
    {
        m_bStarted = true;
        StartCoroutine(MyUpdate());
    }

    void OnEnable()
    {
        // Awake has already added this instance, so the check keeps the first OnEnable from adding
        // a duplicate.
        if (!m_lstBezierSplineGOs.Contains(this))
        {
            m_lstBezierSplineGOs.Add(this);
        }
        // On the first enable Start has not run yet and starts the loop itself.
        if (m_bStarted)
        {
            StartCoroutine(MyUpdate());
        }
    }


    /// <summary>
    /// Refreshes mVisible in an endless loop. When culling is off the flag is simply held true;
    /// otherwise the spline AABB is tested against the shared frustum planes. The random wait of
    /// 0.1 to 0.2 seconds staggers instances across frames, so isVisible can lag camera movement by
    /// up to that long.
    /// </summary>
    IEnumerator MyUpdate()
    {
        while (true)
        {
            if (m_UpdateOnlyWhenVisible)
            {
                if (frameNumber != Time.frameCount)
                {
                    // Only check CalculateFrustumPlanes once per frame!
                    frameNumber = Time.frameCount;

                    // Run CalculateFrustumPlanes here
                    planes = GeometryUtility.CalculateFrustumPlanes(App.camera.camera);
                }

                mVisible = GeometryUtility.TestPlanesAABB(planes, m_cAABB);
            }
            else
            {
                mVisible = true;
            }

            // Wait between 0.1 and 0.2 seconds before repeating
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
        }
    }

    /// <summary>
    /// Turns each curve box into its corner points with Box.CalculatePoints and builds one box
    /// around all of them with Box.CalculateBounds. Awake only calls it when there is at least one
    /// curve.
    /// </summary>
    private void CalculateAABB()
    {
        List<Bounds> lstAABBs = new List<Bounds>();
        for (int i = 0; i < BezierCurveGOs.Count; i++)
        {
            lstAABBs.Add(BezierCurveGOs[i].AABB);
        }
        List<Vector3> lstPoints = new List<Vector3>();
        for (int i = 0; i < lstAABBs.Count; i++)
        {
            lstPoints.AddRange(Box.CalculatePoints(lstAABBs[i].center, lstAABBs[i].extents));
        }
        AABB = Box.CalculateBounds(lstPoints);
    }

    /// <summary>
    /// Curve lengths are only valid after each curve's Init has run, so Awake calls this after the
    /// Init loop.
    /// </summary>
    private void CalculateLength()
    {
        m_fLength = 0;
        for (int i = 0; i < m_lstBezierCurveGOs.Count; i++)
        {
            m_fLength += m_lstBezierCurveGOs[i].Length;
        }
    }

    /// <summary>
    /// Floors t to a curve index, with t exactly at the end mapped onto the last curve. With 3
    /// curves, t = 2.7 gives 2, t = 3.0 gives 2 and t = 4.2 gives 4, which callers such as
    /// CreatePosition check against the curve count.
    /// </summary>
    private int GetCurveIndex(float fT)
    {
        if (Mathf.Floor(fT) == MaxT)
        {
            return MaxT - 1;
        }
        return (int)Mathf.Floor(fT);
    }

    private BezierCurveGO GetCurve(float fT)
    {
        return m_lstBezierCurveGOs[GetCurveIndex(fT)];
    }


    /// <summary>
    /// Steps along the spline with a first-order approximation: the t change is the displacement
    /// divided by the tangent length at the current point, taken on the current curve. A step that
    /// would leave [0, MaxT] is dropped, so the point stays put. The result packs the new position
    /// into x, y and z and the new global t into w.
    /// </summary>
    public Vector4 Move(float fT, float fDisplacement)
    {
        BezierCurveGO cBezierCurveGO = GetCurve(fT);
        float fNormalT = NormalizeT(fT);
        float fTDelta = cBezierCurveGO.CalculateTDelta(fNormalT, fDisplacement);
        if (fT + fTDelta < 0 || fT + fTDelta > MaxT)
        {
            fTDelta = 0;
        }
        float newT = fT + fTDelta;
        // If the step crossed into another curve, the point has to come from that curve.
        if (Math.Floor(fT) != Mathf.Floor(newT))
        {
            cBezierCurveGO = GetCurve(newT);
        }
        Vector3 vecNewPosition = cBezierCurveGO.CalculatePoint(NormalizeT(newT));

        return new Vector4(vecNewPosition.x, vecNewPosition.y, vecNewPosition.z, newT);
    }

    /// <summary>
    /// Gives the local t inside the curve picked by GetCurveIndex. Normally it is the fractional
    /// part, but at the end the whole last unit is kept: with 3 curves, t = 3.0 gives 3 -
    /// floor(2.0) = 1, the end of the last curve rather than 0.
    /// </summary>
    private float NormalizeT(float fT)
    {
        if ((int)fT == MaxT)
        {
            return fT - Mathf.Floor(fT - 1);
        }
        return fT - Mathf.Floor(fT);
    }

    /// <summary>
    /// With the table on, the sample index is t divided by the sample spacing. Example: 2 curves
    /// and 64 samples give a spacing of 0.03125, and t = 1.0 reads sample 32 with an interp of 0.
    /// The last sample sits at t = 63 × 0.03125 = 1.96875. Vector3.Lerp clamps its factor to [0,1],
    /// so t = 2.0, clamped to index 62 with an interp of 2, returns sample 63 rather than the true
    /// end.
    /// </summary>
    public Vector3 CalculatePoint(float fT)
    {
        if (m_bPrecalcPositions)
        {
            float deltaT = ((float)MaxT) / ((float)m_numPrecalcPositions);
            int iPosIndex = (int)(fT / deltaT);
            if(iPosIndex < 0)
            {
                iPosIndex = 0;
            }
            if(m_bLerpPositions)
            {
                if (iPosIndex > m_numPrecalcPositions - 2)
                {
                    iPosIndex = m_numPrecalcPositions - 2;
                }
                float interp = (fT - deltaT * iPosIndex) / deltaT;
                return Vector3.Lerp(m_precalcPosList[iPosIndex], m_precalcPosList[iPosIndex + 1], interp);
            }
            else
            {
                if (iPosIndex >= m_numPrecalcPositions)
                {
                    iPosIndex = m_numPrecalcPositions - 1;
                }
                return m_precalcPosList[iPosIndex];
            }
        }
        // Without the table the point comes straight from the curve's cubic formula.
        BezierCurveGO cBezierCurveGO = GetCurve(fT);
        float fNormalT = NormalizeT(fT);
        return cBezierCurveGO.CalculatePoint(fNormalT);
    }

    /// <summary>
    /// A horizontal normal: the curve tangent crossed with world up, normalised.
    /// </summary>
    public Vector3 CalculateNormal(float fT)
    {
        BezierCurveGO cBezierCurveGO = GetCurve(fT);
        float fNormalT = NormalizeT(fT);
        return cBezierCurveGO.CalculateNormal(fNormalT);
    }

    /// <summary>
    /// Each curve spans one unit of global t, so the local delta the curve returns is also the
    /// global delta.
    /// </summary>
    public float CalculateTDelta(float fT, float fDisplacement)
    {
        BezierCurveGO cBezierCurveGO = GetCurve(fT);
        float fNormalT = NormalizeT(fT);
        return cBezierCurveGO.CalculateTDelta(fNormalT, fDisplacement);
    }

    public Vector3 CalculateTangent(float fT)
    {
        BezierCurveGO cBezierCurveGO = GetCurve(fT);
        float fNormalT = NormalizeT(fT);
        return cBezierCurveGO.CalculateTangent(fNormalT);
    }

    /// <summary>
    /// The tangent always comes from the curve formula; only the position uses the table when it is
    /// on, with the same indexing as CalculatePoint.
    /// </summary>
    public Vector3 CalculatePointAndTangent(float fT, ref Vector3 outTangent)
    {
        BezierCurveGO cBezierCurveGO = GetCurve(fT);
        float fNormalT = NormalizeT(fT);
        if (m_bPrecalcPositions)
        {
            outTangent = cBezierCurveGO.CalculateTangent(fNormalT);
            float deltaT = ((float)MaxT) / ((float)m_numPrecalcPositions);
            int iPosIndex = (int)(fT / deltaT);
            if (iPosIndex < 0)
            {
                iPosIndex = 0;
            }
            if (m_bLerpPositions)
            {
                if (iPosIndex > m_numPrecalcPositions - 2)
                {
                    iPosIndex = m_numPrecalcPositions - 2;
                }
                float interp = (fT - deltaT * iPosIndex) / deltaT;
                return Vector3.Lerp(m_precalcPosList[iPosIndex], m_precalcPosList[iPosIndex + 1], interp);
            }
            else
            {
                if (iPosIndex >= m_numPrecalcPositions)
                {
                    iPosIndex = m_numPrecalcPositions - 1;
                }
                return m_precalcPosList[iPosIndex];
            }
        }
        return cBezierCurveGO.CalculatePointAndTangent(fNormalT, ref outTangent);
    }

    /// <summary>
    /// Faces along the tangent with world up. The inverse option turns the yaw by 180 degrees so
    /// the rotation faces back along the spline.
    /// </summary>
    public Quaternion CalculateTangentRotation(float fT, bool bInverse = false)
    {
        Vector3 vecTangent = CalculateTangent(fT);
        Quaternion cLookRotation = Quaternion.LookRotation(vecTangent, Vector3.up);
        if (bInverse)
        {
            Vector3 vecEuler = cLookRotation.eulerAngles;
            if (bInverse)
            {
                vecEuler.y = vecEuler.y - 180;
                cLookRotation = Quaternion.Euler(vecEuler);
            }
            return cLookRotation;
        }
        else
        {
            return cLookRotation;
        }
    }


    /// <summary>
    /// Collects, in spline order, every curve whose box contains the point; a new list is built on
    /// each call and may be empty.
    /// </summary>
    public List<BezierCurveGO> GetBezierCurvesContaining(Vector3 vecPoint)
    {
        List<BezierCurveGO> lstBezierCurveGO = new List<BezierCurveGO>();
        for (int i = 0; i < m_lstBezierCurveGOs.Count; i++)
        {
            if (m_lstBezierCurveGOs[i].AABBContains(vecPoint))
            {
                lstBezierCurveGO.Add(m_lstBezierCurveGOs[i]);
            }
        }
        return lstBezierCurveGO;
    }

    public List<BezierCurveGO> GetBezierCurvesIntersecting(Bounds bounds)
    {
        List<BezierCurveGO> lstBezierCurveGO = new List<BezierCurveGO>();
        for (int i = 0; i < m_lstBezierCurveGOs.Count; i++)
        {
            if (m_lstBezierCurveGOs[i].AABBIntersects(bounds))
            {
                lstBezierCurveGO.Add(m_lstBezierCurveGOs[i]);
            }
        }
        return lstBezierCurveGO;
    }

    /// <summary>
    /// Uses the curve test that also accepts points above the box.
    /// </summary>
    public List<BezierCurveGO> GetBezierCurvesContainingOrAbove(Vector3 vecPoint)
    {
        List<BezierCurveGO> lstBezierCurveGO = new List<BezierCurveGO>();
        for (int i = 0; i < m_lstBezierCurveGOs.Count; i++)
        {
            if (m_lstBezierCurveGOs[i].AABBContainsOrAbove(vecPoint))
            {
                lstBezierCurveGO.Add(m_lstBezierCurveGOs[i]);
            }
        }
        return lstBezierCurveGO;
    }

    public List<BezierCurveGO> GetBezierCurvesIntersectingOrAbove(Bounds bounds)
    {
        List<BezierCurveGO> lstBezierCurveGO = new List<BezierCurveGO>();
        for (int i = 0; i < m_lstBezierCurveGOs.Count; i++)
        {
            if (m_lstBezierCurveGOs[i].AABBIntersectsOrAbove(bounds))
            {
                lstBezierCurveGO.Add(m_lstBezierCurveGOs[i]);
            }
        }
        return lstBezierCurveGO;
    }

    public bool AABBContains(Vector3 vecPoint)
    {
        return m_cAABB.Contains(vecPoint);
    }

    public bool AABBIntersects(Bounds bounds)
    {
        return m_cAABB.Intersects(bounds);
    }

    /// <summary>
    /// Needs x and z within the box and y at or above its bottom, with no upper y limit, so any
    /// point straight above the box counts.
    /// </summary>
    public bool AABBContainsOrAbove(Vector3 vecPoint)
    {
        if (vecPoint.x >= m_cAABB.min.x)
        {
            if (vecPoint.x <= m_cAABB.max.x)
            {
                if (vecPoint.z >= m_cAABB.min.z)
                {
                    if (vecPoint.z <= m_cAABB.max.z)
                    {
                        if (vecPoint.y >= m_cAABB.min.y)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Overlap in x and z plus the other box's top at or above this box's bottom; a box anywhere
    /// above the footprint counts.
    /// </summary>
    public bool AABBIntersectsOrAbove(Bounds bounds)
    {
        if (bounds.max.x >= m_cAABB.min.x)
        {
            if (bounds.min.x <= m_cAABB.max.x)
            {
                if (bounds.max.z >= m_cAABB.min.z)
                {
                    if (bounds.min.z <= m_cAABB.max.z)
                    {
                        if (bounds.max.y >= m_cAABB.min.y)
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }
    


    /// <summary>
    /// Curves must be initialised in order: Init is given the curve's index as its t offset and
    /// builds its samples, markers and box from the control points, and baking afterwards swaps the
    /// GameObjects for stored positions. Length and AABB are then built from the initialised
    /// curves.
    /// </summary>
    void Awake()
    {
        if (m_lstBezierCurveGOs.Count > 0)
        {
            bool bLerp = false;
            float fTMin = 0;
            if (BezierCurveGOs.Count == 1)
            {
                // Only a spline made of a single curve allows Init to straighten a nearly straight
                // curve.
                bLerp = true;
            }
            for (int i = 0; i < BezierCurveGOs.Count; i++)
            {
                // Init copies the control-point list into the array that BakeControlPointPositions
                // later reads, so it has to come first.
                BezierCurveGOs[i].Init(this, m_vecSnap, m_vecSnapOffset, fTMin, Precision, bLerp);
                BezierCurveGOs[i].BakeControlPointPositions();
                fTMin = fTMin + 1;
            }
            CalculateLength();
            CalculateAABB();
        }

        m_lstBezierSplineGOs.Add(this);

        if (m_bPrecalcPositions)
        {
            // Cleared while sampling so that CalculatePoint evaluates the curves directly instead
            // of reading the table still being filled.
            m_bPrecalcPositions = false;
            float deltaT = ((float)MaxT) / ((float)m_numPrecalcPositions);
            m_precalcPosList = new Vector3[m_numPrecalcPositions];
            for (int i = 0; i < m_numPrecalcPositions; i++)
            {
                m_precalcPosList[i] = CalculatePoint(((float)i) * deltaT);
            }
            m_bPrecalcPositions = true;
        }
    }

    /// <summary>
    /// Curves that are already baked skip the work, so repeat calls do nothing to them.
    /// </summary>
    public void BakeControlPoints()
    {
        for (int i = 0; i < BezierCurveGOs.Count; i++)
        {
            BezierCurveGOs[i].BakeControlPointPositions();
        }
    }

    void OnDestroy()
    {
        m_lstBezierSplineGOs.Remove(this);
    }

    void OnDisable()
    {
        m_lstBezierSplineGOs.Remove(this);
    }

    /// <summary>
    /// One cubic segment defined by four control points, held first as GameObjects and, after
    /// baking, as stored positions. Init builds its samples, length, box and distance markers; the
    /// queries then work on those cached values.
    /// </summary>
    [System.Serializable]
    [ExecuteInEditMode]
    public class BezierCurveGO : ICloneable
    {


        private Bounds m_cAABB;
        [SerializeField]
        private List<GameObject> m_lstControlPoints;
        /// <summary>
        /// Array copy of the control-point list, made in Init; ControlPointPosition reads it until
        /// the curve is baked.
        /// </summary>
        private GameObject[] m_newControlPoints;

        public bool m_bUseControlPointPositions = false;
        private Vector3[] m_controlPointPositions;


        /// <summary>
        /// Index of this curve in its spline; CalculateProjectedT adds it so that closest-point
        /// results come back as global spline t.
        /// </summary>
        private float m_fTMin;

        public BezierCurveGO()
        {
            m_lstControlPoints = new List<GameObject>(4);
        }

        public Bounds AABB
        {
            get { return m_cAABB; }
            set { m_cAABB = value; }
        }

        public GameObject[] ControlPoints
        {
            get { return m_newControlPoints; }
        }
        

        public List<GameObject> OldControlPoints
        {
            get { return m_lstControlPoints; }
        }

        public Vector3[] ControlPointPositions
        {
            get { return m_controlPointPositions; }
        }

        /// <summary>
        /// Stores each control point's current world position and destroys its GameObject.
        /// Afterwards ControlPoints is null, OldControlPoints is empty and the curve's shape is
        /// fixed. Needs Init to have filled m_newControlPoints first.
        /// </summary>
        public void BakeControlPointPositions()
        {
            if (!m_bUseControlPointPositions)
            {
                m_controlPointPositions = new Vector3[m_lstControlPoints.Count];
                for (int i = 0; i < m_lstControlPoints.Count; i++)
                {
                    m_controlPointPositions[i] = m_lstControlPoints[i].transform.position;
                    GameObject.Destroy(m_lstControlPoints[i]);
                    GameObject.Destroy(m_newControlPoints[i]);
                }
                m_lstControlPoints.Clear();
                m_newControlPoints = null;
                m_bUseControlPointPositions = true;
            }
        }

        /// <summary>
        /// Index 0 to 3. Before baking this reads live transforms, so moving a control point
        /// changes the evaluated curve but not the cached length, box, samples or markers.
        /// </summary>
        public Vector3 ControlPointPosition(int index)
        {
            if(m_bUseControlPointPositions)
            {
                return m_controlPointPositions[index];
            }
            else
            {
                return m_newControlPoints[index].transform.position;
            }
        }

        private float m_fLength;
        public float Length
        {
            get { return m_fLength; }
        }

        private BezierSplineGO m_cParent;
        public BezierSplineGO Parent
        {
            get { return m_cParent; }
        }

        /// <summary>
        /// Samples the curve, measures it against the straight chord and resamples with a count
        /// scaled by how curved it is. Example: chord 10, sampled length 10.5 and precision 16 give
        /// normalised = 0.05 and floor(lerp(16, 168, 0.05)) = 23 samples. CreateDistanceMarkers
        /// then sets the final Length, replacing the polyline length from CalculateLength.
        /// </summary>
        public void Init(BezierSplineGO cParent, Vector3 vecSnap, Vector3 vecSnapOffset, float fTMin, int nPrecision, bool bAutoStraight = false)
        {
            if (!m_bUseControlPointPositions)
            {
                m_newControlPoints = m_lstControlPoints.ToArray();
            }
            m_fTMin = fTMin;
            m_cParent = cParent;
            CalculateSubdivisions(nPrecision);
            CalculateLength(nPrecision);
            float straightLineLen = (ControlPointPosition(0) - ControlPointPosition(3)).magnitude;
            float normalised = Mathf.Clamp01((m_fLength - straightLineLen) / straightLineLen);
            // Only an unbaked curve can be straightened: its inner control points are moved onto
            // the chord at one and two thirds.
            if ((!m_bUseControlPointPositions) && (normalised < 0.0001f) && bAutoStraight)
            {
                m_lstControlPoints[1].transform.position = Vector3.Lerp(m_lstControlPoints[0].transform.position, m_lstControlPoints[3].transform.position, 0.33333f);
                m_lstControlPoints[2].transform.position = Vector3.Lerp(m_lstControlPoints[0].transform.position, m_lstControlPoints[3].transform.position, 0.66666f);
            }
            CalculateSubdivisions((int)Mathf.Floor(Mathf.Lerp(nPrecision, nPrecision * m_fLength, normalised)));
            CalculateAABB(vecSnap, vecSnapOffset);
            CreateDistanceMarkers();
        }

        /// <summary>
        /// Bernstein form (1-t)^3 P0 + 3(1-t)^2 t P1 + 3(1-t) t^2 P2 + t^3 P3, so t = 0 gives P0
        /// and t = 1 gives P3.
        /// </summary>
        public Vector3 CalculatePoint(float t)
        {
            float a = t * t;
            float b = t * a;
            float c = 1 - t;
            float d = c * c;
            float e = c * d;
            Vector3 vecPos = e * ControlPointPosition(0);
            vecPos += 3 * d * t * ControlPointPosition(1);
            vecPos += 3 * c * a * ControlPointPosition(2);
            vecPos += b * ControlPointPosition(3);
            return vecPos;
        }

        /// <summary>
        /// The derivative 3(1-t)^2 (P1-P0) + 6(1-t)t (P2-P1) + 3t^2 (P3-P2), expanded per control
        /// point. It is not normalised; its length is the speed in world units per unit of t.
        /// </summary>
        public Vector3 CalculateTangent(float t)
        {
            float a = t * t * 3;
            float b = 1 - t;
            float c = b * b * 3;
            float d = b * t * 6;
            return -c * ControlPointPosition(0) + (-d + c) * ControlPointPosition(1) + (d - a) * ControlPointPosition(2) + a * ControlPointPosition(3);
        }

        /// <summary>
        /// The same two formulas with shared terms: g*t is 3(1-t)^2 t and c*f is 3(1-t)t^2. The
        /// control points are read once each into the shared static array.
        /// </summary>
        public Vector3 CalculatePointAndTangent(float t, ref Vector3 outTangent)
        {
            float a = t * t;
            float b = t * a;
            float c = 1 - t;
            float d = c * c;
            float e = c * d;

            float f = a * 3;
            float g = d * 3;
            float h = c * t * 6;

            vecPosList[0] = ControlPointPosition(0);
            vecPosList[1] = ControlPointPosition(1);
            vecPosList[2] = ControlPointPosition(2);
            vecPosList[3] = ControlPointPosition(3);

            outTangent = -g * vecPosList[0] + (-h + g) * vecPosList[1] + (h - f) * vecPosList[2] + f * vecPosList[3];
            return e * vecPosList[0] + g * t * vecPosList[1] + c * f * vecPosList[2] + b * vecPosList[3];
        }

        /// <summary>
        /// The result is the zero vector when the tangent is vertical or zero.
        /// </summary>
        public Vector3 CalculateNormal(float t)
        {
            Vector3 vecTangent = CalculateTangent(t);
            Vector3 vecNormal = Vector3.Cross(vecTangent, Vector3.up).normalized;
            return vecNormal;
        }

        /// <summary>
        /// 6(1-t)(P0 - 2P1 + P2) + 6t(P1 - 2P2 + P3), expanded per control point.
        /// </summary>
        public Vector3 CalculateSecondDerivative(float t)
        {
            float fNegT = 1 - t;
            return 6 * fNegT * ControlPointPosition(0) +
                (6 * t - 12 * fNegT) * ControlPointPosition(1) +
                (6 * fNegT - 12 * t) * ControlPointPosition(2) +
                6 * t * ControlPointPosition(3);
        }

        /// <summary>
        /// Local t change for a distance, to first order: the distance divided by the speed.
        /// Example: speed 20 and distance 1 give 0.05. Zero speed gives 0, so there is no division
        /// by zero.
        /// </summary>
        public float CalculateTDelta(float fT, float fDistance)
        {
            float fTangentMagnitude = CalculateTangent(fT).magnitude;
            if (fTangentMagnitude == 0)
            {
                return 0;
            }
            return fDistance / fTangentMagnitude;
        }

        /// <summary>
        /// The box wraps both end points and every in-range extreme of the curve;
        /// Box.CalculateBounds also takes vecSnap, and the centre is then shifted by vecSnapOffset.
        /// </summary>
        public void CalculateAABB(Vector3 vecSnap, Vector3 vecSnapOffset)
        {
            List<Vector3> lstExtrema = CalculateExtremum();
            m_cAABB = Box.CalculateBounds(lstExtrema, vecSnap);
            this.m_cAABB.center += vecSnapOffset;
        }

        /// <summary>
        /// The derivative is vecA t^2 + vecB t + vecC on each axis. Each axis with a positive
        /// discriminant adds its roots in [0,1] as candidate extremes. A zero or negative
        /// discriminant adds nothing, and both end points are always added.
        /// </summary>
        private List<Vector3> CalculateExtremum()
        {
            List<Vector3> lstExtrema = new List<Vector3>();
            Vector3 vecA = 3 * (ControlPointPosition(3) - 3 * ControlPointPosition(2) + 3 * ControlPointPosition(1) - ControlPointPosition(0));
            Vector3 vecB = 2 * (3 * ControlPointPosition(2) - 6 * ControlPointPosition(1) + 3 * ControlPointPosition(0));
            Vector3 vecC = 3 * (ControlPointPosition(1) - ControlPointPosition(0));
            Vector3 vecBSquared = Vector3.Scale(vecB, vecB);
            Vector3 vec4ac = 4 * Vector3.Scale(vecA, vecC);
            Vector3 vecSubtraction = vecBSquared - vec4ac;
            if (vecSubtraction.x > 0)
            {
                CalculateExtremumSolutions(vecA.x, vecB.x, vecC.x, lstExtrema);
            }
            if (vecSubtraction.y > 0)
            {
                CalculateExtremumSolutions(vecA.y, vecB.y, vecC.y, lstExtrema);
            }
            if (vecSubtraction.z > 0)
            {
                CalculateExtremumSolutions(vecA.z, vecB.z, vecC.z, lstExtrema);
            }
            lstExtrema.Add(ControlPointPosition(0));
            lstExtrema.Add(ControlPointPosition(3));
            return lstExtrema;
        }

        private void CalculateExtremumSolutions(float fA, float fB, float fC, List<Vector3> lstExtrema)
        {

            // Roots outside [0,1] are dropped, and so are non-finite ones: comparisons with NaN
            // are false and infinity fails the range check.
            float fExtremeSolution1 = (-fB + (float)Math.Sqrt(fB * fB - 4 * fA * fC)) / (2 * fA);
            float fExtremeSolution2 = (-fB - (float)Math.Sqrt(fB * fB - 4 * fA * fC)) / (2 * fA);
            if (fExtremeSolution1 >= 0 && fExtremeSolution1 <= 1)
            {
                Vector3 vecExtremum1 = CalculateExtremumVector(fExtremeSolution1);
                lstExtrema.Add(vecExtremum1);
            }
            if (fExtremeSolution2 >= 0 && fExtremeSolution2 <= 1)
            {
                Vector3 vecExtrenum2 = CalculateExtremumVector(fExtremeSolution2);
                lstExtrema.Add(vecExtrenum2);
            }
        }

        /// <summary>
        /// The power-basis form of the same cubic, so it gives the same point as CalculatePoint for
        /// the same t.
        /// </summary>
        private Vector3 CalculateExtremumVector(float fT)
        {
            float fTSqrd = fT * fT;
            float fTCubed = fT * fTSqrd;
            Vector3 vecA = (ControlPointPosition(3) - 3 * ControlPointPosition(2) + 3 * ControlPointPosition(1) - ControlPointPosition(0));
            Vector3 vecB = (3 * ControlPointPosition(2) - 6 * ControlPointPosition(1) + 3 * ControlPointPosition(0));
            Vector3 vecC = (3 * ControlPointPosition(1) - 3 * ControlPointPosition(0));

            return (vecA) * (fTCubed) + (vecB) * (fTSqrd) + (vecC) * (fT) + ControlPointPosition(0);
        }

        private Vector3[] m_lstSubdividedPoints;

        /// <summary>
        /// n evenly spaced samples with both ends included, at a spacing of 1/(n-1); 16 samples
        /// step by 1/15. A count of 1 or less still gives the two end points. These samples feed
        /// CalculateLength and the closest-point queries.
        /// </summary>
        private void CalculateSubdivisions(int nPrecision)
        {
            List<Vector3> lstSubdividedPoints = new List<Vector3>();
            if (nPrecision > 1)
            {
                double interval = 1.0f / (nPrecision - 1);
                double t = 0;

                for (int i = 0; i < nPrecision; i++)
                {
                    Vector3 point = CalculatePoint((float)t);
                    lstSubdividedPoints.Add(point);
                    t += interval;
                }
            }
            else
            {
                Vector3 point1 = CalculatePoint(0);
                Vector3 point2 = CalculatePoint(1);

                lstSubdividedPoints.Add(point1);
                lstSubdividedPoints.Add(point2);
            }
            m_lstSubdividedPoints = lstSubdividedPoints.ToArray();
        }

        /// <summary>
        /// Sums the polyline over the samples and relies on them having been built with the same
        /// nPrecision. A count of 1 or less runs no loop and gives 0.
        /// </summary>
        private void CalculateLength(int nPrecision)
        {
            double d = 0;
            for (int i = 0; i < nPrecision - 1; i++)
            {
                d += Vector3.Distance(m_lstSubdividedPoints[i], m_lstSubdividedPoints[i + 1]);
            }
            m_fLength = (float)d;
        }

        public bool AABBContains(Vector3 vecPoint)
        {
            return m_cAABB.Contains(vecPoint);
        }

        public bool AABBIntersects(Bounds bounds)
        {
            return m_cAABB.Intersects(bounds);
        }

        public bool AABBContainsOrAbove(Vector3 vecPoint)
        {
            if (vecPoint.x >= m_cAABB.min.x)
            {
                if (vecPoint.x <= m_cAABB.max.x)
                {
                    if (vecPoint.z >= m_cAABB.min.z)
                    {
                        if (vecPoint.z <= m_cAABB.max.z)
                        {
                            if (vecPoint.y >= m_cAABB.min.y)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        public bool AABBIntersectsOrAbove(Bounds bounds)
        {
            if (bounds.max.x >= m_cAABB.min.x)
            {
                if (bounds.min.x <= m_cAABB.max.x)
                {
                    if (bounds.max.z >= m_cAABB.min.z)
                    {
                        if (bounds.min.z <= m_cAABB.max.z)
                        {
                            if (bounds.max.y >= m_cAABB.min.y)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a two-element list: the smallest distance from the point to any sample, then
        /// that sample's index as a float. A tie keeps the earlier index.
        /// </summary>
        public List<float> CalculateClosestDistance(Vector3 vecPoint)
        {
            float fMinDistance = Vector3.Distance(m_lstSubdividedPoints[0], vecPoint);
            int nClosestIndex = 0;
            for (int i = 1; i < m_lstSubdividedPoints.Length; i++)
            {
                float fCurrentDistance = Vector3.Distance(m_lstSubdividedPoints[i], vecPoint);
                if (fCurrentDistance < fMinDistance)
                {
                    fMinDistance = fCurrentDistance;
                    nClosestIndex = i;
                }
            }

            List<float> distanceList = new List<float>();
            distanceList.Add(fMinDistance);
            distanceList.Add((float)nClosestIndex);
            return distanceList;
        }

        /// <summary>
        /// Projects the point onto the sample segments around the nearest sample. At either end a
        /// single segment is used; inside, the span from index-1 to index+1 covers two steps.
        /// Example: 16 samples step by 1/15, so index 5 gives a left t of 4/15 and a span of 2/15.
        /// </summary>
        public float CalculateClosestT(Vector3 vecPoint, int nClosestIndex)
        {
            float fTStepPerSubdivision = 1.0f / (m_lstSubdividedPoints.Length - 1);
            if (nClosestIndex == 0)
            {
                Vector3 vecLeft = m_lstSubdividedPoints[0];
                Vector3 vecRight = m_lstSubdividedPoints[1];
                return CalculateProjectedT(vecLeft, vecRight, vecPoint, 0, fTStepPerSubdivision);
            }
            else if (nClosestIndex == m_lstSubdividedPoints.Length - 1)
            {
                Vector3 vecLeft = m_lstSubdividedPoints[m_lstSubdividedPoints.Length - 2];
                Vector3 vecRight = m_lstSubdividedPoints[m_lstSubdividedPoints.Length - 1];
                return CalculateProjectedT(vecLeft, vecRight, vecPoint, 1 - fTStepPerSubdivision, fTStepPerSubdivision);
            }
            else
            {
                Vector3 vecLeft = m_lstSubdividedPoints[nClosestIndex - 1];
                float fTLeft = fTStepPerSubdivision * (nClosestIndex - 1);
                Vector3 vecRight = m_lstSubdividedPoints[nClosestIndex + 1];
                return CalculateProjectedT(vecLeft, vecRight, vecPoint, fTLeft, fTStepPerSubdivision * 2);
            }
        }

        /// <summary>
        /// Line.ProjectT results below 0 or above 1 are clamped to the span's ends; the result is
        /// shifted by m_fTMin, so it is a global spline t.
        /// </summary>
        public float CalculateProjectedT(Vector3 vecLeft, Vector3 vecRight, Vector3 vecPoint, float fTLeft, float fTTotal)
        {
            Line cLine = new Line(vecLeft, vecRight);
            float fProjected = cLine.ProjectT(vecPoint);
            if (fProjected < 0)
            {
                return m_fTMin + fTLeft;
            }
            else if (fProjected > 1)
            {
                return m_fTMin + fTLeft + fTTotal;
            }
            return m_fTMin + fTLeft + (fProjected * fTTotal);
        }

        /// <summary>
        /// A point inside one curve: local t, the index of the distance marker at or below t, and
        /// the arc length from the curve's start.
        /// </summary>
        public struct Position
        {
            [SerializeField]
            public float m_t;
            [SerializeField]
            public int m_index;
            [SerializeField]
            public float m_distanceFromStart;

            public Position(float t, int index, float distanceFromStart)
            {
                this.m_t = t;
                this.m_index = index;
                this.m_distanceFromStart = distanceFromStart;
            }

            public float T
            {
                get { return m_t; }
            }

            public int Index
            {
                get { return m_index; }
            }

            public float DistanceFromStart
            {
                get { return m_distanceFromStart; }
            }
        }

        /// <summary>
        /// A sample on the curve: its local t, the chord length from the previous marker and the
        /// running total up to it.
        /// </summary>
        private struct DistanceMarker
        {
            public float m_t;
            public float m_delta;
            public float m_cumulative;

            public DistanceMarker(float t, float delta, float cumulative)
            {
                this.m_t = t;
                this.m_delta = delta;
                this.m_cumulative = cumulative;
            }
        }

        private DistanceMarker[] m_distanceMarkers;

        public static Position StartPosition
        {
            get
            {
                return new Position(0, 0, 0);
            }
        }

        /// <summary>
        /// The index is the last marker that still has a successor, so code that reads marker i + 1
        /// stays in range.
        /// </summary>
        public Position EndPosition
        {
            get
            {
                return new Position(1, m_distanceMarkers.Length - 2, Length);
            }
        }

        /// <summary>
        /// Builds the arc-length table. The first marker is at t = 0 with a delta of 0, since the
        /// start point is P0. The step is 0.01 minus 0.008 times Interpolation.Linear of the
        /// second-derivative magnitude against 400, and a final marker at t = 1 closes the table.
        /// The closing total becomes Length.
        /// </summary>
        private void CreateDistanceMarkers()
        {
            List<DistanceMarker> lstDistanceMarkers = new List<DistanceMarker>();
            Vector3 vecPrevPoint = ControlPointPosition(0);
            float t = 0;
            float cumulative = 0;
            while (t < 1)
            {
                Vector3 vecCurrentPoint = CalculatePoint(t);
                float delta = (vecCurrentPoint - vecPrevPoint).magnitude;
                cumulative += delta;
                lstDistanceMarkers.Add(new DistanceMarker(t, delta, cumulative));

                float value = CalculateSecondDerivative(t).magnitude;
                t += 0.01f - ((0.008f) * Interpolation.Linear(value, 400.0f));

                vecPrevPoint = vecCurrentPoint;
            }
            float finalDelta = (ControlPointPosition(3) - vecPrevPoint).magnitude;
            cumulative += finalDelta;
            lstDistanceMarkers.Add(new DistanceMarker(1, finalDelta, cumulative));

            m_distanceMarkers = lstDistanceMarkers.ToArray();
            m_fLength = cumulative;
        }
        

        /// <summary>
        /// Makes a first guess proportional to t, then walks left or right until markers[index].t
        /// &lt;= t &lt; markers[index+1].t. Example: with 50 markers, t = 0.5 starts at 25. An
        /// empty table gives -1, and t = 1 lands on the last marker, which CreatePosition turns
        /// into EndPosition.
        /// </summary>
        private int GetDistanceMarkerIndex(float t)
        {
            if (m_distanceMarkers.Length == 0)
            {
                return -1;
            }
            int index = (int)(m_distanceMarkers.Length * t);
            if (index <= 0)
            {
                index = 0;
            }
            else if (index >= m_distanceMarkers.Length)
            {
                index = m_distanceMarkers.Length - 1;
            }
            bool shouldSearch = true;
            while (shouldSearch)
            {
                if (index > 0 && t < m_distanceMarkers[index].m_t)
                {
                    index--;
                }
                else if (index < m_distanceMarkers.Length - 1 && t >= m_distanceMarkers[index + 1].m_t)
                {
                    index++;
                }
                else
                {
                    shouldSearch = false;
                }
            }
            return index;
        }

        public Position CreatePosition(float t)
        {
            int distanceMarkerIndex = GetDistanceMarkerIndex(t);
            if (distanceMarkerIndex >= m_distanceMarkers.Length - 1)
            {
                return EndPosition;
            }
            float previousT = m_distanceMarkers[distanceMarkerIndex].m_t;
            float previousCumulative = m_distanceMarkers[distanceMarkerIndex].m_cumulative;

            float nextT = m_distanceMarkers[distanceMarkerIndex + 1].m_t;
            float nextCumulative = m_distanceMarkers[distanceMarkerIndex + 1].m_cumulative;

            // Interpolates the cumulative distance between the two surrounding markers, using
            // Interpolation.Linear of the t offset over the markers' t span.
            float distance = previousCumulative + (nextCumulative - previousCumulative) * Interpolation.Linear(t - previousT, nextT - previousT);

            return new Position(t, distanceMarkerIndex, distance);
        }

        public float CalculateDistanceFromStart(float t)
        {
            return CreatePosition(t).DistanceFromStart;
        }

        public float CalculateDistance(float t0, float t1)
        {
            return Math.Abs(CalculateDistanceFromStart(t0) - CalculateDistanceFromStart(t1));
        }

        public float CalculateDistance(Position position0, Position position1)
        {
            return Math.Abs(position0.DistanceFromStart - position1.DistanceFromStart);
        }

        /// <summary>
        /// Target distances below 0 clamp to the start. The loop searches down from the position's
        /// marker for the first marker whose running total is at or below the target, then
        /// interpolates t back out of the distances.
        /// </summary>
        public Position SubtractDistance(Position position, float subDistance)
        {
            if (subDistance < 0)
            {
                return AddDistance(position, -subDistance);
            }
            if (position.Index >= m_distanceMarkers.Length - 1)
            {
                position = EndPosition;
            }
            float distance = position.DistanceFromStart - subDistance;
            if (distance < 0)
            {
                return StartPosition;
            }
            for (int i = position.Index; i >= 0; i--)
            {
                if (distance >= m_distanceMarkers[i].m_cumulative)
                {
                    float previousT = m_distanceMarkers[i].m_t;
                    float previousCumulative = m_distanceMarkers[i].m_cumulative;

                    float nextT = m_distanceMarkers[i + 1].m_t;
                    float nextCumulative = m_distanceMarkers[i + 1].m_cumulative;

                    float t = previousT + (nextT - previousT) * Interpolation.Linear(distance - previousCumulative, nextCumulative - previousCumulative);
                    return new Position(t, i, distance);
                }
            }
            return StartPosition;
        }

        public float SubtractDistance(float t, float subDistance)
        {
            return SubtractDistance(CreatePosition(t), subDistance).T;
        }

        /// <summary>
        /// Target distances past Length clamp to the end. The loop searches up from the position's
        /// marker for the first following marker whose running total is above the target, then
        /// interpolates t between the pair.
        /// </summary>
        public Position AddDistance(Position position, float addDistance)
        {
            if (addDistance < 0)
            {
                return SubtractDistance(position, -addDistance);
            }
            if (position.Index >= m_distanceMarkers.Length - 1)
            {
                return EndPosition;
            }
            float distance = position.DistanceFromStart + addDistance;
            if (distance > Length)
            {
                return EndPosition;
            }
            for (int i = position.Index; i < m_distanceMarkers.Length - 1; i++)
            {
                if (distance < m_distanceMarkers[i + 1].m_cumulative)
                {
                    float previousT = m_distanceMarkers[i].m_t;
                    float previousCumulative = m_distanceMarkers[i].m_cumulative;

                    float nextT = m_distanceMarkers[i + 1].m_t;
                    float nextCumulative = m_distanceMarkers[i + 1].m_cumulative;

                    float t = previousT + (nextT - previousT) * Interpolation.Linear(distance - previousCumulative, nextCumulative - previousCumulative);
                    return new Position(t, i, distance);
                }
            }
            return EndPosition;
        }

        public float AddDistance(float t, float addDistance)
        {
            return AddDistance(CreatePosition(t), addDistance).T;
        }

        /// <summary>
        /// Returns an object with MoveNext and Current, which is all foreach needs.
        /// </summary>
        public BezierCurveGOEnumerator GetEnumerator()
        {
            return new BezierCurveGOEnumerator(this);
        }

        public class BezierCurveGOEnumerator
        {
            private int m_nIndex;
            private BezierCurveGO m_cBezierCurveGO;

            public BezierCurveGOEnumerator(BezierCurveGO cBezierCurveGO)
            {
                this.m_cBezierCurveGO = cBezierCurveGO;
                m_nIndex = -1;
            }

            public bool MoveNext()
            {
                m_nIndex++;
                // The count comes from the list, but Current reads the array built in Init. After
                // baking the list is empty, so the loop yields nothing.
                return m_nIndex < m_cBezierCurveGO.OldControlPoints.Count;
            }

            public GameObject Current
            {
                get { return m_cBezierCurveGO.ControlPoints[m_nIndex]; }
            }
        }

        /// <summary>
        /// Copies only the four control-point GameObjects, keeping their names and parents.
        /// Samples, markers, box and offset are not copied, so the clone needs Init before any
        /// query.
        /// </summary>
        public object Clone()
        {
            BezierCurveGO cBezierCurveGO = new BezierCurveGO();
            for (int i = 0; i < 4; i++)
            {
                GameObject cPoint = (GameObject)GameObject.Instantiate(m_lstControlPoints[i]);
                cPoint.name = m_lstControlPoints[i].name;
                cPoint.transform.parent = m_lstControlPoints[i].transform.parent;
                cBezierCurveGO.m_lstControlPoints.Add(cPoint);
            }
            return cBezierCurveGO;
        }
    }
}

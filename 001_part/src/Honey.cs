/*
 * A honey object registered in a static list whose only saved state is m_bEnabled, which
 * Hive.Break clears. In Start it adds a spline controller for each assigned front and back spline
 * and takes the midpoint of their current points, or the single point when only one exists. It
 * then casts down onto the floor and moves itself to that midpoint at floor height.
 */
using System.Collections.Generic;

public class Honey : ScriptedObject
{
    /// <summary>
    /// Holds every honey between Awake and OnDestroy.
    /// </summary>
    public static List<Honey> m_lstHoney = new List<Honey>(16);

    #region SaveRestore
    public class HoneyObjectState : ScriptedObjectState
    {
        private const int nVersion = 0;

        public bool m_savedEnabled;

        public HoneyObjectState() { }

        private HoneyObjectState(HoneyObjectState state)
            : base(state)
        {
            m_savedEnabled = state.m_savedEnabled;
        }

        public override ScriptedObjectState Clone()
        {
            return new HoneyObjectState(this);
        }

        public override void IO()
        {
            // Always save a version number before any data
            int nVersion = 0;
            IOStream.IO(ref nVersion);

            IOStream.IO(ref m_savedEnabled);

            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.HoneyObjectState;
        }
    }

    public override bool StoreState()
    {
        ObjectState = new HoneyObjectState();
        HoneyObjectState localState = ObjectState as HoneyObjectState;

        localState.m_savedEnabled = m_bEnabled;

        base.StoreState();

        return (true);
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        if (!bForceRestore && WillResetOnLevelLoad())
        {
            return;
        }

        HoneyObjectState localState = ObjectState as HoneyObjectState;

        base.RestoreState();

        m_bEnabled = localState.m_savedEnabled;
    }

    public override bool UpdateState()
    {
        return (StoreState());
    }
    #endregion

    public BezierSplineGOController m_cFrontSplineController;
    public BezierSplineGOController m_cBackSplineController;

    public BezierSplineGO m_cFrontSpline;
    public BezierSplineGO m_cBackSpline;

    /// <summary>
    /// Hive.Break clears this, and it is the only value saved and restored.
    /// </summary>
    public bool m_bEnabled = true;

    public override void Awake()
    {
        m_lstHoney.Add(this);

        base.Awake();
    }

    public override void Start()
    {
        // Each assigned spline gets its own controller added at runtime, replacing whatever the
        // controller field held.
        if (m_cFrontSpline != null)
        {
            m_cFrontSplineController = gameObject.AddComponent<BezierSplineGOController>();
            m_cFrontSplineController.Attach(m_cFrontSpline, false, true);
        }

        if (m_cBackSpline != null)
        {
            m_cBackSplineController = gameObject.AddComponent<BezierSplineGOController>();
            m_cBackSplineController.Attach(m_cBackSpline, false, true);
        }

        // For example, front (0, 1, 0) and back (4, 1, 2) lerp at 0.5 to (2, 1, 1).
        UnityEngine.Vector3 cMiddlePoint;
        if (m_cFrontSpline != null && m_cBackSpline != null)
        {
            cMiddlePoint = UnityEngine.Vector3.Lerp(m_cFrontSplineController.BezierSplineGO.CalculatePoint(m_cFrontSplineController.m_position.T),
                                                    m_cBackSplineController.BezierSplineGO.CalculatePoint(m_cBackSplineController.m_position.T),
                                                    0.5f);
        }
        else if (m_cFrontSpline != null)
        {
            cMiddlePoint = m_cFrontSplineController.BezierSplineGO.CalculatePoint(m_cFrontSplineController.m_position.T);
        }
        else if (m_cBackSpline != null)
        {
            cMiddlePoint = m_cBackSplineController.BezierSplineGO.CalculatePoint(m_cBackSplineController.m_position.T);
        }
        else
            return;

        UnityEngine.RaycastHit cHit;
        // Casts straight down from the honey's current position onto the floor layers. On a hit,
        // the honey moves to the midpoint's x and z at the floor's height; on a miss, it stays
        // where it is.
        if (UnityEngine.Physics.Raycast(transform.position, -UnityEngine.Vector3.up, out cHit, 
                                        UnityEngine.Mathf.Infinity, PhysicsMasks.FloorLayerMask))
        {
            transform.position = new UnityEngine.Vector3(cMiddlePoint.x, cHit.point.y, cMiddlePoint.z);
        }

        base.Start();
    }

    public override void OnDestroy()
    {
        m_lstHoney.Remove(this);

        base.OnDestroy();
    }	
}

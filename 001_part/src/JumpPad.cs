/*
 * Describes a platform for traversal: each side has jump points at three heights, each with a jump
 * type, plus edge markers and hoist triggers and targets, and the pad also has grid markers and a
 * width. Awake derives data once. It finds the floor material under the pad by a downward raycast
 * and the points half and one full hoist-trigger width beyond each hoist trigger. It also decides
 * whether each side edge drops into a gap, judged first by hoisting, then by the highest assigned
 * jump point's type, then by a raycast past the edge. Only the active flags of the two hoist
 * triggers are saved and restored.
 */
using UnityEngine;

[System.Serializable]
public class JumpPad : ScriptedObject 
{
    /// <summary>
    /// Unity stores these serialized enum fields by numeric value, so inserting or reordering
    /// members changes the meaning of values already saved in scenes.
    /// </summary>
    public enum JumpTypes
    {
        Overlap,
        Floor,
        Short,
        Long,
        Elum,
        Unjumpable,
    }

    /// <summary>
    /// Only the first two members are numbered explicitly and the rest follow on, so ThreeMetres is
    /// 3 and NineMetres is 9.
    /// </summary>
    public enum Widths
    {
        OneMeter = 1,
        TwoMeters = 2,
        ThreeMetres,
        FourMeters,
        FiveMetres,
        SixMetres,
        SevenMetres,
        EightMetres,
        NineMetres
    }

    /// <summary>
    /// Each side has upper, middle and lower jump points, each with a jump type; Awake reads the
    /// type of the highest assigned point on a side to decide whether that side is a gap.
    /// </summary>
    [SerializeField]
    private JumpTypes m_eLeftUpperJumpType;
    public JumpTypes LeftUpperJumpType
    {
        get { return m_eLeftUpperJumpType; }
        set { m_eLeftUpperJumpType = value; }
    }
    [SerializeField]
    private JumpTypes m_eLeftMiddleJumpType;
    public JumpTypes LeftMiddleJumpType
    {
        get { return m_eLeftMiddleJumpType; }
        set { m_eLeftMiddleJumpType = value; }
    }
    [SerializeField]
    private JumpTypes m_eLeftLowerJumpType;
    public JumpTypes LeftLowerJumpType
    {
        get { return m_eLeftLowerJumpType; }
        set { m_eLeftLowerJumpType = value; }
    }
    [SerializeField]
    private Transform m_cLeftUpper;
    public Transform LeftUpper
    {
        get { return m_cLeftUpper; }
        set { m_cLeftUpper = value; }
    }
    [SerializeField]
    private Transform m_cLeftMiddle;
    public Transform LeftMiddle
    {
        get { return m_cLeftMiddle; }
        set { m_cLeftMiddle = value; }
    }
    [SerializeField]
    private Transform m_cLeftLower;
    public Transform LeftLower
    {
        get { return m_cLeftLower; }
        set { m_cLeftLower = value; }
    }
    [SerializeField]
    private JumpTypes m_eRightUpperJumpType;
    public JumpTypes RightUpperJumpType
    {
        get { return m_eRightUpperJumpType; }
        set { m_eRightUpperJumpType = value; }
    }
    [SerializeField]
    private JumpTypes m_eRightMiddleJumpType;
    public JumpTypes RightMiddleJumpType
    {
        get { return m_eRightMiddleJumpType; }
        set { m_eRightMiddleJumpType = value; }
    }
    [SerializeField]
    private JumpTypes m_eRightLowerJumpType;
    public JumpTypes RightLowerJumpType
    {
        get { return m_eRightLowerJumpType; }
        set { m_eRightLowerJumpType = value; }
    }
    [SerializeField]
    private Transform m_cRightUpper;
    public Transform RightUpper
    {
        get { return m_cRightUpper; }
        set { m_cRightUpper = value; }
    }
    [SerializeField]
    private Transform m_cRightMiddle;
    public Transform RightMiddle
    {
        get { return m_cRightMiddle; }
        set { m_cRightMiddle = value; }
    }
    [SerializeField]
    private Transform m_cRightLower;
    public Transform RightLower
    {
        get { return m_cRightLower; }
        set { m_cRightLower = value; }
    }
    /// <summary>
    /// Nine serialized grid transforms, four on each side of a centre marker, each exposed through
    /// a matching property.
    /// </summary>
    [SerializeField]
    private Transform m_cGridLeft4m;
    public Transform GridLeft4m
    {
        get { return m_cGridLeft4m; }
        set { m_cGridLeft4m = value; }
    }
    [SerializeField]
    private Transform m_cGridLeft3m;
    public Transform GridLeft3m
    {
        get { return m_cGridLeft3m; }
        set { m_cGridLeft3m = value; }
    }
    [SerializeField]
    private Transform m_cGridLeft2m;
    public Transform GridLeft2m
    {
        get { return m_cGridLeft2m; }
        set { m_cGridLeft2m = value; }
    }
    [SerializeField]
    private Transform m_cGridLeft1m;
    public Transform GridLeft1m
    {
        get { return m_cGridLeft1m; }
        set { m_cGridLeft1m = value; }
    }
    [SerializeField]
    private Transform m_cGridCentre;
    public Transform GridCentre
    {
        get { return m_cGridCentre; }
        set { m_cGridCentre = value; }
    }
    [SerializeField]
    private Transform m_cGridRight1m;
    public Transform GridRight1m
    {
        get { return m_cGridRight1m; }
        set { m_cGridRight1m = value; }
    }
    [SerializeField]
    private Transform m_cGridRight2m;
    public Transform GridRight2m
    {
        get { return m_cGridRight2m; }
        set { m_cGridRight2m = value; }
    }
    [SerializeField]
    private Transform m_cGridRight3m;
    public Transform GridRight3m
    {
        get { return m_cGridRight3m; }
        set { m_cGridRight3m = value; }
    }
    [SerializeField]
    private Transform m_cGridRight4m;
    public Transform GridRight4m
    {
        get { return m_cGridRight4m; }
        set { m_cGridRight4m = value; }
    }

    /// <summary>
    /// Used by Awake's fallback gap raycast when a side has neither hoisting nor any jump point, so
    /// they must be assigned in that case.
    /// </summary>
    [SerializeField]
    private Transform m_cLeftEdge;
    public Transform LeftEdge
    {
        get { return m_cLeftEdge; }
        set { m_cLeftEdge = value; }
    }
    [SerializeField]
    private Transform m_cRightEdge;
    public Transform RightEdge
    {
        get { return m_cRightEdge; }
        set { m_cRightEdge = value; }
    }

    /// <summary>
    /// Whenever the matching CanHangHoist flag is true, these must be assigned and carry a
    /// BoxCollider, because Awake reads their size and position without a null check. Their active
    /// flags are what StoreState saves.
    /// </summary>
    [SerializeField]
    private Transform m_cLeftHoistTrigger;
    public Transform LeftHoistTrigger
    {
        get { return m_cLeftHoistTrigger; }
        set { m_cLeftHoistTrigger = value; }
    }
    [SerializeField]
    private Transform m_cRightHoistTrigger;
    public Transform RightHoistTrigger
    {
        get { return m_cRightHoistTrigger; }
        set { m_cRightHoistTrigger = value; }
    }

    /// <summary>
    /// World-space points computed once in Awake from the hoist triggers; they do not follow the
    /// pad if it moves afterwards.
    /// </summary>
    public Vector3 m_vecLeftHoistTriggerEdge;
    public Vector3 m_vecRightHoistTriggerEdge;

    /// <summary>
    /// Like the edge points, but offset by the trigger's full box width instead of half.
    /// </summary>
    public Vector3 m_vecLeftHoistTriggerDoubleEdge;
    public Vector3 m_vecRightHoistTriggerDoubleEdge;

    /// <summary>
    /// Set only in Awake and read through LeftEdgeIsGap and RightEdgeIsGap; it stays false unless
    /// Awake finds a gap.
    /// </summary>
    private bool m_bLeftEdgeGap;
    public bool LeftEdgeIsGap
    {
        get { return m_bLeftEdgeGap; }
    }
    private bool m_bRightEdgeGap;
    public bool RightEdgeIsGap
    {
        get { return m_bRightEdgeGap; }
    }

    /// <summary>
    /// Defaults to true, so a pad without hoist triggers must have these flags cleared before Awake
    /// runs.
    /// </summary>
    [SerializeField]
    private bool m_bCanHangHoistLeft = true;
    public bool CanHangHoistLeft
    {
        get { return m_bCanHangHoistLeft; }
        set { m_bCanHangHoistLeft = value; }
    }
    [SerializeField]
    private Transform m_cLeftHoistTarget;
    public Transform LeftHoistTarget
    {
        get { return m_cLeftHoistTarget; }
        set { m_cLeftHoistTarget = value; }
    }
    [SerializeField]
    private bool m_bCanHangHoistRight = true;
    public bool CanHangHoistRight
    {
        get { return m_bCanHangHoistRight; }
        set { m_bCanHangHoistRight = value; }
    }
    [SerializeField]
    private Transform m_cRightHoistTarget;
    public Transform RightHoistTarget
    {
        get { return m_cRightHoistTarget; }
        set { m_cRightHoistTarget = value; }
    }

    [SerializeField]
    private int m_nWidth;
    public int Width
    {
        get { return m_nWidth; }
        set { m_nWidth = value; }
    }

    public bool m_bElevatorNearby;

    /// <summary>
    /// Filled in by Awake from the floor below the pad. If the ray hits nothing, or the hit object
    /// has no CollisionMaterial, the serialized value stays.
    /// </summary>
    public CollisionMaterial.eMaterialType m_floorMaterial;

    public override void Awake()
    {
        base.Awake();

        // The pad must have a BoxCollider; its world bounds set where the floor ray starts and how
        // far it reaches.
        BoxCollider col = GetComponent<BoxCollider>();
    
        // Get material type
        Vector3 vecOrigin = transform.position + new Vector3(0.0f, col.bounds.extents.y, 0.0f);
        Vector3 vecDir = -Vector3.up;
        float colliderBasedRayCastLength = 2.0f;
        RaycastHit cFloorHitInfo;
        // The ray starts half the collider's world height above the transform position and runs
        // that half height plus 2 units, so it ends 2 units below the position. With extents.y of
        // 0.5 it starts 0.5 above and runs 2.5. Only floor-layer colliders count.
        if (Physics.Raycast(vecOrigin, vecDir, out cFloorHitInfo, colliderBasedRayCastLength + col.bounds.extents.y, PhysicsMasks.FloorLayerMask))
        {
            CollisionMaterial cCollisionMaterial = cFloorHitInfo.collider.gameObject.GetComponent<CollisionMaterial>();
            if (cCollisionMaterial != null)
            {
                m_floorMaterial = cCollisionMaterial.MaterialType;
            }
        }

        if (CanHangHoistLeft)
        {
            // The edge point lies half the trigger's box width along its negative right axis from
            // its position. With size.x of 2 it is 1 unit to the left, and the double edge point 2
            // units. The right side uses the positive right axis.
            m_vecLeftHoistTriggerEdge = -(LeftHoistTrigger.transform.right) * LeftHoistTrigger.GetComponent<BoxCollider>().size.x * 0.5f + LeftHoistTrigger.transform.position;
            m_vecLeftHoistTriggerDoubleEdge = -(LeftHoistTrigger.transform.right) * LeftHoistTrigger.GetComponent<BoxCollider>().size.x + LeftHoistTrigger.transform.position;
        }
        if (CanHangHoistRight)
        {
            m_vecRightHoistTriggerEdge = (RightHoistTrigger.transform.right) * RightHoistTrigger.GetComponent<BoxCollider>().size.x * 0.5f + RightHoistTrigger.transform.position;
            m_vecRightHoistTriggerDoubleEdge = (RightHoistTrigger.transform.right) * RightHoistTrigger.GetComponent<BoxCollider>().size.x + RightHoistTrigger.transform.position;
        }

        // A side with hoisting is always a gap. Otherwise the first assigned jump point, checked
        // upper, middle, then lower, decides, and only the Floor type means no gap.
        if (m_bCanHangHoistLeft)
        {
            // If hoisting, don't calc for gap, player can fall down for sure
            m_bLeftEdgeGap = true;
        }
        else if (m_cLeftUpper != null)
        {
            switch (m_eLeftUpperJumpType)
            {
                case JumpTypes.Floor:
                    m_bLeftEdgeGap = false;
                    break;
                default:
                    m_bLeftEdgeGap = true;
                    break;
            }
        }
        else if (m_cLeftMiddle != null)
        {
            switch (m_eLeftMiddleJumpType)
            {
                case JumpTypes.Floor:
                    m_bLeftEdgeGap = false;
                    break;
                default:
                    m_bLeftEdgeGap = true;
                    break;
            }
        }
        else if (m_cLeftLower != null)
        {
            switch (m_eLeftLowerJumpType)
            {
                case JumpTypes.Floor:
                    m_bLeftEdgeGap = false;
                    break;
                default:
                    m_bLeftEdgeGap = true;
                    break;
            }
        }
        else
        {
            // With no hoisting and no jump point, a temporary object is placed 0.5 left of and 0.5
            // above the edge, then turned around the edge by the root's yaw so the offset follows
            // the pad's heading; at a yaw of 90 it ends up 0.5 along +z from the edge. If a
            // downward floor ray from there hits nothing at any distance, the side is a gap, and a
            // hit leaves the flag false.
            Transform leftEdgeCopy = new GameObject().transform;
            leftEdgeCopy.position = new Vector3(m_cLeftEdge.position.x - 0.5f, m_cLeftEdge.position.y + 0.5f, m_cLeftEdge.position.z);
            leftEdgeCopy.RotateAround(m_cLeftEdge.position, Vector3.up, m_cLeftEdge.transform.root.eulerAngles.y);
            RaycastHit edgeInfo;
            if (!Physics.Raycast(leftEdgeCopy.position, -Vector3.up, out edgeInfo, Mathf.Infinity, PhysicsMasks.FloorLayerMask))
            {
                m_bLeftEdgeGap = true;
            }

            // The temporary object is needed only for its position; Destroy removes it at the end
            // of the frame.
            Destroy(leftEdgeCopy.gameObject);
        }

        // Same rules as the left side, mirrored: the fallback probe starts 0.5 along +x before the
        // rotation instead of -x.
        if (m_bCanHangHoistRight)
        {
            // If hoisting, don't calc for gap, player can fall down for sure
            m_bRightEdgeGap = true;
        }
        else if (m_cRightUpper != null)
        {
            switch (m_eRightUpperJumpType)
            {
                case JumpTypes.Floor:
                    m_bRightEdgeGap = false;
                    break;
                default:
                    m_bRightEdgeGap = true;
                    break;
            }
        }
        else if (m_cRightMiddle != null)
        {
            switch (m_eRightMiddleJumpType)
            {
                case JumpTypes.Floor:
                    m_bRightEdgeGap = false;
                    break;
                default:
                    m_bRightEdgeGap = true;
                    break;
            }
        }
        else if (m_cRightLower != null)
        {
            switch (m_eRightLowerJumpType)
            {
                case JumpTypes.Floor:
                    m_bRightEdgeGap = false;
                    break;
                default:
                    m_bRightEdgeGap = true;
                    break;
            }
        }
        else
        {
            Transform rightEdgeCopy = new GameObject().transform;
            rightEdgeCopy.position = new Vector3(m_cRightEdge.position.x + 0.5f, m_cRightEdge.position.y + 0.5f, m_cRightEdge.position.z);
            rightEdgeCopy.RotateAround(m_cRightEdge.position, Vector3.up, m_cRightEdge.transform.root.eulerAngles.y);
            RaycastHit edgeInfo;
            if (!Physics.Raycast(rightEdgeCopy.position, -Vector3.up, out edgeInfo, Mathf.Infinity, PhysicsMasks.FloorLayerMask))
            {
                m_bRightEdgeGap = true;
            }

            Destroy(rightEdgeCopy.gameObject);
        }
    }
	
    public override bool StoreState()
    {
        ObjectState = new JumpPadObjectState();
		
        JumpPadObjectState state = ObjectState as JumpPadObjectState;

        // An unassigned trigger leaves its saved flag at the default false, and RestoreState skips
        // that trigger as well.
        if( m_cLeftHoistTrigger != null )
        {
        	state.m_savedJumpPadDisableLeftActive = m_cLeftHoistTrigger.gameObject.activeSelf;
        }

        if( m_cRightHoistTrigger != null )
        {
        	state.m_savedJumpPadDisableRightActive = m_cRightHoistTrigger.gameObject.activeSelf;
        }
		
    	base.StoreState();

        return true;
    }

    public override void RestoreState(bool bForceRestore = false)
    {
        // Unless forced, a pad flagged to reset on level load skips the restore and keeps its
        // scene state.
        if (!bForceRestore && WillResetOnLevelLoad() == true)
        {
            return;
        }

        JumpPadObjectState state = ObjectState as JumpPadObjectState;

        // Each assigned trigger gets back its saved active flag before the base restore runs;
        // unassigned triggers are skipped, as in StoreState.
        if( m_cLeftHoistTrigger != null )
        {
			m_cLeftHoistTrigger.gameObject.SetActive(state.m_savedJumpPadDisableLeftActive);
		}

        if( m_cRightHoistTrigger != null )
        {
        	m_cRightHoistTrigger.gameObject.SetActive(state.m_savedJumpPadDisableRightActive);
        }
		
        base.RestoreState();
    }

    public override bool UpdateState()
    {
        return StoreState();
    }
    
	#region JumpPadObjectState
    /// <summary>
    /// Save snapshot holding the two hoist triggers' active flags on top of the base
    /// scripted-object state.
    /// </summary>
    public class JumpPadObjectState : ScriptedObjectState
    {
		private const int nVersion = 0;
		public bool m_savedJumpPadDisableLeftActive;
		public bool m_savedJumpPadDisableRightActive;
		      
        public JumpPadObjectState() : base() {}

        private JumpPadObjectState(JumpPadObjectState state) : base(state) 
        {
        	m_savedJumpPadDisableLeftActive = state.m_savedJumpPadDisableLeftActive;
        	m_savedJumpPadDisableRightActive = state.m_savedJumpPadDisableRightActive;
		}

        public override ScriptedObjectState Clone()
        {
            // Clone uses the private copy constructor, which passes the source to the base
            // constructor and copies both flags.
            JumpPadObjectState clone = new JumpPadObjectState(this);
            return clone;
        }

    	public override void IO()
		{
	        int nSerializedVersion = nVersion;
    	    // The layout is version, left flag, right flag, then the base fields; this order is
    	    // the stream format and must stay fixed.
    	    IOStream.IO(ref nSerializedVersion);

	        IOStream.IO(ref m_savedJumpPadDisableLeftActive);
	        IOStream.IO(ref m_savedJumpPadDisableRightActive);
	        
	        base.IO(); 
	    }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.JumpPadObjectState;
        }
    }
    #endregion
}

/*
 * Saves and restores the basic state of scripted scene objects: position, rotation, active flag,
 * name, a save ID and type name. Every ScriptedObject registers itself in a static list on Awake
 * and leaves it on OnDestroy. Static methods walk that list to store every state, restore them
 * all, or find objects by component type and volume. StoreState copies the live object into
 * ObjectState, RestoreState writes it back unless the current load resets the object, and
 * ScriptedObjectState.IO streams the data through IOStream.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plain data snapshot; a field added here has to be added to the copy constructor and to IO as
/// well, or Clone and saving will miss it.
/// </summary>
public class ScriptedObjectState
{
    const int nVersion = 0;

    public ScriptedObjectState()
    {

    }

    public ScriptedObjectState(ScriptedObjectState state)
    {
        Name    = state.Name;
        ID      = state.ID;
        m_bSavedInitialActive = state.m_bSavedInitialActive;
        active  = state.active;
        position= state.position;
        rotation= state.rotation;
        type    = state.type;
    }

    public virtual ScriptedObjectState Clone()
    {
        return new ScriptedObjectState(this);
    }

    public string   Name;
    public int      ID;

    public bool     m_bSavedInitialActive;
    public bool     active;

    public Vector3  position;
    public Vector3  rotation;
    public string   type;

    /// <summary>
    /// Streams a version number first, then each field in a fixed order. The same ref calls serve
    /// both directions, so the order has to stay in step with data already stored.
    /// </summary>
    public virtual void IO()
    {
        int nSavedStateVersion = nVersion;
        IOStream.IO(ref nSavedStateVersion);

        IOStream.IO(ref Name);
        IOStream.IO(ref ID);
        IOStream.IO(ref m_bSavedInitialActive );
        IOStream.IO(ref active);
        IOStream.IO(ref position);
        IOStream.IO(ref rotation);
        IOStream.IO(ref type);
    }

    public virtual SaveLoad.ClassID GetClassID()
    {
        return SaveLoad.ClassID.ScriptedObjectState;
    }
}

public class ScriptedObject : MonoBehaviour
{
    #region Public Methods

    /// <summary>
    /// Registry of live objects shared by all subclasses; Awake adds to it and OnDestroy removes
    /// from it.
    /// </summary>
    private static List<ScriptedObject> m_lstScriptedObjects = new List<ScriptedObject>();

    [HideInInspector]
    public Savable m_savable;

    [SerializeField]
    protected bool m_bActive = true;
    /// <summary>
    /// Setting this also activates or deactivates the game object at once. The flag itself outlives
    /// deactivation, which StreamVolumeActive relies on.
    /// </summary>
    public bool Active
    {
        set
        {
            m_bActive = value;
            gameObject.SetActive(value);
        }
        get
        {
            return m_bActive;
        }
    }

    protected bool m_bInitialActiveFlag;

    /// <summary>
    /// If set before Start runs, Start restores ObjectState once before storing a fresh snapshot.
    /// </summary>
    protected bool m_bDelayRestoreState = false;
    public bool DelayRestoreState
    {
        set { m_bDelayRestoreState = value; }
        get { return m_bDelayRestoreState; }
    }

    public virtual void Activate()
    {
        Active = true;
    }

    private void Deactivate()
    {
        Active = false;
    }

    public static List<ScriptedObject> ScriptedObjects
    {
        get { return m_lstScriptedObjects; }
    }

    public virtual Vector3 CentrePoint
    {
        get { return new Vector3(transform.position.x, transform.position.y, transform.position.z); }
    }

    public virtual bool HasValidSplineController
    {
        get { return false; }
    }

    /// <summary>
    /// Viewport coordinates run from 0 to 1 across the screen, with a margin of 0.1 allowed: x =
    /// 1.05 counts as on screen, x = 1.2 does not.
    /// </summary>
    public bool IsObjectOnScreen()
    {
        Camera cam = App.camera.camera;
        Vector3 vScreenPos = cam.WorldToViewportPoint(transform.position);
        return vScreenPos.x < 1.1f && vScreenPos.x > -0.1f && vScreenPos.y > -0.1f && vScreenPos.y < 1.1f;
    }

    public void ScriptedInputEvent(ScriptedEvent.ScriptedEventMethod eInputMethod, ScriptedEvent.ScriptedEventMask eInputMask)
    {
        ScriptedEvent scriptedEvent = GetComponent<ScriptedEvent>();

        if (scriptedEvent != null)
        {
            scriptedEvent.Input(eInputMethod, eInputMask);
        }
    }

    public static List<Transform> FindScriptedObjectsOfType(System.Type cType)
    {
        List<Transform> lstScriptedObjectsOfType = new List<Transform>();

        for (int nScriptedObjectCount = 0; nScriptedObjectCount < ScriptedObjects.Count; nScriptedObjectCount++)
        {
            if (ScriptedObjects[nScriptedObjectCount].GetComponent(cType) != null)
            {
                lstScriptedObjectsOfType.Add(ScriptedObjects[nScriptedObjectCount].transform);
            }
        }
        return lstScriptedObjectsOfType;
    }

    /// <summary>
    /// Keeps objects whose position lies inside the box and that carry at least one of the given
    /// component types.
    /// </summary>
    public static List<ScriptedObject> FindScriptedObjectsOfTypesInOOBB(List<System.Type> lstTypes, OOBB cOOBB)
    {
        List<ScriptedObject> lstScriptedObjectsInBoundingBox = new List<ScriptedObject>();
        for (int nScriptedObjectCount = 0; nScriptedObjectCount < ScriptedObjects.Count; nScriptedObjectCount++)
        {
            if (cOOBB.Contains(ScriptedObjects[nScriptedObjectCount].transform.position))
            {
                CheckScriptedObjectInVolumeOfType(ref lstScriptedObjectsInBoundingBox, lstTypes, nScriptedObjectCount);
            }
        }
        return lstScriptedObjectsInBoundingBox;
    }

    public static List<ScriptedObject> FindScriptedObjectsOfTypesInSphere(List<System.Type> lstTypes, Sphere cSphere)
    {
        List<ScriptedObject> lstScriptedObjectsInBoundingBox = new List<ScriptedObject>();
        for (int nScriptedObjectCount = 0; nScriptedObjectCount < ScriptedObjects.Count; nScriptedObjectCount++)
        {
            if (cSphere.Contains(ScriptedObjects[nScriptedObjectCount].transform.position))
            {
                CheckScriptedObjectInVolumeOfType(ref lstScriptedObjectsInBoundingBox, lstTypes, nScriptedObjectCount);
            }
        }
        return lstScriptedObjectsInBoundingBox;
    }

    /// <summary>
    /// Adds the object at this registry index on the first matching type and stops, so each object
    /// appears at most once.
    /// </summary>
    private static void CheckScriptedObjectInVolumeOfType(ref List<ScriptedObject> lstScriptedObjectsInBoundingBox, List<System.Type> lstTypes, int nScriptedObjectCount)
    {
        for (int nType = 0; nType < lstTypes.Count; nType++)
        {
            if (!lstScriptedObjectsInBoundingBox.Contains(ScriptedObjects[nScriptedObjectCount]) && ScriptedObjects[nScriptedObjectCount].GetComponent(lstTypes[nType]))
            {
                lstScriptedObjectsInBoundingBox.Add(ScriptedObjects[nScriptedObjectCount]);
                return;
            }
        }
    }

    /// <summary>
    /// True for a reset entry into the level, or for a plain entry when this object is marked to
    /// reset. In either case RestoreState leaves the object as the scene built it.
    /// </summary>
    protected bool WillResetOnLevelLoad()
    {
        return  ((App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevelReset) ||
                ((App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevel) && m_bResetObjectOnLevelEntry));
    }

    public static void UpdateObjectStates(CheckPoint cCheckPoint)
    {
        for (int nScriptedObject = 0; nScriptedObject < m_lstScriptedObjects.Count; nScriptedObject++)
        {
            ScriptedObject scriptedObject = m_lstScriptedObjects[nScriptedObject];

            m_lstScriptedObjects[nScriptedObject].UpdateState();
        }
    }

    public static void RestoreObjectStates()
    {
        for (int nScriptedObject = 0; nScriptedObject < m_lstScriptedObjects.Count; nScriptedObject++)
        {
            m_lstScriptedObjects[nScriptedObject].RestoreState(false);
        }
    }

    /// <summary>
    /// Creates ObjectState on first use and fills it from the live object. ID stays -1 unless Awake
    /// found a Savable component. type holds the runtime class name, which tells subclasses apart.
    /// </summary>
    public virtual bool StoreState()
    {
        if(ObjectState == null)
        {
            ObjectState = new ScriptedObjectState();
        }

        ObjectState.Name = gameObject.name;
        ObjectState.ID = -1;
        ObjectState.m_bSavedInitialActive = m_bInitialActiveFlag;

        ObjectState.active = Active;
        ObjectState.position = transform.position;
        ObjectState.rotation = transform.rotation.eulerAngles;
        ObjectState.type = GetType().ToString();

        // Note: This is a hack since the checkpoint saver isn't ordered correctly. This system needs to be
        //  completely rewritten.
        if (m_savable != null)
        {
            ObjectState.ID = m_savable.ID;
        }

        return true;
    }

    /// <summary>
    /// ObjectState has to be stored before this runs. Rotation is kept as Euler angles and rebuilt
    /// with Quaternion.Euler, and the rigidbody is given the same pose. Active is set last, which
    /// switches the game object to its saved state.
    /// </summary>
    public virtual void RestoreState(bool bForceRestore = false)
    {
        if(!bForceRestore && WillResetOnLevelLoad())
        {
            return;
        }

        transform.position = ObjectState.position;
        transform.rotation = Quaternion.Euler(ObjectState.rotation);

        if (rigidbody != null)
        {
            rigidbody.position = ObjectState.position;
            rigidbody.rotation = Quaternion.Euler(ObjectState.rotation);
        }

        m_bInitialActiveFlag    = ObjectState.m_bSavedInitialActive;
        Active                  = ObjectState.active;
    }

    public virtual bool UpdateState()
    {
        return StoreState();
    }

    /// <summary>
    /// Order matters here: a delayed restore runs first, StoreState then records the result, and
    /// finally the game object is set to match Active.
    /// </summary>
    public virtual void Start()
    {
        if(DelayRestoreState)
        {
            DelayRestoreState = false;
            RestoreState(false);
        }

        // Update the saved initial active flag
        StoreState();
        
        // Now set the correct state
        gameObject.SetActive(Active);
    }

    /// <summary>
    /// The Exists check keeps the registry free of duplicates. The initial active flag is taken
    /// from the serialized value before Start changes anything.
    /// </summary>
    public virtual void Awake()
    {
        if(!m_lstScriptedObjects.Exists(element => element == this))
        {
            m_lstScriptedObjects.Add(this);
        }

        m_savable = GetComponent<Savable>();
        m_bInitialActiveFlag = m_bActive;
    }

    public virtual void OnDestroy()
    {
        m_lstScriptedObjects.Remove(this);
    }

    #endregion

    #region	Public Members

    public ScriptedObjectState ObjectState;

    protected class ScriptedObjectPauseState
    {
    }
    protected ScriptedObjectPauseState m_cPauseState = null;

    public bool m_bResetObjectOnLevelEntry = false;

    #endregion

    #region Protected Methods

    /// <summary>
    /// Disabling the component stops Unity from calling its Update; the pause state is created only
    /// once per pause.
    /// </summary>
    public virtual void PauseObject()
    {
        if (m_cPauseState == null)
        {
            m_cPauseState = new ScriptedObjectPauseState();
        }

        // make sure 'Update' is disabled
        enabled = false;
    }

    public virtual void UnPauseObject()
    {
        enabled = true;
        m_cPauseState = null;
    }

    #endregion

    /// <summary>
    /// Casts straight down onto the floor layers with no length limit and moves the point to the
    /// hit height, keeping x and z. A point with no floor below it stays where it is.
    /// </summary>
    public void SnapPointToSpline(Transform cPoint)
    {
        RaycastHit splineHit;

        if (Physics.Raycast(cPoint.position, -Vector3.up, out splineHit, Mathf.Infinity, PhysicsMasks.FloorLayerMask))
        {
            cPoint.position = new Vector3(cPoint.position.x, splineHit.point.y, cPoint.position.z);
        }
    }

    // Used by streaming to set object active
    public virtual void StreamVolumeActive(bool active)
    {
        // Only the game object changes; m_bActive is untouched, so an object switched off by
        // script stays off when its volume becomes active.
        if(active && Active)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}

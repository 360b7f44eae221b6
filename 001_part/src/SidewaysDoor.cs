/*
 * Moves Abe or AbeElum through a linked pair of sideways doors: touching a door's trigger passes
 * the character's component and this door to its FromSidewaysDoorSetState. Every door shares one
 * static marker that remembers the destination door. When the character turns up inside that
 * door's trigger, the destination ignores it instead of sending it straight back. The marker
 * clears when a collider leaves the destination's trigger.
 */
using System;

[Serializable]
[UnityEngine.AddComponentMenu("Scripts/Mechanical/SidewaysDoor")]
public class SidewaysDoor : ScriptedObject
{
    #region SidewaysDoor Members

    #region Protected

    [UnityEngine.SerializeField]
    private SidewaysDoor m_cExitDoor;

    [UnityEngine.SerializeField]
    private UnityEngine.Transform m_cToDoorPosition;

    [UnityEngine.SerializeField]
    private string m_transitionAnimation;

    [UnityEngine.SerializeField]
    private bool m_reverseAnimation;

    /// <summary>
    /// Static, so across the whole scene only one door at a time is skipped as the door just
    /// arrived at.
    /// </summary>
    private static SidewaysDoor m_ExitedDoor = null;

    #endregion

    #region Properties

    public SidewaysDoor ExitDoor
    {
        get{return m_cExitDoor;}
        set{m_cExitDoor = value;}
    }
    
    public UnityEngine.Transform ToDoorPosition
    {
        get{return m_cToDoorPosition;}
        set{m_cToDoorPosition = value;}
    }
    
    public string TransitionAnimation
    {
        get{return m_transitionAnimation;}
        set{m_transitionAnimation = value;}
    }
    
    public bool ReverseAnimation
    {
        get{return m_reverseAnimation;}
        set{m_reverseAnimation = value;}
    }

    #endregion

    #region MonoBehavior

    private void Start()
    {
        if(m_cToDoorPosition)
        {
            // The controller goes on the destination transform's own object and is limited to the
            // character type before Search runs. SnapPointToSpline follows, and all of this
            // happens before base.Start.
            BezierSplineGOController cController = m_cToDoorPosition.gameObject.AddComponent<BezierSplineGOController>();
            cController.Type = BezierSplineGO.BezierSplineGOTypes.character;
            cController.Search(true);
            SnapPointToSpline(m_cToDoorPosition);
        }

        base.Start();
    }

    private void OnTriggerEnter(UnityEngine.Collider cCollider)
    {
        if(this == m_ExitedDoor)
        {
            return;
        }
        bool bHandled = false;

        Abe cAbe = cCollider.GetComponent<Abe>();
        if(cAbe)
        {
            // The paired door is recorded, not this one, so it is the destination's trigger that
            // gets skipped.
            m_ExitedDoor = m_cExitDoor;
            cAbe.FromSidewaysDoorSetState(this, EntryPoint.IdName.Invalid, false);
            bHandled = true;
        }
        else
        {
            AbeElum cMeech = cCollider.GetComponent<AbeElum>();
            if(cMeech)
            {
                m_ExitedDoor = m_cExitDoor;
                cMeech.FromSidewaysDoorSetState(this, EntryPoint.IdName.Invalid, false);
                bHandled = true;
            }
        }
    }

    private void OnTriggerExit(UnityEngine.Collider cCollider)
    {
        if(this == m_ExitedDoor)
        {
            m_ExitedDoor = null;
        }
    }

    #endregion

    #endregion
}

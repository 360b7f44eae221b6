/*
 * Hides child ChantFlies objects while they are out of the camera's view, and shows them again
 * when they come back into view. Start sets up an empty item list and arms a one-shot setup. On
 * the third Update, if the current level is FreeFireZone, that setup switches on proximity
 * activation, includes flies, and builds the list through LoadList. From then on, each Update
 * calls RunProximityActivation, which uses UpdateOnScreenFlag's padded viewport test to hide an
 * item that has left the view and show a hidden item once it returns.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GroupOptimization : MonoBehaviour
{
    /// <summary>
    /// Seconds of accumulated frame time between visibility retests of an item that is currently
    /// shown.
    /// </summary>
    private const float TIME_SLICE_RETEST_OFFSCREEN  = 0.8f;
    private List<GroupOptimizationItem> m_lGroupOptimizationItem;
    private bool m_bTimeSliceDebugLogEnable = false;
    private bool m_bTimeSliceCustomLevelAtUpdateEnable = true;
    /// <summary>
    /// One-shot setup flag: it is cleared the first time the counter below passes 2, so level setup
    /// never runs twice.
    /// </summary>
    private bool m_bTimeSliceCustomLevelAtUpdateFlag;
    private int m_nTimeSliceCustomLevelAtUpdateCount;
    private string m_sDebugParentName = String.Empty;
    private bool m_bIncludeChantFlies;
    private bool m_bIncludeChantBirds;
    /// <summary>
    /// While false, Update skips RunProximityActivation, and that method does nothing. Only the
    /// FreeFireZone setup sets it true.
    /// </summary>
    private bool m_bTimeSliceProximityActivationEnable;
    public Vector3 lastAbePosition = default(Vector3);
    private void Start ()
    {
        if (m_bTimeSliceDebugLogEnable)
        {
        }
        // Starts empty so the per-item loops are harmless before LoadList replaces the list.
        m_lGroupOptimizationItem = new List<GroupOptimizationItem>();
        m_bTimeSliceProximityActivationEnable = false;
        m_bIncludeChantFlies = false;
        m_bIncludeChantBirds = false;

        // Arms the one-shot setup only when the enable switch is on.
        if (m_bTimeSliceCustomLevelAtUpdateEnable)
        {
            m_bTimeSliceCustomLevelAtUpdateFlag = true;
        }
        else
        {
            m_bTimeSliceCustomLevelAtUpdateFlag = false;
        }
    }
    void Update ()
    {
        if (m_bTimeSliceCustomLevelAtUpdateEnable && m_bTimeSliceCustomLevelAtUpdateFlag)
        {
            m_nTimeSliceCustomLevelAtUpdateCount++;
            // The counter reads 1 and 2 on the first two Updates and fails the test. It passes on
            // the third, giving the scene a couple of frames before the children are collected.
            if (m_nTimeSliceCustomLevelAtUpdateCount > 2)
            {
                bool bChanged = false;
                
                // Cleared before the level check, so setup runs at most once even on other levels.
                m_bTimeSliceCustomLevelAtUpdateFlag = false;
                // Compares the level name with the enum member's name as text.
                if (App.getInstance().GetCurrentLevelName() == LevelList.ScriptedEventLevels.FreeFireZone.ToString())
                {
                    m_bIncludeChantFlies = true;
                    if (!m_bTimeSliceProximityActivationEnable)
                    {
                        bChanged = true;
                        m_bTimeSliceProximityActivationEnable = true;
                    }
                    // Runs after m_bIncludeChantFlies is set so that LoadList collects the flies.
                    LoadList ();

                    if (m_bTimeSliceDebugLogEnable && bChanged)
                    {
                    }
                }
                else if (m_bTimeSliceDebugLogEnable)
                {
                }
                if (m_bTimeSliceDebugLogEnable && m_bTimeSliceProximityActivationEnable)
                {
                    foreach (GroupOptimizationItem item in m_lGroupOptimizationItem)
                    {
                        float fCameraDistance = Vector3.Distance (item.m_oGameObject.transform.position,
                            App.abe.CentrePoint);
                    }
                }
            }
        }
        if (m_bTimeSliceProximityActivationEnable)
        {
            RunProximityActivation();
        }
    }
    /// <summary>
    /// Walks every item each call. A shown item is retested on a timer and hidden when it falls out
    /// of view. A hidden item is retested on every call and shown again as soon as it is back in
    /// view.
    /// </summary>
    public void RunProximityActivation()
    {
        if (m_bTimeSliceProximityActivationEnable)
        {
            foreach (GroupOptimizationItem item in m_lGroupOptimizationItem)
            {
                // Once marked, an item is skipped on every later pass, because this class resets
                // the mark only in Init.
                if (item.m_bExternalDeactivated)
                {
                    continue;
                }
                bool bProceed = true;
                bool bChantFliesReady = item.m_bCanGetOnScreenFlag;
                // An active fly group that reports it must not be deactivated skips this pass and
                // counts as on screen, so it is never hidden mid-effect.
                if ((item.m_oGameObject.activeSelf == true) && (item.m_eType == GroupOptimizationType.ChantFlies))
                {
                    if (item.m_cChantFlies)
                    {
                        if (!item.m_cChantFlies.IsOkayToTemporarilyDeactivate())
                        {
                            bProceed = false;
                            item.m_bCanGetOnScreenFlag = true;
                            if (m_bTimeSliceDebugLogEnable)
                            {
                            }
                        }
                    }
                }
                if (bProceed)
                {
                    float fCameraDistance = Vector3.Distance (item.m_oGameObject.transform.position, 
                        App.abe.CentrePoint);
                    if (m_bTimeSliceDebugLogEnable)
                    {
                    }

                    // Time accumulates only while the item is shown; the test below needs strictly
                    // more than 0.8 seconds.
                    if (item.m_bTimeSliceOffScreen == false)
                    {
                        item.m_fTimeSliceDeltaTime += Time.deltaTime;
                        if (m_bTimeSliceDebugLogEnable)
                        {
                        }
                        if (item.m_fTimeSliceDeltaTime > TIME_SLICE_RETEST_OFFSCREEN)
                        {
                            {
                                UpdateOnScreenFlag(item);
                                item.m_fTimeSliceDeltaTime = 0.0f;
                                // The bucket exceeds 8 at a distance of 90 or more. Starting the
                                // timer at -0.4 then makes the next retest wait just over 1.2
                                // seconds instead of 0.8. The bucket is refreshed only while the
                                // item is hidden, so it holds the value from its last hidden pass.
                                if (item.m_nDebugAbeDistance > 8)
                                {
                                    item.m_fTimeSliceDeltaTime = item.m_fTimeSliceDeltaTime - 0.4f;
                                }
                                else
                                {
                                }
                                // Off screen condition has been detected
                                if (!item.m_bCanGetOnScreenFlag)
                                {
                                    if (m_bTimeSliceDebugLogEnable)
                                    {
                                    }
                                    // If the object is still active, this class hides it and
                                    // remembers that it did. If it is already inactive, something
                                    // else turned it off, so the item is marked external and left
                                    // alone from then on.
                                    if (item.m_oGameObject.activeSelf)
                                    {
                                        item.m_bTimeSliceOffScreen = true;
                                        item.m_oGameObject.SetActive(false);
                                    }
                                    else
                                    {
                                        item.m_bExternalDeactivated = true;
                                        if (m_bTimeSliceDebugLogEnable)
                                        {
                                        }
                                    }
                                }
                                else
                                {
                                    // Still Active at the moment
                                }
                            }
                        }
                        else
                        {
                            // Not Offscreen yet
                        }
                    }
                    else
                    {
                        // A hidden item has no timer and is retested every call, so it can
                        // reappear within one frame of coming back into view.
                        UpdateOnScreenFlag(item);
                        int nOldDistance = item.m_nDebugAbeDistance;
                        // Integer bucket of tens of units: for example, a distance of 95.7
                        // truncates to 95 and gives 9.
                        item.m_nDebugAbeDistance = ((int)fCameraDistance)/10;
                        if ((m_bTimeSliceDebugLogEnable == true) && (nOldDistance != item.m_nDebugAbeDistance))
                        {
                        }
                        // Reactivates the object. The timer keeps the value it had when the object
                        // was hidden, which is 0 or -0.4.
                        if (item.m_bCanGetOnScreenFlag)
                        {
                            if (m_bTimeSliceDebugLogEnable)
                            {
                            }
                            item.m_bTimeSliceOffScreen = false;
                            item.m_oGameObject.SetActive(true);
                        }
                    }
                    if (bChantFliesReady != item.m_bCanGetOnScreenFlag)
                    {
                        if (m_bTimeSliceDebugLogEnable)
                        {
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds a box whose size on each axis is the radius, so its half-extent is half the radius.
    /// It projects the two opposite corners into viewport space and counts the item as visible when
    /// they overlap the viewport widened by 0.25 on every side, that is, -0.25 to 1.25 instead of 0
    /// to 1. With no camera, the item counts as visible, so nothing is hidden.
    /// </summary>
    private void UpdateOnScreenFlag(GroupOptimizationItem newItem)
    {
        Camera camera = App.camera.camera;
        if (camera)
        {
            Bounds bounds = new Bounds (newItem.m_oGameObject.transform.position,
                new Vector3 (newItem.m_fRadius, newItem.m_fRadius, newItem.m_fRadius));
            Vector3 topPoint = camera.WorldToViewportPoint (bounds.center + (bounds.extents));
            Vector3 bottomPoint = camera.WorldToViewportPoint (bounds.center - (bounds.extents));
            newItem.m_bCanGetOnScreenFlag = (bottomPoint.x < 1.25f) && (topPoint.x > -0.25f)
                && (topPoint.y > -0.25f) && (bottomPoint.y < 1.25f);
        }
        else
        {
            newItem.m_bCanGetOnScreenFlag = true;
        }
    }
    /// <summary>
    /// Discards the old list and every item's timer and flags, then rebuilds it from the components
    /// found under this object.
    /// </summary>
    private void LoadList()
    {
        m_lGroupOptimizationItem = new List<GroupOptimizationItem>();
        if (m_bIncludeChantFlies)
        {
            bool bSuccess;
            // List Chant Flies
            ChantFlies[] results = GetComponentsInChildren<ChantFlies> ();
            if (m_bTimeSliceDebugLogEnable)
            {
            }
            foreach (ChantFlies item in results)
            {
                GroupOptimizationItem newItem = new GroupOptimizationItem ();

                GameObject itemObject = item.gameObject;
                if (m_bTimeSliceDebugLogEnable)
                {
                    string parentName = String.Empty;
                    if (itemObject.transform.parent)
                    {
                        parentName = itemObject.transform.parent.name;
                    }
                }

                // Returns false only for a null component; such entries are left out of the list.
                bSuccess = newItem.InitChantFlies (item);
                if (bSuccess)
                {
                    m_lGroupOptimizationItem.Add (newItem);
                }
            }
        }
        if (m_bIncludeChantBirds)
        {
            ChantBird[] birds = GetComponentsInChildren<ChantBird> ();
            if (m_bTimeSliceDebugLogEnable)
            {
            }
            foreach (ChantBird item in birds)
            {
                GroupOptimizationItem newItem = new GroupOptimizationItem ();
                GameObject itemObject = item.gameObject;
                string parentName = String.Empty;
                // Hard code chant bird detect radius to 1 meter cube because they are too small to compare reliable
                if (item.transform.parent)
                {
                    parentName = item.transform.parent.name;
                }
                if (m_bTimeSliceDebugLogEnable)
                {
                }

                // Birds use a fixed radius instead of asking the component for one.
                newItem.Init (GroupOptimizationType.ChantBird, itemObject, 1.0f, parentName);
                m_lGroupOptimizationItem.Add (newItem);
            }
        }
    }
    void ProximityDeactivateAll()
    {

    }
    void ProximityActivateAllNotDead()
    {

    }

}
/*
    Helper class.  Cull items that are off screen.
*/
public class GroupOptimizationItem
{
    public GroupOptimizationType m_eType;
    public GameObject m_oGameObject;
    public float m_fRadius;
    public string m_sParentName;
    /// <summary>
    /// Set when the object was found already inactive at the moment it would have been hidden; it
    /// excludes the item from all later passes.
    /// </summary>
    public bool m_bExternalDeactivated;
    /// <summary>
    /// True only while this class itself has deactivated the object.
    /// </summary>
    public bool m_bTimeSliceOffScreen;
    /// <summary>
    /// Starts true, so a new item counts as visible until its first test.
    /// </summary>
    public bool m_bCanGetOnScreenFlag = true;
    /// <summary>
    /// Seconds accumulated toward the next retest; it can start negative after a retest at long
    /// range.
    /// </summary>
    public float m_fTimeSliceDeltaTime;
    /// <summary>
    /// Distance bucket in tens of units, written only while the item is hidden.
    /// </summary>
    public int m_nDebugAbeDistance;
    public ChantFlies m_cChantFlies;

    public GroupOptimizationItem()
    {
    }
    /// <summary>
    /// Resets the visibility state to shown and on screen with a zero timer. It leaves the distance
    /// bucket and the fly reference untouched.
    /// </summary>
    public void Init(GroupOptimizationType itemType, GameObject itemObject, float radius, string parentName)
    {
        m_eType = itemType;
        m_oGameObject = itemObject;
        m_fRadius = radius;
        m_sParentName = parentName;
        m_bExternalDeactivated = false;
        m_bTimeSliceOffScreen = false;
        m_bCanGetOnScreenFlag = true;
        m_fTimeSliceDeltaTime = 0;
    }
    public bool InitChantFlies(ChantFlies chantFlies)
    {
        if (chantFlies == null)
        {
            return false;
        }
        GameObject itemObject = chantFlies.gameObject;
        string parentName = String.Empty;
        if (itemObject.transform.parent)
        {
            parentName = itemObject.transform.parent.name;
        }
        Init (GroupOptimizationType.ChantFlies, itemObject, chantFlies.GetDeactivateRadius(), parentName);
        // Stored after Init, which does not touch this field.
        m_cChantFlies = chantFlies;
        return true;
    }
    /// <summary>
    /// Returns a separate new item and leaves the one it is called on unchanged.
    /// </summary>
    public GroupOptimizationItem Create(GroupOptimizationType itemType, GameObject itemObject, float radius, String parentName = "")
    {
        GroupOptimizationItem item = new GroupOptimizationItem ();
        item.Init(itemType, itemObject, radius, parentName);
        return item;

    }
    void InitEmpty()
    {
        Init (GroupOptimizationType.None, null, 1.0f, String.Empty);
    }
}

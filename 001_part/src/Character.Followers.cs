#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
#endregion

/// <summary>
/// Base class for handling characters
/// </summary>
public partial class Character : JAWStateDriven
{
    #region Member Variables

    #region Protected member properties

    #endregion
    #endregion

    #region Private & Restricted Functions

    #region Abstract Helper Functions

    /// <summary>
    /// this function checks for an edge between a position and a specified displacement, similiar to the activation line
    /// </summary>
    /// <parameter name="fDisplacement">the displacement to check edges along</parameter>
    /// <parameter name="fStep">the step in the displacement</parameter>
    protected bool CheckForEdgeBetweenPlayerControllerAndDisplacement(float fDisplacement, float fStep, out float fDistance)
    {
        // Number of probe steps; fStep's sign is dropped, so the probes always follow the sign of
        // fDisplacement. For example, a displacement of -3 with a step of 0.5 gives 6 steps of
        // -0.5 each.
        float fSteps = Mathf.Abs(fDisplacement / fStep);
        // Recovers a signed step size from the absolute step count, so the probes walk backwards
        // along the spline when fDisplacement is negative.
        float fStepDisplacement = fDisplacement / fSteps;
        // The extra iteration probes the end point as well. With a fractional step count,
        // CeilToInt makes the last probe overshoot the displacement by up to one step.
        for (int i = 0; i < Mathf.CeilToInt(fSteps) + 1; i++)
        {
            // The point is relative to the controller's current spline position. The first probe
            // (i = 0) is at the character itself.
            Vector3 point = SmartSplineController.CalculatePointAlongSpline(fStepDisplacement * i);
            // Casts from half the controller height above the feet, so floor geometry the
            // character stands in is still hit from above.
            point.y = transform.position.y + m_cCharacterController.height * 0.5f;
            // A probe with no floor below within one floor spacing counts as a ledge.
            if (!Physics.Raycast(point, -Vector3.up, GameSettings.DistanceBetweenFloors, PhysicsMasks.FloorLayerMask))
            {
                // The distance reported is to the last probe that found floor, one step back from
                // the gap. If the first probe already misses, i - 1 is -1 and the result is one
                // step length.
                fDistance = Mathf.Abs(fStepDisplacement * (i - 1));
                return true;
            }
        }
        // When no edge is found, the distance is infinite, so callers comparing distances never
        // treat a missing edge as near.
        fDistance = float.PositiveInfinity;
        return false;
    }

    /// <summary>
    /// this function checks for edges between two player controllers, similiar to the
    /// char reachable functions
    /// </summary>
    /// <parameter name="cPlayerController">player controller to check edges against</parameter>
    /// <parameter name="fStep">the step in the player controllers displacement</parameter>
    protected bool CheckForEdgeBetweenPlayerControllers(SmartSplineController cPlayerController, float fStep = 0.5f)
    {
        // The edge is checked only when both controllers share a spline. A target on another
        // spline always reports no edge.
        if (cPlayerController.BezierSplineGO == m_cSmartSplineController.BezierSplineGO)
        {
            float displacement = cPlayerController.m_position.DistanceFromStart - m_cSmartSplineController.m_position.DistanceFromStart;
            // The step count is rounded up, so the walk covers the whole gap. Unlike the
            // displacement version, the loop below stops before the target's own position.
            float steps = Mathf.CeilToInt(Mathf.Abs(displacement / fStep));
            if (displacement < 0.0f)
            {
                // fStep becomes negative so the probes run towards a target behind this character
                // on the spline.
                fStep *= -1.0f;
            }
            for (int i = 0; i < Mathf.CeilToInt(steps); i++)
            {
                // Probes start at this character's position (i = 0) and move towards the other
                // controller in steps of fStep.
                Vector3 point = m_cSmartSplineController.CalculatePointAlongSpline(fStep * i);
                point.y = transform.position.y + m_cCharacterController.height * 0.5f;
                if (!Physics.Raycast(point, -Vector3.up, GameSettings.DistanceBetweenFloors, PhysicsMasks.FloorLayerMask))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// this function checks for edges between two player controllers, similiar to the
    /// char reachable functions
    /// </summary>
    /// <parameter name="cBezierSplineGOController">spline controller to check edges against</parameter>
    /// <parameter name="fStep">the step in the player controllers displacement</parameter>
    protected bool CheckForEdgeBetweenPlayerControllers(BezierSplineGOController cBezierSplineGOController, float fStep)
    {
        // This is the same walk as the SmartSplineController overload, but the target is a plain
        // spline follower.
        if (cBezierSplineGOController.BezierSplineGO == m_cSmartSplineController.BezierSplineGO)
        {
            float displacement = cBezierSplineGOController.m_position.DistanceFromStart - m_cSmartSplineController.m_position.DistanceFromStart;
            // For example, a displacement of 2.3 with a step of 0.5 gives 5 steps, so probes at 0,
            // 0.5, 1.0, 1.5 and 2.0.
            float steps = Mathf.CeilToInt(Mathf.Abs(displacement / fStep));
            if (displacement < 0.0f)
            {
                fStep *= -1.0f;
            }
            for (int i = 0; i < Mathf.CeilToInt(steps); i++)
            {
                Vector3 point = m_cSmartSplineController.CalculatePointAlongSpline(fStep * i);
                point.y = transform.position.y + m_cCharacterController.height * 0.5f;
                if (!Physics.Raycast(point, -Vector3.up, GameSettings.DistanceBetweenFloors, PhysicsMasks.FloorLayerMask))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// returns true when this character is using the elevator
    /// </summary>
    public bool UsingElevator()
    {
        // Holding a lift reference is not enough. The character must also be in the Lift state.
        if (m_cElevator != null || m_cCargoElevator != null)
        {
            if (m_eState == States.Lift)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// returns true when this character is riding the elevator
    /// </summary>
    public bool RidingElevator()
    {
        // Only the passenger lift is checked. The cargo lift never counts as riding here.
        if (m_cElevator != null && !m_cElevator.GetComponent<LiftController>().InStation)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when the input character is visible based on half the charactercontroller height
    /// </summary>
    protected bool HalfCharacterControllerVisible(Character cTarget)
    {
        // Only the vertical gap is compared. A target at any horizontal distance passes if its
        // feet lie within half this controller's height.
        if (Mathf.Abs(cTarget.transform.position.y - transform.position.y) <= m_cCharacterController.height * 0.5f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// resize the cast outwards for this characters charactercontroller so characters can hear through walls
    /// </summary>
    protected void ResizeHearingBounds(ref Bounds cHearingBounds, Vector3 vecInitialHearingBoundExtents)
    {
        // Forward offsets collect how far walls cut into the +x and +z sides, backward offsets the
        // -x and -z sides. The y axis is never shrunk.
        Vector3 vecForwardOffset = Vector3.zero;
        Vector3 vecBackwardOffset = Vector3.zero;
        RaycastHit sHit;
        Vector3 vecPosition = transform.position;
        // Rays start at mid-body height, so low floor edges do not count as walls.
        vecPosition.y += m_cCharacterController.height * 0.5f;
        // The extents are half-sizes, so they are doubled to get the full box size.
        Vector3 vecInitialBounds = vecInitialHearingBoundExtents * 2.0f;

        // in the case of a possible zero getting into these bounds, send out an error
        if (vecInitialBounds.x == 0.0f || vecInitialBounds.y == 0.0f || vecInitialBounds.z == 0.0f)
        {
            // The method returns before any raycast, so the bounds stay exactly as they were
            // passed in.
            characterError();
            return;
        }
        if (Physics.Raycast(vecPosition, new Vector3(1.0f, 0.0f, 0.0f), out sHit, vecInitialHearingBoundExtents.x,
            PhysicsMasks.WallLayerMask))
        {
            // The shrink equals the part of the extent beyond the wall. For example, an extent of
            // 5 and a wall at 2 give a shrink of 3.
            vecForwardOffset.x += vecInitialHearingBoundExtents.x - sHit.distance;
        }
        if (Physics.Raycast(vecPosition, new Vector3(0.0f, 0.0f, 1.0f), out sHit, vecInitialHearingBoundExtents.z,
            PhysicsMasks.WallLayerMask))
        {
            vecForwardOffset.z += vecInitialHearingBoundExtents.z - sHit.distance;
        }
        if (Physics.Raycast(vecPosition, new Vector3(-1.0f, 0.0f, 0.0f), out sHit, vecInitialHearingBoundExtents.x,
            PhysicsMasks.WallLayerMask))
        {
            vecBackwardOffset.x += vecInitialHearingBoundExtents.x - sHit.distance;
        }
        if (Physics.Raycast(vecPosition, new Vector3(0.0f, 0.0f, -1.0f), out sHit, vecInitialHearingBoundExtents.z,
            PhysicsMasks.WallLayerMask))
        {
            vecBackwardOffset.z += vecInitialHearingBoundExtents.z - sHit.distance;
        }
        // For example, initial x extents of 5 with walls at 2 (+x) and 4 (-x) give a size of 10 -
        // (3 + 1) = 6.
        Vector3 vecShrinkSize = vecBackwardOffset + vecForwardOffset;
        cHearingBounds.size = new Vector3(vecInitialBounds.x - vecShrinkSize.x, vecInitialBounds.y - vecShrinkSize.y,
            vecInitialBounds.z - vecShrinkSize.z);
        Vector3 vecCenter = transform.position;
        // The centre moves away from each wall by half the shrink on that side. In the example
        // above it shifts -1.5 + 0.5 = -1 on x, which spans -4..2 around the position, touching
        // the +x wall.
        vecCenter -= vecForwardOffset * 0.5f;
        vecCenter += vecBackwardOffset * 0.5f;
        // The centre uses the feet position, not the mid-body ray origin.
        cHearingBounds.center = vecCenter;
    }

    /// <summary>
    /// resize the two excite bounds if there are any walls in the way
    /// even if we get a lot of false negatives, this should stop things from just exploding outwards.
    /// </summary>
    /// <parameter name="cHearingBounds1">the first excite bounds</parameter>
    /// <parameter name="vecInitialHearingBoundExtents1">the first excite bounds initial extents</parameter>
    /// <parameter name="cHearingBounds2">the second excite bounds</parameter>
    /// <parameter name="vecInitialHearingBoundExtents2">the second excite bounds initial extents</parameter>
    protected void Resize2HearingBounds(ref Bounds cHearingBounds1, Vector3 vecInitialHearingBoundExtents1, ref Bounds cHearingBounds2,
        Vector3 vecInitialHearingBoundExtents2)
    {
        Vector3 vecForwardOffset1 = Vector3.zero;
        Vector3 vecBackwardOffset1 = Vector3.zero;
        Vector3 vecForwardOffset2 = Vector3.zero;
        Vector3 vecBackwardOffset2 = Vector3.zero;
        RaycastHit sHit;
        Vector3 vecPosition = transform.position;
        vecPosition.y += m_cCharacterController.height * 0.5f;
        Vector3 vecInitialBounds1 = vecInitialHearingBoundExtents1 * 2.0f;
        Vector3 vecInitialBounds2 = vecInitialHearingBoundExtents2 * 2.0f;

        // in the case of a possible zero getting into these bounds, send out an error
        if (vecInitialBounds1.x == 0.0f || vecInitialBounds1.y == 0.0f || vecInitialBounds1.z == 0.0f)
        {
            characterError();
            return;
        }
        // Both bounds must be non-zero before anything is cast. If either has a zero size, neither
        // is resized.
        if (vecInitialBounds2.x == 0.0f || vecInitialBounds2.y == 0.0f || vecInitialBounds2.z == 0.0f)
        {
            characterError();
            return;
        }
        // One ray per direction serves both bounds, so it is cast to the larger extent on that
        // axis. Each bound then takes only hits inside its own extent.
        Vector3 vecMaxSize = Vector3.Max(vecInitialHearingBoundExtents1, vecInitialHearingBoundExtents2);
        if (Physics.Raycast(vecPosition, new Vector3(1.0f, 0.0f, 0.0f), out sHit, vecMaxSize.x, PhysicsMasks.WallLayerMask))
        {
            // This guard is needed because the ray may reach further than bound 1's extent.
            // Without it the shrink would go negative and the bounds would grow.
            if (sHit.distance < vecInitialHearingBoundExtents1.x)
            {
                vecForwardOffset1.x += vecInitialHearingBoundExtents1.x - sHit.distance;
            }
            if (sHit.distance < vecInitialHearingBoundExtents2.x)
            {
                vecForwardOffset2.x += vecInitialHearingBoundExtents2.x - sHit.distance;
            }
        }
        if (Physics.Raycast(vecPosition, new Vector3(0.0f, 0.0f, 1.0f), out sHit, vecMaxSize.z, PhysicsMasks.WallLayerMask))
        {
            if (sHit.distance < vecInitialHearingBoundExtents1.z)
            {
                vecForwardOffset1.z += vecInitialHearingBoundExtents1.z - sHit.distance;
            }
            if (sHit.distance < vecInitialHearingBoundExtents2.z)
            {
                vecForwardOffset2.z += vecInitialHearingBoundExtents2.z - sHit.distance;
            }
        }
        if (Physics.Raycast(vecPosition, new Vector3(-1.0f, 0.0f, 0.0f), out sHit, vecMaxSize.x, PhysicsMasks.WallLayerMask))
        {
            if (sHit.distance < vecInitialHearingBoundExtents1.x)
            {
                vecBackwardOffset1.x += vecInitialHearingBoundExtents1.x - sHit.distance;
            }
            if (sHit.distance < vecInitialHearingBoundExtents2.x)
            {
                vecBackwardOffset2.x += vecInitialHearingBoundExtents2.x - sHit.distance;
            }

        }
        if (Physics.Raycast(vecPosition, new Vector3(0.0f, 0.0f, -1.0f), out sHit, vecMaxSize.z, PhysicsMasks.WallLayerMask))
        {
            if (sHit.distance < vecInitialHearingBoundExtents1.z)
            {
                vecBackwardOffset1.z += vecInitialHearingBoundExtents1.z - sHit.distance;
            }
            if (sHit.distance < vecInitialHearingBoundExtents2.z)
            {
                vecBackwardOffset2.z += vecInitialHearingBoundExtents2.z - sHit.distance;
            }
        }
        Vector3 vecShrinkSize1 = vecBackwardOffset1 + vecForwardOffset1;
        Vector3 vecShrinkSize2 = vecBackwardOffset2 + vecForwardOffset2;
        cHearingBounds1.size = new Vector3(vecInitialBounds1.x - vecShrinkSize1.x, vecInitialBounds1.y - vecShrinkSize1.y,
            vecInitialBounds1.z - vecShrinkSize1.z);
        cHearingBounds2.size = new Vector3(vecInitialBounds2.x - vecShrinkSize2.x, vecInitialBounds2.y - vecShrinkSize2.y,
            vecInitialBounds2.z - vecShrinkSize2.z);

        Vector3 vecCenter1 = transform.position;
        Vector3 vecCenter2 = transform.position;
        vecCenter1 -= vecForwardOffset1 * 0.5f;
        vecCenter1 += vecBackwardOffset1 * 0.5f;
        vecCenter2 -= vecForwardOffset2 * 0.5f;
        vecCenter2 += vecBackwardOffset2 * 0.5f;
        cHearingBounds1.center = vecCenter1;
        cHearingBounds2.center = vecCenter2;

    }

    /// <summary>
    /// simple function that tells whether a character is on screen
    /// </summary>
    public bool IsOnScreen()
    {
        // The result is true if any skinned mesh is being rendered by any camera, scene view
        // included. With no skinned meshes it is always false.
        for (int i = 0; i < m_acSkinnedMeshRenderer.Length; i++)
        {
            if (m_acSkinnedMeshRenderer[i].isVisible)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// returns the hash key of the current state this characters animator is in.
    /// </summary>
    protected int EvaluateAnimation()
    {
        // This is a reverse lookup by value. If no hash maps to the current state, FirstOrDefault
        // gives a default pair and the key returned is 0. If several hashes map to it, the first
        // one in dictionary order wins.
        return m_dictStateHashes.Where(x => x.Value == m_eCurrentState).FirstOrDefault().Key;
    }


    #endregion

    #region OrderlyHelperFunctions

    public void AddFollower(Transform cAdd)
    {
        // Duplicates are not checked. Adding the same transform twice lists it twice.
        m_lstFollowers.Add(cAdd);
        // Sorting runs before the look target is set, so follow targets are already assigned when
        // the follower starts looking at this character.
        SortFollowers();
        // The follower must carry a Character component, otherwise the next line throws.
        Character cCharCompo = cAdd.GetComponent<Character>();
        cCharCompo.LookAtTarget = this.transform;

        // The music steps up on the first follower when at level 0, and again at three or more
        // followers when at level 1 or below.
        if (m_lstFollowers.Count == 1 && App.musicsystem.GetGamePlayLevel() == 0)
        {
            App.musicsystem.GamePlayLevelUp();
        }
        else if (m_lstFollowers.Count >= 3 && App.musicsystem.GetGamePlayLevel() <= 1)
        {
            App.musicsystem.GamePlayLevelUp();
        }
    }
    /// <summary>
    /// Removing always steps the music down once, whether or not the transform was in the list or
    /// the level had risen for it.
    /// </summary>
    public void RemoveFollower(Transform cRemove)
    {
        Character cCharCompo = cRemove.GetComponent<Character>();
        // The follow target is cleared before sorting, so a removed follower keeps no link into
        // the remaining chain.
        cCharCompo.FollowTarget = null;
        cCharCompo.LookAtTarget = null;
        m_lstFollowers.Remove(cRemove);
        SortFollowers();
        App.musicsystem.GamePlayLevelDown();
    }

    private void SortFollowers()
    {
        // Nothing happens with no followers or without a spline controller, so existing follow
        // targets stay as they are.
        if (m_lstFollowers.Count > 0 && m_cSmartSplineController != null)
        {
            List<FollowerData> lstSortFollowers = new List<FollowerData>();

            //calculate the distances and who is facing what
            if (m_cSmartSplineController.FacingRight)
            {
                for (int i = 0; i < m_lstFollowers.Count; i++)
                {
                    Character cCharCompo = m_lstFollowers[i].GetComponent<Character>();
                    // This is straight-line distance, not distance along the spline.
                    float fDistance = Vector3.Distance(m_lstFollowers[i].position, this.transform.position);
                    if (IsFacing(m_lstFollowers[i]))
                    {
                        lstSortFollowers.Add(new FollowerData(m_lstFollowers[i], fDistance, cCharCompo.SmartSplineController.BezierSplineGO));
                    }
                    else
                    {
                        lstSortFollowers.Add(new FollowerData(m_lstFollowers[i], -fDistance, cCharCompo.SmartSplineController.BezierSplineGO));
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_lstFollowers.Count; i++)
                {
                    Character cCharCompo = m_lstFollowers[i].GetComponent<Character>();
                    float fDistance = (m_lstFollowers[i].position - this.transform.position).magnitude;
                    if (IsFacing(m_lstFollowers[i]))
                    {
                        lstSortFollowers.Add(new FollowerData(m_lstFollowers[i], -fDistance, cCharCompo.SmartSplineController.BezierSplineGO));
                    }
                    else
                    {
                        lstSortFollowers.Add(new FollowerData(m_lstFollowers[i], fDistance, cCharCompo.SmartSplineController.BezierSplineGO));
                    }
                }
            }
            // Followers are grouped per spline, so each spline forms its own chain.
            Dictionary<BezierSplineGO, List<FollowerData>> dictFollowers = GenerateFollowerDictionary(lstSortFollowers);
            foreach (KeyValuePair<BezierSplineGO, List<FollowerData>> kp in dictFollowers)
            {
                //was at the start of the list
                if (kp.Value[0].m_cFollower == transform)
                {
                    m_ePositionInFollowerList = PositionInFollowerList.Leader;
                    // Stops at i > 0 because index 0 is this character, who follows no one.
                    for (int i = kp.Value.Count - 1; i > 0; i--)
                    {
                        Character cCharCompo = kp.Value[i].m_cFollower.GetComponent<Character>();
                        cCharCompo.FollowTarget = kp.Value[i - 1].m_cFollower;
                    }
                }
                //was at the end of the list
                else if (kp.Value[kp.Value.Count - 1].m_cFollower == transform)
                {
                    m_ePositionInFollowerList = PositionInFollowerList.End;
                    for (int i = 0; i < kp.Value.Count - 1; i++)
                    {
                        Character cCharCompo = kp.Value[i].m_cFollower.GetComponent<Character>();
                        cCharCompo.FollowTarget = kp.Value[i + 1].m_cFollower;
                    }
                }
                else
                {
                    m_ePositionInFollowerList = PositionInFollowerList.Middle;
                    bool isInList = false;
                    int nIndex = -1;
                    // Finds this character's index so followers on both sides can point inwards
                    // towards it.
                    for (int i = 0; i < kp.Value.Count; i++)
                    {
                        if (kp.Value[i].m_cFollower == transform)
                        {
                            isInList = true;
                            nIndex = i;
                            break;
                        }
                    }
                    // This branch runs for splines that hold only followers, when this character
                    // is not on that spline.
                    if (!isInList)
                    {
                        // Each follower targets its right-hand neighbour, and the last one targets
                        // its left. With a single entry, i - 1 would be -1.
                        for (int i = 0; i < kp.Value.Count; i++)
                        {
                            // The leader's own entry is always added to every group before
                            // sorting. The chain members here are compared against this
                            // character's transform, not that entry.
                            if (kp.Value[i].m_cFollower != transform)
                            {
                                Character cCharCompo = kp.Value[i].m_cFollower.GetComponent<Character>();
                                if (i != kp.Value.Count - 1)
                                {
                                    cCharCompo.FollowTarget = kp.Value[i + 1].m_cFollower;
                                }
                                else
                                {
                                    cCharCompo.FollowTarget = kp.Value[i - 1].m_cFollower;
                                }
                            }
                        }
                        continue;
                    }
                    // Entries before the leader follow the next one inwards, entries after follow
                    // the previous one. The leader's own entry is skipped.
                    for (int i = 0; i < kp.Value.Count; i++)
                    {
                        Character cCharCompo = kp.Value[i].m_cFollower.GetComponent<Character>();
                        if (i < nIndex)
                        {
                            {
                                cCharCompo.FollowTarget = kp.Value[i + 1].m_cFollower;
                            }
                        }
                        else if (i > nIndex)
                        {
                            {
                                cCharCompo.FollowTarget = kp.Value[i - 1].m_cFollower;
                            }
                        }
                    }
                }
            }
        }
    }

    private Dictionary<BezierSplineGO, List<FollowerData>> GenerateFollowerDictionary(List<FollowerData> lstFollowerData)
    {
        // Keys are splines. Followers keep the order they had in the input list until the sort
        // below.
        Dictionary<BezierSplineGO, List<FollowerData>> Ret = new Dictionary<BezierSplineGO, List<FollowerData>>();
        for (int i = 0; i < lstFollowerData.Count; i++)
        {
            if (Ret.ContainsKey(lstFollowerData[i].m_cBezierSplineGO))
            {
                Ret[lstFollowerData[i].m_cBezierSplineGO].Add(lstFollowerData[i]);
            }
            else
            {
                Ret.Add(lstFollowerData[i].m_cBezierSplineGO, new List<FollowerData>() { lstFollowerData[i] });
            }
        }

        foreach (KeyValuePair<BezierSplineGO, List<FollowerData>> kv in Ret)
        {
            // Every group gets an entry for App.abe at distance 0. The leader checks in
            // SortFollowers compare against this character's transform, so they match only when
            // this character is that object.
            kv.Value.Add(new FollowerData(App.abe.transform, 0, kv.Key));
            // List.Sort is not stable, so followers at equal signed distances may swap order
            // between calls.
            kv.Value.Sort(delegate(FollowerData FollowerDataA, FollowerData FollowerDataB)
            {
                return FollowerDataA.m_fDistance.CompareTo(FollowerDataB.m_fDistance);
            }
            );
        }

        return Ret;
    }

    public bool HasFollower(Transform cFollower)
    {
        if (m_lstFollowers.Contains(cFollower))
        {
            return true;
        }
        return false;
    }
    #endregion

    #region Caching

    /// <summary>
    /// checks if the centre of the charactercontroller is on the floor, cached since this is called a couple of times per frame
    /// </summary>
    protected bool CentreOnFloor()
    {
        // The ray reaches half a unit past the controller's bottom, so small gaps and slopes still
        // count as floor.
        if (Physics.Raycast(CentrePoint, -Vector3.up,
            (m_cCharacterController.height / 2) + .5f, PhysicsMasks.FloorLayerMask))
        {
            return true;
        }
        return false;
    }

    //
    // Function Description:
    // 		Called from various Animation events.  Sets the current foot down and the quid pill
    // 		to enable the foot down material sounds to be played.
    //
    private void FootDown(string strFootDown)
    {
        // get the current foot and set it as the foot down
        switch (strFootDown)
        {
            // These strings must match the animation event parameters exactly. Any other string
            // leaves the previous foot in place and still casts below it.
            case "Left":
                m_eFootDown = Foot.Left;
                m_currentFootDown = m_leftFoot;
                break;

            case "Right":
                m_eFootDown = Foot.Right;
                m_currentFootDown = m_rightFoot;
                break;

            default:
                break;
        }

        // perform a check for the material that is under the foot after performing the foot down motion
        // this function/animation event is common to all characters that walk; abe, mudoken(all), paramite(non quilled)
        // note that weird 2.0 unit error factored into y extents of the model
        RaycastHit sHit;
        // The ray starts above the foot by the collider's vertical half-size and reaches 2 units
        // down.
        bool bHitSomething = Physics.Raycast(m_currentFootDown.position + new Vector3(0.0f, collider.bounds.extents.y, 0.0f),
            -Vector3.up, out sHit, 2.0f, PhysicsMasks.FloorLayerMask);
        if (bHitSomething)
        {
            // A hit floor without a CollisionMaterial keeps the previous floor sound.
            CollisionMaterial cMaterialType = sHit.transform.gameObject.GetComponent<CollisionMaterial>();

            // if there is indeed a cmaterial sound component, set the material used
            if (cMaterialType != null)
            {
                setFloorSound(cMaterialType.MaterialType);
            }
        }
    }

    //
    // Function Description:
    // 		Called from various Animation events.  Determines which limb is up for the hand up event
    // 		this is used to trailer out the bottom lead and jewel pill locations for abe because the bottom lead tracks the limb motion.
    //
    private void HandUp(string strHandUp)
    {
        // Events fired while blending between states are ignored, so the outgoing clip cannot flip
        // the hand.
        if (Animator.IsInTransition(0) == false)
        {
            switch (strHandUp)
            {
                case "Left":
                    m_eHandUp = Hand.Left;
                    break;

                case "Right":
                    m_eHandUp = Hand.Right;
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// facing the initial direction
    /// </summary>
    protected bool FacingInitialDirection()
    {
        // True when the current facing matches the facing recorded at Start.
        if ((m_bInitialFacingRight && FacingRight) || (!m_bInitialFacingRight && !FacingRight))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// force the character to the initial position
    /// </summary>
	protected void ForceToInitialPosition()
    {
        // This restores the spline and position saved by SetInitialSplineVariables. The Position
        // is rebuilt so later moves cannot alter the saved copy.
        m_cSmartSplineController.BezierSplineGO = m_cInitialSpline;
        m_cSmartSplineController.m_position = new BezierSplineGO.Position(m_cInitialSplinePosition.T, m_cInitialSplinePosition.CurvePosition,
            m_cInitialSplinePosition.DistanceFromStart);
    }

    /// <summary>
    /// determines whether the character is facing the initial position
    /// </summary>
    protected bool FacingInitialPosition()
    {
        if (IsFacing(m_cInitialSpline.CalculatePoint(m_cInitialSplinePosition.T)))
        {
            return true;
        }
        return false;
    }

    protected Vector3 FallVelocity
    {
        // Vertical velocity is dropped, so only horizontal travel carries into a fall.
        get { return new Vector3(m_vecAverageVelocity.x, 0.0f, m_vecAverageVelocity.z); }
    }

    protected void SetInitialSplineVariables()
    {
        m_cInitialSpline = m_cSmartSplineController.BezierSplineGO;
        m_cInitialSplinePosition = new BezierSplineGO.Position(m_cSmartSplineController.m_position.T, m_cSmartSplineController.m_position.m_curvePosition,
            m_cSmartSplineController.m_position.m_distanceFromStart);
    }

    #endregion

    #endregion

    #region Public & Internal Functions

    #region Interface Definitions

    /// <summary>
    /// overriding activate so only characters that are not already active and not dead get activated.
    /// </summary>
    public override void Activate()
    {
        // Activating an already active or dead character is a no-op.
        if (!IsActiveInGameplay() && !Dead)
        {
            base.Activate();
        }
    }

    public override void Awake()
    {
        m_cCharacterShadow = GetComponentInChildren<Projector>();
        m_cCharacterController = GetComponent<CharacterController>();
        m_acSkinnedMeshRenderer = GetComponentsInChildren<SkinnedMeshRenderer>();
        m_acRenderers = GetComponentsInChildren<Renderer>();
        m_cSmartSplineController = GetComponent<SmartSplineController>();

        // The physics components currently reside on the parent root character object.
        if (m_cDeathPlaneEffect == null)
        {
            m_cDeathPlaneEffect = GetComponent<DeathPlaneEvent>();
        }

        m_cUpperBodyControl = GetComponent<UpperBodyControl>();

        // Registers this character before base.Awake. Cover zones are tried in order, and the
        // first that accepts the character stops the search.
        m_lstCharacter.Add(this);
        for (int i = 0; i < CoverZone.m_lstCoverZones.Count; i++)
        {
            if (CoverZone.m_lstCoverZones[i].ProcessCover(this))
                break;
        }
        base.Awake();
    }

    public override void Start()
    {
        // Disables foot pivot blending, so the root position comes from the animation alone.
        Animator.feetPivotActive = 0.0f;
        // A gravity set before Start is kept. Otherwise the global default is used.
        if (!m_fCharacterGravity.HasValue)
        {
            m_fCharacterGravity = GameSettings.getInstance().m_CharacterGravity;
        }
        for (int i = 0; i < m_lstUpperBodyStateMask.Count; i++)
        {
            // Duplicate state entries in the list are skipped, so the dictionary add cannot throw.
            if (!m_dictUpperBodyStateMask.ContainsKey(m_lstUpperBodyStateMask[i]))
            {
                m_dictUpperBodyStateMask.Add(m_lstUpperBodyStateMask[i], true);
            }
        }
        // picks up weird incorrect default values from animator in some cases
        float fHeight = m_cAnimator.GetFloat("fHeight");
        float fRadius = m_cAnimator.GetFloat("fRadius");
        // The controller centre is raised by half the height plus the offset, so its bottom sits
        // at the offset above the transform.
        ResizeCharacterController(fHeight, fRadius, new Vector3(0.0f, fHeight * 0.5f + m_fHeightOffset, 0.0f));
        CanKill = false;

        // This must run after the spline controller is in place. FacingInitialDirection,
        // ForceToInitialPosition and FacingInitialPosition rely on these saved values.
        SetInitialSplineVariables();

        m_sPositionInfoLastFrame.cBezierSplineGO = m_cSmartSplineController.BezierSplineGO;
        m_sPositionInfoLastFrame.sPosition = m_cSmartSplineController.m_position;

        // The flag is only ever set here, never cleared. Its value before Start stands when the
        // character faces left.
        if (FacingRight)
        {
            m_bInitialFacingRight = true;
        }

        m_fMotionSpeed = 0.0f;
        m_motionVelocity = Vector3.zero;

        // AbeElum keeps whatever shadow luminance it already has, and its materials are left
        // untouched.
        if (Type != Types.AbeElum)
        {
            switch (Type)
            {
                case Types.Abe:
                    fShadowLuminance = LevelSettings.getInstance().m_AbeLuminance;
                    break;

                case Types.Elum:
                    fShadowLuminance = LevelSettings.getInstance().m_ElumLuminance;
                    break;

                case Types.MudokonNative:
                    fShadowLuminance = LevelSettings.getInstance().m_MudNativeLuminance;
                    break;

                case Types.MudokonSlave:
                    fShadowLuminance = LevelSettings.getInstance().m_MudSlaveLuminance;
                    break;

                case Types.Paramite:
                    fShadowLuminance = LevelSettings.getInstance().m_ParamiteLuminance;
                    break;

                case Types.Scrab:
                    fShadowLuminance = LevelSettings.getInstance().m_ScrabLuminance;
                    break;

                case Types.Slig:
                    fShadowLuminance = LevelSettings.getInstance().m_SligLuminance;
                    break;

                case Types.Slog:
                    fShadowLuminance = LevelSettings.getInstance().m_SlogLuminance;
                    break;

                default:
                    break;
            }
            m_fInitialShadowLuminance = fShadowLuminance;
            foreach (SkinnedMeshRenderer skinnedRenderer in m_acSkinnedMeshRenderer)
            {
                // Reading .materials creates per-renderer material instances, so the luminance
                // change affects only this character.
                for (int i = 0; i < skinnedRenderer.materials.Length; ++i)
                {
                    Material m = skinnedRenderer.materials[i];
                    if (m.shader.name == "BumpSpecProbed")
                    {
                        m.SetFloat("_fShadowLuminance", fShadowLuminance);
                    }
                }
            }
        }

        m_startParent = transform.parent;

        // The width of the fall-damage band is the death range minus the start range, at the
        // current difficulty.
        m_fFallDamageZone = m_cFallDamageDeathRange.GetDifficultyValue() - m_cFallDamageStartRange.GetDifficultyValue();
        m_fFallHealthRange = m_nHealth - m_cFallDamage.GetDifficultyValue();
        m_cGenericRagdollMask = GetComponent<GenericRagdollMask>();

        m_vecPositionLastFrame = transform.position;

        m_bPauseCharacterSounds = false;

        // override off if shrykull
        if (m_bBlobShadowToggleEnable && m_eType == Types.Shrykull)
        {
            m_bBlobShadowToggleEnable = false;
        }

        //
        // Function Description:
        // 		Set up configurable flags for Character::Update()
        //
        m_bTimeSliceDebugLogEnable = false;

        //
        // ABE Function Description:
        // 		By default, disable all of the time slice updates till data is collected.
        //
        if (m_eType == Types.Abe || m_eType == Types.AbeElum)
        {
            m_bTimeSliceCustomLevelAtUpdateEnable = false;
            m_bOffscreenSleepZsOptimization = false;
            m_bOffscreenVisorScannerOptimization = false;
            m_bTimeSliceFarOffScreenFreezeEnable = false;
            m_bTimeSliceOffscreenAnimationEnable = false;
            m_bTimeSliceOnscreenUpdateEnable = false;
            m_bTimeSliceResizeHearingBoundsOffScreenEnable = false;
            m_bTimeSliceResizeHearingBoundsOnScreenEnable = false;
            m_bTimeSliceOffscreenFlag = false;
            m_bTimeSliceStateNonPreciseDecisionEnable = false;
        }
        else
        {
            m_bTimeSliceCustomLevelAtUpdateEnable = true;

            // This is always true, since the flag was set just above.
            if (m_bTimeSliceCustomLevelAtUpdateEnable)
            {
                m_bTimeSliceCustomLevelAtUpdateFlag = true;
            }

            // sleep Zs animation optimization, used only for Sligs for now, then
            // other characters as time permits and as visual effect is verified to be negligible
            if (m_eType == Types.Slig)
            {
                m_bOffscreenSleepZsOptimization = true;
            }

            // visor scanner animation optimization, used only for Sligs for now, then
            // other characters as time permits and as visual effect is verified to be negligible
            m_bOffscreenVisorScannerOptimization = true;

            // when character is far offscreen, chose to completely freeze its update
            m_bTimeSliceFarOffScreenFreezeEnable = true;

            // time slice animation update when offscreen is disabled by default, as not
            // all animations are currently characterized.  Animation update time is defaulted 1 second.
            m_bTimeSliceOffscreenAnimationEnable = false;

            // disabled until testing reveals how this could be used while on screen
            m_bTimeSliceOnscreenUpdateEnable = false;
            m_bTimeSliceOnscreenUpdateFlag = false;

            // Disallow use of this within Character::Update() time slided code,
            // there is a FPS increase, but the characters actually stop "hearing"
            // so this optimization will wait for a different solution that stops this significant FPS jump.
            m_bTimeSliceResizeHearingBoundsOffScreenEnable = false;

            // this shows a small FPS change that did not justify the visual
            // effect which was that characters would not hear as well offscreen visually onscreen.
            // must be false to turn on.
            m_bTimeSliceResizeHearingBoundsOnScreenEnable = false;

            m_bTimeSliceOffscreenFlag = false;
            m_bTimeSliceStateNonPreciseDecisionEnable = true;
            m_bTimeSliceNonPreciseDecisionFlag = false;
            m_bTimeSliceLastScreenOnOffEdgeDetect = false;

            m_bTimeSliceDisableJAWOnInactiveSpline = false;

        }

        base.Start();
    }

    /// <summary>
    /// cache the start position to help set the velocity
    /// </summary>
    public override void LateUpdate()
    {
        // The cached flag is refreshed once per frame, after movement has run.
        if (AtInitialPosition())
        {
            m_bAtInitialPosition = true;
        }
        else
        {
            m_bAtInitialPosition = false;
        }
        if (m_bRagdoll)
        {
            SpawnRagdoll();
        }
        if (m_bSpawningGibs)
        {
            SpawnGibsNow();
        }
        UpdateSmartSplineControllerAABB();
        // This is stored after the bounds update, so next frame's velocity is measured from this
        // frame's final position.
        m_vecPositionLastFrame = transform.position;
        base.LateUpdate();
    }
    #endregion

    #endregion
}

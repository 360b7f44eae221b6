/*
 * Manages a physics ragdoll object for a character. Each instance adds itself to a shared static
 * list in Awake and removes itself in OnDestroy. When more than three exist, Awake destroys the
 * earliest listed one that is neither being eaten nor spawned from Abe. Each frame, Update refits
 * the spline controller's bounds to the skinned meshes and runs a spline search, runs a
 * five-second fade countdown while the ragdoll is not being eaten, and forgets blood splatters
 * that have left the spine. FixedUpdate adds extra gravity and any impulse queued by ApplyImpulse,
 * and setBoneTransforms copies a pose from another mask before wiring RagdollAttachToObject onto
 * the root and spine.
 */
using System.Collections.Generic;
using UnityEngine;


public class CharacterRagdoll : GenericRagdollMask
{
    /// <summary>
    /// Shared registry of live ragdolls, kept in the order they woke; the 8 is only an initial
    /// capacity, and the cap in Awake is what limits the count.
    /// </summary>
    public static List<CharacterRagdoll> m_lstCharacterRagdolls = new List<CharacterRagdoll>(8);

    public Transform m_cGibPrefab;
    /// <summary>
    /// Guards GibRagdoll, so a second call in the same frame, before the deferred Destroy runs,
    /// does not spawn a second gib prefab.
    /// </summary>
    bool m_bGibbed = false;

    [HideInInspector]
    public Rigidbody[] m_lstRigidBodies;

    [HideInInspector]
    public bool m_isAttached;

    [HideInInspector]
    public SmartSplineController m_cSmartSplineController;
    [HideInInspector]
    public SkinnedMeshRenderer[] m_acSkinnedMeshRenderer;

    /// <summary>
    /// Attach components registered by addAttachScript; replaced with a new list on each
    /// setBoneTransforms or ReInitAfterRestore call so entries do not pile up.
    /// </summary>
    List<RagdollAttachToObject> m_joints = new List<RagdollAttachToObject>();
    public bool m_canAttach = true;

    public Character m_cCharacterRagdollSpawnedFrom;

    /// <summary>
    /// Impulse request queued by ApplyImpulse and consumed by the next FixedUpdate; if ApplyImpulse
    /// is called twice before then, only the later vector is applied.
    /// </summary>
    bool m_bApplyImpulse = false;
    Vector3 m_vecImpulse = Vector3.zero;

    [HideInInspector]
    public bool m_bCountingDownToOffscreenFade = false;
    [HideInInspector]
    public Timer m_cOffscreenFadeTimer = TimerManager.GetTimer();

    [HideInInspector]
    public bool m_bBeingEaten = false;

    public Transform RootTransform
    {
        get
        {
            return m_cRoot;
        }
    }

    public Vector3 Position
    {
        get
        {
            return m_cRoot.position;
        }
    }

    public List<GameObject> m_lstBloodSplattersRagdoll = new List<GameObject>();

    void  Awake()
    {
        this.m_cSmartSplineController = this.GetComponentInChildren<SmartSplineController>();
        this.m_acSkinnedMeshRenderer = this.GetComponentsInChildren<SkinnedMeshRenderer>();
        m_lstRigidBodies = GetComponentsInChildren<Rigidbody>();

        // Registering before the cap check makes this new ragdoll count toward the limit; since it
        // is last in the list, it is only chosen below if no earlier entry qualifies.
        m_lstCharacterRagdolls.Add(this);
        // Cap the number of ragdolls there can be
        if (m_lstCharacterRagdolls.Count > 3)
        {
            // Scans from the oldest entry. Example: with four ragdolls where the first was spawned
            // from Abe, the second is faded out; if every entry is being eaten or from Abe, none
            // is removed and the count stays above three.
            for (int nIndex = 0; nIndex < m_lstCharacterRagdolls.Count; ++nIndex)
            {
                if (!m_lstCharacterRagdolls[nIndex].m_bBeingEaten && !(m_lstCharacterRagdolls[nIndex].m_cCharacterRagdollSpawnedFrom is Abe))
                {
                    // Destroy is deferred, so the faded entry stays in the list until its
                    // OnDestroy removes it; the break limits each new ragdoll to evicting one
                    // other.
                    m_lstCharacterRagdolls[nIndex].FadeOutRagdoll();
                    break;
                }
            }
        }

        // Give this ragdoll to all ragdoll joints as a custom data reference.
        RagdollJoint[] acRagdollJoints = GetComponentsInChildren<RagdollJoint>();
        for (int nIndex = 0; nIndex < acRagdollJoints.Length; ++nIndex)
        {
            RagdollJoint cRagdollJoint = acRagdollJoints[nIndex];
            // Each RagdollJoint in the hierarchy gets a back-reference to this ragdoll.
            cRagdollJoint.m_cCharacterRagdoll = this;
        }
    }

    void Start()
    {
        if (null != this.m_cSmartSplineController)
        {
            // The bounds are built before the first Search, so the search sees the body's current
            // extent rather than an empty box.
            this.InitSmartSplineControllerAABB();
            this.m_cSmartSplineController.PositioningOffSpline = true;
            this.m_cSmartSplineController.RotatingOffSpline = true;
            this.m_cSmartSplineController.Search(true, false, false, false);
        }
    }

    void Update()
    {
        if (null != this.m_cSmartSplineController)
        {
            this.UpdateSmartSplineControllerAABB();
            // A failed search clears the spline object, so the controller does not keep a spline
            // it no longer finds.
            if (!this.m_cSmartSplineController.Search(true, false, false, false))
            {
                this.m_cSmartSplineController.BezierSplineGO = null;
            }
        }

        if (m_bBeingEaten)
        {
            // We're not offscreen if we're currently being eaten
            if (m_bCountingDownToOffscreenFade)
            {
                // Resetting while eaten means the full five seconds start again only after eating
                // stops.
                m_cOffscreenFadeTimer.Reset();
                m_bCountingDownToOffscreenFade = false;
            }
        }
        else
        {
            // Deal with ragdoll fading.
            if (!m_bCountingDownToOffscreenFade)
            {
                m_bCountingDownToOffscreenFade = true;
                // Started once per stretch of not being eaten, because the flag stays set; this
                // path does not consult the camera.
                m_cOffscreenFadeTimer.Start(5.0f);
            }
        }

        // If we're done fading wait, fade out.
        if (m_cOffscreenFadeTimer.State == Timer.TimerState.Expired)
        {
            FadeOutRagdoll();
        }

        // Walks backwards so RemoveAt does not shift an unvisited entry into the current index.
        for (int nBloodIndex = m_lstBloodSplattersRagdoll.Count - 1; nBloodIndex >= 0; --nBloodIndex)
        {
            // Only splatters still parented to m_cSpine02 are kept; any that were moved elsewhere
            // are dropped and will not be unparented in OnDestroy.
            if (m_lstBloodSplattersRagdoll[nBloodIndex].transform != null && m_lstBloodSplattersRagdoll[nBloodIndex].transform.parent != m_cSpine02)
            {
                m_lstBloodSplattersRagdoll.RemoveAt(nBloodIndex);
            }
        }
    }

    void FixedUpdate()
    {
        for (int nIndex = 0; nIndex < m_lstRigidBodies.Length; nIndex++)
        {
            // Extra gravitational acceleration, on top of any gravity the physics engine applies
            // itself, goes only to bodies moving faster than their sleep velocity, so slow bodies
            // are not pushed further.
            if (m_lstRigidBodies[nIndex].velocity.magnitude > m_lstRigidBodies[nIndex].sleepVelocity)
            {
                m_lstRigidBodies[nIndex].AddForce(Physics.gravity, ForceMode.Acceleration);
            }

            if (m_bApplyImpulse)
            {
                // Every rigidbody receives the full impulse, so the total momentum grows with the
                // body count; for example, twelve bodies each get the whole vector.
                m_lstRigidBodies[nIndex].AddForce(m_vecImpulse, ForceMode.Impulse);
            }
        }
        // Cleared after the loop so the queued impulse is applied in exactly one physics step.
        m_bApplyImpulse = false;
    }

    bool InOnScreen()
    {
        Vector3 viewPos = App.camera.camera.WorldToViewportPoint(m_cRoot.position);
        // Viewport coordinates run from 0 to 1 across the screen, widened here by a 0.1 margin;
        // for example, x = 1.05 counts as on screen and x = 1.2 does not.
        return viewPos.x < 1.1f && viewPos.x > -0.1f && viewPos.y > -0.1f && viewPos.y < 1.1f;
    }

    public void FadeOutRagdoll()
    {
        // Unity defers Destroy to the end of the frame; the registry and blood cleanup happen in
        // OnDestroy.
        Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        // Keeps the shared registry to live ragdolls, which the cap in Awake relies on.
        m_lstCharacterRagdolls.Remove(this);

        // Needs to be here so that the blood droplets don't get destroyed as well.
        for (int nBloodIndex = 0; nBloodIndex < m_lstBloodSplattersRagdoll.Count; nBloodIndex++)
        {
            if (m_lstBloodSplattersRagdoll[nBloodIndex].transform != null)
            {
                m_lstBloodSplattersRagdoll[nBloodIndex].transform.parent = null;
            }
        }
        // The list is cleared once every tracked splatter has been detached, so the ragdoll holds
        // no references to splatters that now live on their own.
        m_lstBloodSplattersRagdoll.Clear();
    }

    public void setBoneTransforms(GenericRagdollMask cGenericRagdollMaskToMatch)
    {
        // A fresh list, so attach components from an earlier call are not counted twice.
        m_joints = new List<RagdollAttachToObject>();

        if (m_cRoot != null && cGenericRagdollMaskToMatch.m_cRoot != null)
        {
            // Copies world-space position and rotation bone by bone, skipping any bone missing on
            // either side. If the bones are nested, setting a parent first and then each child
            // still leaves every copied bone at the source pose.
            updateTransform(m_cRoot, cGenericRagdollMaskToMatch.m_cRoot);
        }

        if (m_cLeftHip != null && cGenericRagdollMaskToMatch.m_cLeftHip != null)
        {
            updateTransform(m_cLeftHip, cGenericRagdollMaskToMatch.m_cLeftHip);
        }

        if (m_cLeftKnee != null && cGenericRagdollMaskToMatch.m_cLeftKnee != null)
        {
            updateTransform(m_cLeftKnee, cGenericRagdollMaskToMatch.m_cLeftKnee);
        }

        if (m_cLeftFoot != null && cGenericRagdollMaskToMatch.m_cLeftFoot != null)
        {
            updateTransform(m_cLeftFoot, cGenericRagdollMaskToMatch.m_cLeftFoot);
        }


        if (m_cRightHip != null && cGenericRagdollMaskToMatch.m_cRightHip != null)
        {
            updateTransform(m_cRightHip, cGenericRagdollMaskToMatch.m_cRightHip);
        }

        if (m_cRightKnee != null && cGenericRagdollMaskToMatch.m_cRightKnee != null)
        {
            updateTransform(m_cRightKnee, cGenericRagdollMaskToMatch.m_cRightKnee);
        }

        if (m_cRightFoot != null && cGenericRagdollMaskToMatch.m_cRightFoot != null)
        {
            updateTransform(m_cRightFoot, cGenericRagdollMaskToMatch.m_cRightFoot);
        }


        if (m_cLeftArm != null && cGenericRagdollMaskToMatch.m_cLeftArm != null)
        {
            updateTransform(m_cLeftArm, cGenericRagdollMaskToMatch.m_cLeftArm);
        }

        if (m_cLeftElbow != null && cGenericRagdollMaskToMatch.m_cLeftElbow != null)
        {
            updateTransform(m_cLeftElbow, cGenericRagdollMaskToMatch.m_cLeftElbow);
        }


        if (m_cRightArm != null && cGenericRagdollMaskToMatch.m_cRightArm != null)
        {
            updateTransform(m_cRightArm, cGenericRagdollMaskToMatch.m_cRightArm);
        }

        if (m_cRightElbow != null && cGenericRagdollMaskToMatch.m_cRightElbow != null)
        {
            updateTransform(m_cRightElbow, cGenericRagdollMaskToMatch.m_cRightElbow);
        }

        if (m_cSpine00 != null && cGenericRagdollMaskToMatch.m_cSpine00 != null)
        {
            updateTransform(m_cSpine00, cGenericRagdollMaskToMatch.m_cSpine00);
        }

        if (m_cSpine01 != null && cGenericRagdollMaskToMatch.m_cSpine01 != null)
        {
            updateTransform(m_cSpine01, cGenericRagdollMaskToMatch.m_cSpine01);
        }

        if (m_cSpine02 != null && cGenericRagdollMaskToMatch.m_cSpine02 != null)
        {
            updateTransform(m_cSpine02, cGenericRagdollMaskToMatch.m_cSpine02);
        }

        if (m_cSpine03 != null && cGenericRagdollMaskToMatch.m_cSpine03 != null)
        {
            updateTransform(m_cSpine03, cGenericRagdollMaskToMatch.m_cSpine03);
        }

        if (m_cHead != null && cGenericRagdollMaskToMatch.m_cHead != null)
        {
            updateTransform(m_cHead, cGenericRagdollMaskToMatch.m_cHead);
        }

        // Attach scripts are added only after the pose has been copied, on the root and the second
        // spine bone.
        addAttachScript(m_cRoot);
        addAttachScript(m_cSpine01);
    }

    // This is so that we don't raise exceptions when serialising back in levels where Abe is kiled 
    public void ReInitAfterRestore()
    {
        // Rebuilds the same attach wiring as setBoneTransforms without copying a pose.
        m_joints = new List<RagdollAttachToObject>();

        addAttachScript(m_cRoot);
        addAttachScript(m_cSpine01);
    }

    public void attachToCollider()
    {
    }

    void updateTransform(Transform dest, Transform source)
    {
        dest.position = source.position;
        dest.rotation = source.rotation;
    }

    void addAttachScript(Transform dest)
    {
        // An existing component on the bone is reused, so repeated calls do not stack duplicates;
        // either way, it gets a back-reference to this ragdoll.
        RagdollAttachToObject joint = dest.GetComponent<RagdollAttachToObject>();
        if (joint == null)
        {
            joint = dest.gameObject.AddComponent<RagdollAttachToObject>();
        }
        m_joints.Add(joint);
        joint.m_ragdollControl = this;
    }

    public void GibRagdoll(Transform cGibPosition = null)
    {
        if (!m_bGibbed)
        {
            // When this is Abe's instantiated ragdoll, the death orbs are unparented first so that
            // destroying this object does not take them with it.
            if (App.abe.m_instantiatedRagdoll == transform)
            {
                App.abe.m_cDeathOrbs.transform.parent = null;
            }

            // Unity's Transform null check picks the spawn point: the given transform's position
            // if there is one, otherwise this ragdoll's own; the rotation is always this
            // ragdoll's.
            if (!cGibPosition)
            {
                Instantiate(m_cGibPrefab, transform.position, transform.rotation);
            }
            else
            {
                Instantiate(m_cGibPrefab, cGibPosition.position, transform.rotation);
            }
            Destroy(gameObject);
            // Setting the flag after Destroy still works, because the object lives until the end
            // of the frame.
            m_bGibbed = true;
        }
    }

    public void Zapped(Transform cZapPosition)
    {
        // The character's reference is cleared before RagdollZapped is called, so the character no
        // longer points at a ragdoll that is about to be destroyed.
        m_cCharacterRagdollSpawnedFrom.m_cCharacterRagdoll = null;
        m_cCharacterRagdollSpawnedFrom.RagdollZapped(cZapPosition);
        Destroy(this.gameObject);
    }

    public void ApplyVelocity(Vector3 vecVelocity)
    {
        for (int nIndex = 0; nIndex < m_lstRigidBodies.Length; nIndex++)
        {
            // Overwrites every body's velocity at once, unlike ApplyImpulse, which waits for
            // FixedUpdate.
            m_lstRigidBodies[nIndex].velocity = vecVelocity;
        }
    }

    public void ApplyImpulse(Vector3 vecImpulse)
    {
        m_bApplyImpulse = true;
        // Only queues the impulse; FixedUpdate applies it to every body and clears the flag.
        m_vecImpulse = vecImpulse;
    }

    void InitSmartSplineControllerAABB()
    {
        this.m_cSmartSplineController.InitAABB();
        this.UpdateSmartSplineControllerAABB();
    }

    void UpdateSmartSplineControllerAABB()
    {
        // The box is reset around the root position and then grown by the world bounds of each
        // skinned mesh, so it wraps the whole visible body.
        this.m_cSmartSplineController.ReInitAABB(m_cRoot.position);
        foreach (Renderer skinnedMeshRenderer in m_acSkinnedMeshRenderer)
        {
            this.m_cSmartSplineController.UpdateAABB(skinnedMeshRenderer.bounds);
        }
    }
}

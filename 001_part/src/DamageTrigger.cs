/*
 * Each frame, every DamageTrigger that is enabled and not waiting on a level load sends one
 * prebuilt TakeDamageMessage to each overlapping character and each overlapping ragdoll joint.
 * Awake and OnDestroy keep all live instances in a shared static list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DamageTrigger : TriggerBase
{
    /// <summary>
    /// This static registry holds every live DamageTrigger. It is filled in Awake and emptied in
    /// OnDestroy.
    /// </summary>
    public static List<DamageTrigger> m_lstDamageTrigger = new List<DamageTrigger>();

    [SerializeField] TakeDamageMessage.Types m_eDamageType;
    [SerializeField] int m_nDamageAmount;

    protected TakeDamageMessage m_cTakeDamageMessage;

    private float m_fRadius;



    public virtual void Awake()
    {
        m_lstDamageTrigger.Add(this);
    }

    public virtual void OnDestroy()
    {
        m_lstDamageTrigger.Remove(this);
    }


    /// <summary>
    /// The message is built once from the serialized damage type and amount. The radius is taken
    /// once from the collider as it is at this point: extents of (1, 1, 1) give about 1.73.
    /// </summary>
    public override void Start()
    {
        m_cTakeDamageMessage = new TakeDamageMessage(m_eDamageType, m_nDamageAmount, 0.0f, transform);

        // The half-diagonal is used as a cheap sphere radius before the exact box test.
        m_fRadius = collider.bounds.extents.magnitude;
    }

    void Update()
    {
        // Must not run if enabled but paused!
        if (m_bEnabled == true && App.getInstance().IsPendingLoad() == false)
        {
            Bounds tTestBounds = collider.bounds;
            Vector3 tTestCenter = tTestBounds.center;

            // For each character, the cheap FastProximityTest against the box centre and radius
            // comes first. Only characters that pass it and are active in gameplay with an enabled
            // controller get the exact bounds test.
            for (int i = 0; i < Character.m_lstCharacter.Count; i++)
            {
                Character cmps = Character.m_lstCharacter[i];

                if (cmps.FastProximityTest(tTestCenter, m_fRadius))
                {
                    if (cmps.IsActiveInGameplay() == true && cmps.CharacterController != null && cmps.CharacterController.enabled == true)
                    {
                        Bounds cBounds = cmps.CharacterController.bounds;

                        // Sever/Kill if bounding boxes intersect
                        if (tTestBounds.Intersects(cBounds))
                            Messenger.SendMessage(m_cTakeDamageMessage, cmps.transform);
                    }
                }
            }
            // Ragdoll joints skip the proximity step and are tested box against box directly. The
            // same message object is sent to every hit joint.
            for (int i = 0; i < RagdollJoint.m_lstRagdollJoints.Count; i++)
            {
                if (tTestBounds.Intersects(RagdollJoint.m_lstRagdollJoints[i].collider.bounds))
                {
                    Messenger.SendMessage(m_cTakeDamageMessage, RagdollJoint.m_lstRagdollJoints[i].transform);
                }
            }
        }
    }
}

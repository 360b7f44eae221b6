/*
 * Applies an explosion's effects when Init is called with a blast zone, either an oriented box or
 * a sphere. Init gathers scripted objects of the damageable types inside the zone, adding
 * Explosive when chaining, along with the ragdoll joints whose positions lie in it.
 * ProcessExplosion then drops objects blocked by geometry, sends damage to the rest, the ragdolls
 * and a triggering character, posts noise and explosion events, shakes the camera and changes the
 * music. Afterwards, scanner lasers whose collider bounds touch the zone's bounds are flagged as
 * tripped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public enum ExplosionSource
    {
        TimedMine,
        ToggleMine,
        ProximityMine,
        FlyingMine,
        Grenade,
        ChantSuppressor,
        SpiritRing,
        Shrykull,
        Unknown
    };

    public ExplosionSource m_eExplosionSource;

    /// <summary>
    /// Both overloads do the same steps in the same order: store the source, process damage, then
    /// flag lasers.
    /// </summary>
    public void Init(bool bChainExplosion, OOBB cBlastZone, int damage, Transform cTriggeredBy, ExplosionSource eExplosionSource)
    {
        m_eExplosionSource = eExplosionSource;
        ProcessExplosion(ScriptedObject.FindScriptedObjectsOfTypesInOOBB(GetTypeList(bChainExplosion), cBlastZone), damage, cTriggeredBy, CheckForRagdolls(cBlastZone));

        // ScannerLaser's aren't scriptedobjects so we need to check for them here for exploding mines
        CheckScannerLaserTrips(cBlastZone.GetBounds());
    }

    public void Init(bool bChainExplosion, Sphere cBlastZone, int damage, Transform cTriggeredBy, ExplosionSource eExplosionSource)
    {
        m_eExplosionSource = eExplosionSource;
        ProcessExplosion(ScriptedObject.FindScriptedObjectsOfTypesInSphere(GetTypeList(bChainExplosion), cBlastZone), damage, cTriggeredBy, CheckForRagdolls(cBlastZone));

        // ScannerLaser's aren't scriptedobjects so we need to check for them here for exploding mines
        CheckScannerLaserTrips(cBlastZone.GetBounds());
    }

    /// <summary>
    /// Tests only each joint's transform position, so a joint counts when its pivot point lies in
    /// the zone.
    /// </summary>
    private List<RagdollJoint> CheckForRagdolls(Sphere cSphere)
    {
        List<RagdollJoint> lstRagdolls = new List<RagdollJoint>();

        for (int i = 0; i < RagdollJoint.m_lstRagdollJoints.Count; i++)
        {
            if (cSphere.Contains(RagdollJoint.m_lstRagdollJoints[i].transform.position))
            {
                lstRagdolls.Add(RagdollJoint.m_lstRagdollJoints[i]);
            }
        }

        return lstRagdolls;
    }

    private List<RagdollJoint> CheckForRagdolls(OOBB cOOBB)
    {
        List<RagdollJoint> lstRagdolls = new List<RagdollJoint>();

        for (int i = 0; i < RagdollJoint.m_lstRagdollJoints.Count; i++)
        {
            if (cOOBB.Contains(RagdollJoint.m_lstRagdollJoints[i].transform.position))
            {
                lstRagdolls.Add(RagdollJoint.m_lstRagdollJoints[i]);
            }
        }

        return lstRagdolls;
    }

    /// <summary>
    /// Builds a fresh list on each call: eight creature types, or nine with Explosive when the
    /// explosion is a chain. lstTypes is set to the same list object, so the Add below extends it.
    /// </summary>
    private List<Type> GetTypeList(bool bChainExplosion)
    {
        List<Type> lstTypes = new List<Type>();

        List<Type> lstDamageablesTypes = new List<Type>();
        lstDamageablesTypes.Add(typeof(Abe));
        lstDamageablesTypes.Add(typeof(Slig));
        lstDamageablesTypes.Add(typeof(MudokonSlave));
        lstDamageablesTypes.Add(typeof(Slog));
        lstDamageablesTypes.Add(typeof(Scrab));
        lstDamageablesTypes.Add(typeof(Paramite));
        lstDamageablesTypes.Add(typeof(Elum));
        lstDamageablesTypes.Add(typeof(AbeElum));

        lstTypes = lstDamageablesTypes;

        // If this is a chain explosion we want to detonate all explosives, not just the ones that did the exploding
        if (bChainExplosion)
        {
            lstTypes.Add(typeof(Explosive));
        }

        return lstTypes;
    }

    /// <summary>
    /// Lasers with no collider are skipped. The flag is only ever set here, never cleared.
    /// </summary>
    private void CheckScannerLaserTrips(Bounds cBounds)
    {
        for (int i = 0; i < ScannerLaser.m_lstScanners.Count; i++)
        {
            ScannerLaser cScannerLaser = ScannerLaser.m_lstScanners[i];

            if (cScannerLaser.collider != null)
            {
                if (cScannerLaser.collider.bounds.Intersects(cBounds))
                {
                    cScannerLaser.m_bTrippedByExplosion = true;
                }
            }
        }
    }

    private void ProcessExplosion(List<ScriptedObject> lstScriptedObjectsInExplosion, int damage, Transform cTriggeredBy, List<RagdollJoint> lstRagdolls)
    {
        // Loop through on world geometry and remove if in the way
        for (int i = lstScriptedObjectsInExplosion.Count - 1; i >= 0; i--)
        {
            Vector3 vDirection = Vector3.zero;

            // Aims from the explosion to the object's CentrePoint. The ray length equals that
            // distance, so geometry beyond the target does not block it.
            vDirection = (lstScriptedObjectsInExplosion[i].CentrePoint) - transform.position;

            int iLayerMask = 0; // cast ray only against collidable layers and cancel out rest
            // Flying mines ignore the projectile collision layer; every other object can also be
            // shielded by it.
            if (lstScriptedObjectsInExplosion[i] is FlyingMine)
            {
                iLayerMask = PhysicsMasks.CombinePhysicsMasks(PhysicsMasks.WallLayerMask, PhysicsMasks.FloorLayerMask);
            }
            else
            {
                iLayerMask = PhysicsMasks.CombinePhysicsMasks(PhysicsMasks.WallLayerMask, PhysicsMasks.FloorLayerMask, PhysicsMasks.ProjectileCollisionLayerMask);
            }

            // Any hit along the path removes the object, so it takes no damage.
            if (Physics.Raycast(transform.position, vDirection.normalized, vDirection.magnitude, iLayerMask))
            {
                //Remove ScriptedObject from the list
                lstScriptedObjectsInExplosion.RemoveAt(i);
            }
        }

        // Send damage to remaining scriptedobjects and ragdolls
        TakeDamageMessage cTakeDamageMessage = new TakeDamageMessage(TakeDamageMessage.Types.Explosion, damage, 0.0f, transform);
        // A single message instance is sent to every remaining object and ragdoll.
        for (int i = 0; i < lstScriptedObjectsInExplosion.Count; i++)
        {
            Messenger.SendMessage(cTakeDamageMessage, lstScriptedObjectsInExplosion[i].transform);
        }

        // Ragdolls get no line-of-sight test and are damaged whenever they were found inside the
        // zone.
        for (int i = 0; i < lstRagdolls.Count; i++)
        {
            Messenger.SendMessage(cTakeDamageMessage, lstRagdolls[i].transform);
        }

        // Have to do this seperarly as the mine that triggered us will be destroyed before it can detect it
        if (cTriggeredBy != null && cTriggeredBy.GetComponent<Character>() != null)
        {
            Messenger.SendMessage(new TakeDamageMessage(TakeDamageMessage.Types.Explosion, damage, 0.0f, transform), cTriggeredBy);
        }

        EventEar.GetInstance().PostEvent(EventEar.Event.Noise, transform);
        EventEar.GetInstance().PostEvent(EventEar.Event.Explosion, transform);

        CameraShake cameraShake = Camera.main.GetComponent<CameraShake>();
        if (cameraShake != null)
        {
            cameraShake.Shake(4.0f, 10f, 1.0f);
        }

        App.musicsystem.SetGamePlayLevelNone(5.0f);

    }
}

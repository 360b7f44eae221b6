/*
 * Responds to named sound and particle events. Sounds are posted through the Wwise sound engine on
 * this GameObject. Particles are spawned at each bone listed for the name in the sibling
 * ParticleEventSettings, skipped off screen when asked, and chosen by floor material or taken from
 * a pool.
 */
using System;
using UnityEngine;

[AddComponentMenu("Scripts/Animation Events/Sound and Particle event")]
public class SoundAndParticleAnimEvent : MonoBehaviour
{
    private ScriptedObject m_object;
    private ParticleEventSettings m_events;

    void Start()
    {
        m_object = GetComponent<ScriptedObject>();
        m_events = GetComponent<ParticleEventSettings>();
    }
    
    void SoundEvent(string soundName)
    {
        AkSoundEngine.PostEvent(soundName, this.gameObject);
    }

    /// <summary>
    /// Offsets the object by radius along the camera's right plus up and projects both corners;
    /// true if that box overlaps the 0..1 viewport and both corners lie in front of the camera, so
    /// partly visible counts.
    /// </summary>
    bool IsOnScreen(Transform t, float radius)
    {
        Camera camera = App.camera.camera;
        Vector3 offset = (camera.transform.right.normalized + camera.transform.up.normalized)*radius;
        Vector3 p = camera.WorldToViewportPoint(transform.position + offset);
        Vector3 p2 = camera.WorldToViewportPoint(transform.position - offset);
        return (p2.x < 1.0f && p.x > 0.0f && p.y > 0.0f && p2.y < 1.0f && p2.z > 0.0f && p.z > 0.0f); 
    }
    
    void ParticleEvent(string particleName)
    {
        // Names without settings are ignored.
        if (m_events.m_fastParticleData.ContainsKey(particleName))
        {
            ParticleEventSettings.particleData data = m_events.m_fastParticleData[particleName];

            if(data.m_onscreenonly)
            {
                if(!IsOnScreen(transform, 1))
                {
                    return;
                }
            }

            if(data.m_bones[0] != null && data.m_particles[0] != null)
            {
                for (int i = 0; i < data.m_bones.Count; i++)
                {
                    GameObject bone = data.m_bones[i];
                                        
                    // Uses the first prefab whose name contains the character's current floor
                    // material, e.g. Grass matches Dust_Grass; with no match nothing spawns for
                    // that bone.
                    if(data.m_affectedByMaterial)
                    {                        
                        for(int j = 0; j < data.m_particles.Count; j++)
                        {
                            GameObject particleswithmaterial = data.m_particles[j];
                            if(particleswithmaterial.name.Contains((m_object as Character).m_currentFloorMaterial.ToString()))
                            {
                                Instantiate(particleswithmaterial, bone.transform.position, bone.transform.rotation);
                                break;
                            }
                        }                    
                    }
                    else
                    {
                        // Only the first prefab is used; a pool is preferred, with plain
                        // instantiation as fallback.
                        ParticlePools.ParticlePool pPool = ParticlePools.GetParticlePool(data.m_particles[0]);

                        if(pPool != null)
                        {
                            ParticlePools.CreateParticlesFromPool(pPool, bone.transform.position, bone.transform.rotation);
                        }
                        else
                        {
                            Instantiate(data.m_particles[0], bone.transform.position, bone.transform.rotation);
                        }
                    }
                }
            }
        }
    }
}

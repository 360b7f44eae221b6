/*
 * Copies the runtime state of Unity components and game objects into plain snapshot classes, and
 * streams each snapshot through IOStream. Each class has the same three parts: a parameterless
 * constructor that leaves fields at their defaults, a constructor that copies values out of a live
 * object, and an IO method. The IO method passes a version number and then each field by ref to
 * IOStream in a fixed order. Object references such as targets and splines are held as ints from
 * Savable lookups. Nested snapshots (particles, rigidbodies, timers, spline positions) go through
 * App.SaveLoadSystem helpers instead of IOStream directly. Because the order of calls inside each
 * IO method sets what the stream holds at each position, reordering calls changes that layout.
 */
using UnityEngine;

using System.Collections.Generic;

//	GameObjectState
[AddComponentMenu("Scripts/SaveLoad/Savable")]
public class GameObjectState
{
	/// <summary>
	/// Neither constructor sets this, so it is 0 unless code outside the class assigns it; IO sends
	/// it through a local copy.
	/// </summary>
	public int		nVersion;
	
	public bool			m_savedActive;
	public Vector3		m_savedPosition;
	public Quaternion	m_savedRotation;
	
	/// <summary>
	/// Leaves every field at its default value; only the GameObject constructor below reads from a
	/// live object.
	/// </summary>
	public GameObjectState()
	{
	}
	
	public GameObjectState (GameObject obj)
	{
		// activeSelf is the object's own active flag and ignores whether its parents are active,
		// so a child of an inactive parent still records true here.
		m_savedActive = (obj.activeSelf);
	    // transform.position and transform.rotation are world-space, so the snapshot does not
	    // depend on the parent's transform at capture time.
	    m_savedPosition = obj.transform.position;
		m_savedRotation = obj.transform.rotation;
	}

	//	IO
	public void IO()
	{
		// Working on a copy means the call cannot change nVersion itself, and the value is not
		// consulted again before the fields below are processed.
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		// After the version, the three fields follow in declaration order: active flag, position,
		// rotation.
		IOStream.IO (ref m_savedActive);
		IOStream.IO (ref m_savedPosition);
		IOStream.IO (ref m_savedRotation);
	}
};

//	AnimatorState
public class AnimatorState
{
	public int		nVersion;

    public int		m_savedNumLayers;
    /// <summary>
    /// Each array holds one entry per animator layer, indexed like the layers, so index 0 is the
    /// base layer.
    /// </summary>
    public int[]  	m_savedAnimatorStateHash;
    public int[]  	m_savedAnimatorNextStateHash;
    public float[]	m_savedAnimatorNormalizedTime;
    public float[]	m_savedAnimatorWeight;
	/// <summary>
	/// Neither constructor assigns this array, but IO still passes it to IOStream after the four
	/// per-layer arrays.
	/// </summary>
	public bool[]	m_bSavedTriggerStates;

	public AnimatorState()
	{
	}
		
	public AnimatorState (Animator cAnimator)                         
    {
        // A null animator yields zero layers and null arrays instead of throwing, so callers can
        // snapshot objects that have no Animator.
        if (cAnimator != null)
        {
            m_savedNumLayers = cAnimator.layerCount;

            // All four arrays are sized from layerCount before the loop, so they always share one
            // length when an animator is present.
            m_savedAnimatorStateHash = new int[m_savedNumLayers];
            m_savedAnimatorNextStateHash = new int[m_savedNumLayers];
            m_savedAnimatorNormalizedTime = new float[m_savedNumLayers];
            m_savedAnimatorWeight = new float[m_savedNumLayers];

            for (int i = 0; i < m_savedNumLayers; ++i)
            {
                // For an animator with 2 layers, the loop runs for i = 0 and 1 and fills slot i of
                // each array from layer i, giving four arrays of length 2.
                m_savedAnimatorStateHash[i] = cAnimator.GetCurrentAnimatorStateInfo(i).nameHash;
                m_savedAnimatorNextStateHash[i] = cAnimator.GetNextAnimatorStateInfo(i).nameHash;
                // normalizedTime comes from the current state, not the next one, so progress
                // through an in-progress transition target is not kept.
                m_savedAnimatorNormalizedTime[i] = cAnimator.GetCurrentAnimatorStateInfo(i).normalizedTime;
                m_savedAnimatorWeight[i] = cAnimator.GetLayerWeight(i);
            }
        }
        else
        {
            m_savedNumLayers = 0;
            m_savedAnimatorStateHash = null;
            m_savedAnimatorNextStateHash = null;
            m_savedAnimatorNormalizedTime = null;
            m_savedAnimatorWeight = null;
        }
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		// The layer count is streamed before the arrays it describes.
		IOStream.IO (ref m_savedNumLayers);
		IOStream.IO (ref m_savedAnimatorStateHash);
		IOStream.IO (ref m_savedAnimatorNextStateHash);
		IOStream.IO (ref m_savedAnimatorNormalizedTime);
		IOStream.IO (ref m_savedAnimatorWeight);
		IOStream.IO (ref m_bSavedTriggerStates);
	}
};

//	ParamiteWebState
public class ParamiteWebState
{
	public int		nVersion;
	
	public bool				m_savedDetached;
	public Vector3			m_savedDetachedBottomAnchor;

	public ParamiteWebState()
	{
	}
		
	/// <summary>
	/// Copies the detach flag and the detached bottom anchor straight from the web's public fields;
	/// the anchor is kept whether or not the web is detached.
	/// </summary>
	public ParamiteWebState (ParamiteWeb cParamiteWeb)
	{
		m_savedDetached = cParamiteWeb.m_bDetached;
		m_savedDetachedBottomAnchor = cParamiteWeb.m_vecDetachedBottomAnchor;
	}

	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedDetached);
		IOStream.IO (ref m_savedDetachedBottomAnchor);
	}
};

//	ParticleSystemState
public class ParticleSystemState
{
	public int		nVersion;
	
    public List<ParticleState> m_savedParticleStates;
    public int m_savedNumParticle;
    public bool m_savedIsPaused;
    public bool m_savedIsStopped;
    public bool m_savedIsPlaying;
    public float m_savedTime;
    public float m_savedEmissionRate;
    public bool m_savedEnableEmission;
    public float m_savedGravityModifier;
    public bool m_savedLoop;
    public int m_savedMaxParticles;
    public float m_savedPlaybackSpeed;
    public Vector3 m_savedPosition;
    public Quaternion m_savedRotation;

	public ParticleSystemState()
	{
	}
		
	public ParticleSystemState (ParticleSystem particleSystem)
	{
        // The buffer is sized to particleCount at this moment, so it has one slot per live
        // particle.
        ParticleSystem.Particle[] cParticles = new ParticleSystem.Particle[particleSystem.particleCount];

        m_savedParticleStates = new List<ParticleState>();
        // GetParticles fills the buffer and returns how many particles it copied; that return
        // value, not the array length, is what m_savedNumParticle holds.
        m_savedNumParticle = particleSystem.GetParticles(cParticles);
        	
        // The loop walks every slot of the buffer, so the list length follows the array length;
        // with 5 live particles the buffer has 5 slots and the list gets 5 entries.
        foreach (ParticleSystem.Particle cParticle in cParticles)
        {
            // Each particle becomes a ParticleState through Savable.SaveParticleState, so the list
            // keeps the order GetParticles wrote them in.
            m_savedParticleStates.Add(Savable.SaveParticleState(cParticle));
        }

        // The paused, stopped and playing flags are copied separately, so the snapshot keeps all
        // three exactly as the system reported them.
        m_savedIsPaused = particleSystem.isPaused;
        m_savedIsStopped = particleSystem.isStopped;
        m_savedIsPlaying = particleSystem.isPlaying;
        m_savedTime = particleSystem.time;
        m_savedEmissionRate = particleSystem.emissionRate;
        m_savedEnableEmission = particleSystem.enableEmission;
        m_savedGravityModifier = particleSystem.gravityModifier;
        m_savedLoop = particleSystem.loop;
        m_savedMaxParticles = particleSystem.maxParticles;
        m_savedPlaybackSpeed = particleSystem.playbackSpeed;
        // Position and rotation come from the particle system's transform in world space, not from
        // the particles.
        m_savedPosition = particleSystem.transform.position;
        m_savedRotation = particleSystem.transform.rotation;
	}

	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		// The particle list is streamed first, straight after the version and before the count and
		// system settings.
		App.SaveLoadSystem.IOParticleStateList(ref m_savedParticleStates);

		IOStream.IO (ref m_savedNumParticle);
		IOStream.IO (ref m_savedIsPaused);
		IOStream.IO (ref m_savedIsStopped);
		IOStream.IO (ref m_savedIsPlaying);
		IOStream.IO (ref m_savedTime);
		IOStream.IO (ref m_savedEmissionRate);
		IOStream.IO (ref m_savedEnableEmission);
		IOStream.IO (ref m_savedGravityModifier);
		IOStream.IO (ref m_savedLoop);
		IOStream.IO (ref m_savedMaxParticles);
		IOStream.IO (ref m_savedPlaybackSpeed);
		IOStream.IO (ref m_savedPosition);
		IOStream.IO (ref m_savedRotation);
	}
};

//	ParticleState
public class ParticleState
{
	public int		nVersion;

    public float m_savedAngularVelocity;
    public Vector3 m_savedAxisOfRotation;
    public Color m_savedColor;
    public float m_savedLifetime;
    public Vector3 m_savedPosition;
    public uint m_savedRandomSeed;
    public float m_savedRotation;
    public float m_savedSize;
    public float m_savedStartLifetime;
    public Vector3 m_savedVelocity;

	public ParticleState()
	{
	}
		
	/// <summary>
	/// Copies each per-particle value one to one; randomSeed is a uint and goes to IOStream as one.
	/// </summary>
	public ParticleState (ParticleSystem.Particle particle)
	{
        m_savedAngularVelocity = particle.angularVelocity;
        m_savedAxisOfRotation = particle.axisOfRotation;
        m_savedColor = particle.color;
        m_savedLifetime = particle.lifetime;
        m_savedPosition = particle.position;
        m_savedRandomSeed = particle.randomSeed;
        m_savedRotation = particle.rotation;
        m_savedSize = particle.size;
        m_savedStartLifetime = particle.startLifetime;
        m_savedVelocity = particle.velocity;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		// Fields are streamed in the same order as they are declared.
		IOStream.IO (ref m_savedAngularVelocity);
		IOStream.IO (ref m_savedAxisOfRotation);
		IOStream.IO (ref m_savedColor);
		IOStream.IO (ref m_savedLifetime);
		IOStream.IO (ref m_savedPosition);
		IOStream.IO (ref m_savedRandomSeed);
		IOStream.IO (ref m_savedRotation);
		IOStream.IO (ref m_savedSize);
		IOStream.IO (ref m_savedStartLifetime);
		IOStream.IO (ref m_savedVelocity);
	}
}

//	LightState
public class LightState
{
	public int		nVersion;

    public Color m_cSavedColor;
    public bool m_bSavedEnabled;
    public float m_cSavedIntensity;

	public LightState()
	{
	}

	/// <summary>
	/// enabled is the Light component's own flag, separate from whether its GameObject is active.
	/// </summary>
	public LightState (Light light)
	{
        m_cSavedColor = light.color;
        m_bSavedEnabled = light.enabled;
        // The intensity is a float despite the field's prefix.
        m_cSavedIntensity = light.intensity;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_cSavedColor);
		IOStream.IO (ref m_bSavedEnabled);
		IOStream.IO (ref m_cSavedIntensity);
	}
};

//	RigidBodyState
public class RigidBodyState
{
	public int		nVersion;

    public float m_savedAngularDrag;
    public Vector3 m_savedAngularVelocity;
    public Vector3 m_savedCenterOfMass;
    public bool m_savedDetectCollisions;
    public float m_savedDrag;
    public bool m_savedFreezeRotation;
    public Vector3 m_savedInertiaTensor;
    public Quaternion m_savedInertiaTensorRotation;
    public bool m_savedIsKinematic;
    public float m_savedMass;
    public float m_savedMaxAngularVelocity;
    public Vector3 m_savedPosition;
    public Quaternion m_savedRotation;
    public float m_savedSleepAngularVelocity;
    public float m_savedSleepVelocity;
    public int m_savedSolverIterationCount;
    public bool m_savedUseConeFriction;
    public bool m_savedUseGravity;
    public Vector3 m_savedVelocity;
    public int m_eSavedConstraints;

	public RigidBodyState()
	{
	}
		
	/// <summary>
	/// Copies the body's physics settings and motion; position and rotation are read from the
	/// Rigidbody, which is the physics pose rather than the Transform.
	/// </summary>
	public RigidBodyState (Rigidbody rigidBody)
	{
        m_savedAngularDrag = rigidBody.angularDrag;
        m_savedAngularVelocity = rigidBody.angularVelocity;
        m_savedCenterOfMass = rigidBody.centerOfMass;
        m_savedDetectCollisions = rigidBody.detectCollisions;
        m_savedDrag = rigidBody.drag;
        m_savedFreezeRotation = rigidBody.freezeRotation;
        m_savedInertiaTensor = rigidBody.inertiaTensor;
        m_savedInertiaTensorRotation = rigidBody.inertiaTensorRotation;
        m_savedIsKinematic = rigidBody.isKinematic;
        m_savedMass = rigidBody.mass;
        m_savedMaxAngularVelocity = rigidBody.maxAngularVelocity;
        m_savedPosition = rigidBody.position;
        m_savedRotation = rigidBody.rotation;
        m_savedSleepAngularVelocity = rigidBody.sleepAngularVelocity;
        m_savedSleepVelocity = rigidBody.sleepVelocity;
        m_savedSolverIterationCount = rigidBody.solverIterationCount;
        m_savedUseConeFriction = rigidBody.useConeFriction;
        m_savedUseGravity = rigidBody.useGravity;
        m_savedVelocity = rigidBody.velocity;
        // RigidbodyConstraints is a flags enum, so a combination such as FreezePositionX with
        // FreezeRotationY is stored as the single int made from their bits.
        m_eSavedConstraints = (int)rigidBody.constraints;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedAngularDrag);
		IOStream.IO (ref m_savedAngularVelocity);
		IOStream.IO (ref m_savedCenterOfMass);
		IOStream.IO (ref m_savedDetectCollisions);
		IOStream.IO (ref m_savedDrag);
		IOStream.IO (ref m_savedFreezeRotation);
		IOStream.IO (ref m_savedInertiaTensor);
		IOStream.IO (ref m_savedInertiaTensorRotation);
		IOStream.IO (ref m_savedIsKinematic);
		IOStream.IO (ref m_savedMass);
		IOStream.IO (ref m_savedMaxAngularVelocity);
		IOStream.IO (ref m_savedPosition);
		IOStream.IO (ref m_savedRotation);
		IOStream.IO (ref m_savedSleepAngularVelocity);
		IOStream.IO (ref m_savedSleepVelocity);
		IOStream.IO (ref m_savedSolverIterationCount);
		IOStream.IO (ref m_savedUseConeFriction);
		IOStream.IO (ref m_savedUseGravity);
		IOStream.IO (ref m_savedVelocity);
		// Constraints are streamed last, as the int made in the constructor.
		IOStream.IO (ref m_eSavedConstraints);
	}
};

//	TimerState
public class TimerState
{
	public int		nVersion;

    public bool m_savedEnabled;
    public bool m_savedCountingDown;
    public bool m_savedCountDownExpired;
    public float m_savedCountDownDuration;
    public Timer.TimerState m_savedState;
    public Timer.TimerState m_eSavedPrePausedTimerState;
    public bool m_bSavedTimeScaleIndependent;

	public TimerState()
	{
	}
		
	/// <summary>
	/// Mixes public fields with the CountingDown and CountdownExpired properties; the two enum
	/// fields keep the current timer state and the one recorded before pausing.
	/// </summary>
	public TimerState (Timer timer)
	{
		m_savedEnabled = timer.m_bEnabled;
		m_savedCountingDown = timer.CountingDown;
		m_savedCountDownExpired = timer.CountdownExpired;
		m_bSavedTimeScaleIndependent = timer.m_bTimeScaleIndependent;
		m_savedCountDownDuration = timer.m_fCountdownDuration;
		m_savedState = timer.m_eTimerState;
		m_eSavedPrePausedTimerState = timer.m_ePrePausedTimerState;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		// The stream order here differs from the assignment order in the constructor; this order
		// is the one that fixes the layout.
		IOStream.IO (ref m_savedEnabled);
		IOStream.IO (ref m_savedCountingDown);
		IOStream.IO (ref m_savedCountDownExpired);
		IOStream.IO (ref m_savedCountDownDuration);
		// Timer.TimerState values go through IOEnum with the enum type given explicitly.
		IOStream.IOEnum<Timer.TimerState> (ref m_savedState);
		IOStream.IOEnum<Timer.TimerState> (ref m_eSavedPrePausedTimerState);
		IOStream.IO (ref m_bSavedTimeScaleIndependent);
	}
}

//	PossessionEffectState
public class PossessionEffectState
{
	public int		nVersion;

    public bool m_bSavedEffectSpawnedParticles;
    public ParticleSystemState m_cSavedParticleSystem;
    public int m_nSavedTargetTransform;

	public PossessionEffectState()
	{
	}
		
	/// <summary>
	/// The target transform is kept as an int from Savable.GetTransformReference instead of as the
	/// object, and the effect's particle system is captured as a nested ParticleSystemState.
	/// </summary>
	public PossessionEffectState (PossessionEffect cPossessionEffect)
	{
        m_bSavedEffectSpawnedParticles = cPossessionEffect.m_bEffectSpawnedParticles;
        m_nSavedTargetTransform = Savable.GetTransformReference(cPossessionEffect.m_cPossessionTargetTransform);
        m_cSavedParticleSystem = Savable.SaveParticleSystemState(cPossessionEffect.m_cParticleSystem);
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_bSavedEffectSpawnedParticles);
		IOStream.IO (ref m_nSavedTargetTransform);
		// The nested particle system snapshot is streamed last, through App.SaveLoadSystem.
		App.SaveLoadSystem.IOParticleSystemState (ref m_cSavedParticleSystem);
	}
}

//	GeneratorMaterialSettingsState
public class GeneratorMaterialSettingsState
{
	public int		nVersion;
	
    public float m_fSavedFadeTime;
    public bool m_bSavedFadeStarted;
    public bool m_bSavedFadeComplete;

	public GeneratorMaterialSettingsState()
	{
	}
		
	/// <summary>
	/// Copies the fade time and the started and complete flags; the flags are copied independently,
	/// not derived from the time.
	/// </summary>
	public GeneratorMaterialSettingsState (GeneratorMaterialSettings cGeneratorMaterialSettings)
	{
		m_fSavedFadeTime = cGeneratorMaterialSettings.m_fFadeTime;
		m_bSavedFadeStarted = cGeneratorMaterialSettings.m_bFadeStarted;
		m_bSavedFadeComplete = cGeneratorMaterialSettings.m_bFadeComplete;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_fSavedFadeTime);
		IOStream.IO (ref m_bSavedFadeStarted);
		IOStream.IO (ref m_bSavedFadeComplete);
	}
}

//	BoundsState
public class BoundsState
{
	public int		nVersion;

	public Vector3			m_savedCenter;
	public Vector3			m_savedSize;

	public BoundsState()
	{
	}
		
	/// <summary>
	/// Bounds can be rebuilt from center and size alone; for center (0,1,0) and size (2,2,2), min
	/// is (-1,0,-1) and max is (1,2,1), so extents need not be stored.
	/// </summary>
	public BoundsState (Bounds bounds)
	{
		m_savedCenter = bounds.center;
		m_savedSize = bounds.size;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedCenter);
		IOStream.IO (ref m_savedSize);
	}
}

//	CharacterControllerState
public class CharacterControllerState
{
	public int		nVersion;
	
    public bool m_bSavedEnabled;
    public Vector3 m_vecSavedCenter;
    public float m_fSavedHeight;
    public float m_fSavedRadius;

	public CharacterControllerState()
	{
    }
		
	/// <summary>
	/// Copies the controller's enabled flag, center, height and radius; the center is in the
	/// controller's local space.
	/// </summary>
	public CharacterControllerState (CharacterController cCharacterController)
	{
        m_bSavedEnabled = cCharacterController.enabled;
        m_vecSavedCenter = cCharacterController.center;
        m_fSavedHeight = cCharacterController.height;
        m_fSavedRadius = cCharacterController.radius;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_bSavedEnabled);
		IOStream.IO (ref m_vecSavedCenter);
		IOStream.IO (ref m_fSavedHeight);
		IOStream.IO (ref m_fSavedRadius);
	}
}

//	CharacterRagdollState
public class CharacterRagdollState
{
	public int		nVersion;

	/// <summary>
	/// Created at declaration so that an instance built with the parameterless constructor starts
	/// with an empty list rather than null.
	/// </summary>
	public List<RigidBodyState>	m_lstSavedRigidBodiesStates = new List<RigidBodyState>();

    public bool m_isAttached;
    public bool m_canAttach;

    public TimerState m_cSavedOffscreenFadeTimer;
    public bool m_bSavedCountingDownToOffscreenFade;
    public bool m_bSavedBeingEaten;

	public CharacterRagdollState()
	{
	}
		
	public CharacterRagdollState (CharacterRagdoll cCharacterRagdoll)
	{
		// One entry is added per rigidbody in array order, so entry i matches m_lstRigidBodies[i]
		// at capture; a ragdoll with 3 bodies gives 3 entries.
		for (int i = 0; i < cCharacterRagdoll.m_lstRigidBodies.Length; ++i)
		{
			m_lstSavedRigidBodiesStates.Add (Savable.SaveRigidBodyState (cCharacterRagdoll.m_lstRigidBodies[i]));
		}

		m_isAttached = cCharacterRagdoll.m_isAttached;
		m_canAttach = cCharacterRagdoll.m_canAttach;
		// The offscreen fade timer becomes a nested TimerState through Savable.SaveTimerState.
		m_cSavedOffscreenFadeTimer = Savable.SaveTimerState (cCharacterRagdoll.m_cOffscreenFadeTimer);
		m_bSavedCountingDownToOffscreenFade = cCharacterRagdoll.m_bCountingDownToOffscreenFade;
		m_bSavedBeingEaten = cCharacterRagdoll.m_bBeingEaten;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		// The rigidbody list comes first after the version, then the attach flags, the nested
		// timer and the remaining flags.
		App.SaveLoadSystem.IORigidBodyStateList (ref m_lstSavedRigidBodiesStates);
		IOStream.IO (ref m_isAttached);
		IOStream.IO (ref m_canAttach);
		App.SaveLoadSystem.IOTimerState (ref m_cSavedOffscreenFadeTimer);
		IOStream.IO (ref m_bSavedCountingDownToOffscreenFade);
		IOStream.IO (ref m_bSavedBeingEaten);
	}
}

//	CharacterPositionInfoState
public class CharacterPositionInfoState
{
	public int		nVersion;

    public int m_savedSplineReference;
    public SplinePositionState m_savedPosition;

	public CharacterPositionInfoState()
	{
	}
		
	/// <summary>
	/// The spline GameObject is stored as an int from Savable.GetBezierSplineGOReference, and the
	/// position on it as a nested SplinePositionState.
	/// </summary>
	public CharacterPositionInfoState (Character.PositionInfo positionInfo)
	{
        m_savedSplineReference = Savable.GetBezierSplineGOReference(positionInfo.cBezierSplineGO);
        m_savedPosition = Savable.SaveSplinePositionState(positionInfo.sPosition);
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedSplineReference);
		// The spline reference is streamed before the position that depends on it.
		App.SaveLoadSystem.IOSplinePositionState (ref m_savedPosition);
	}
}

//	DisturbedEventState
public class DisturbedEventState
{
	public int		nVersion;

	public int							m_savedTransformReference;
    public Slig.EventHeardRange m_savedEventHeardRange;
    public EventEar.Event m_savedEvent;
    public Ear2.Word m_savedWord;

	public DisturbedEventState()
	{
	}
		
	/// <summary>
	/// The target transform becomes an int reference; the range, event and word are enum values
	/// copied as they are.
	/// </summary>
	public DisturbedEventState (Slig.DisturbedEventData disturbedEvent)
	{
		m_savedTransformReference = Savable.GetTransformReference(disturbedEvent.cTarget);
        m_savedEventHeardRange = disturbedEvent.eEventHeardRange;
        m_savedEvent = disturbedEvent.eEvent;
        m_savedWord = disturbedEvent.eWord;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedTransformReference);
		// The enum type for IOEnum is inferred from each field's declared type.
		IOStream.IOEnum (ref m_savedEventHeardRange);
        IOStream.IOEnum (ref m_savedEvent);
        IOStream.IOEnum (ref m_savedWord);
	}
}

//	DisturbedEventInfoState
public class DisturbedEventInfoState
{
	public int		nVersion;

    public int				m_savedTarget;
    public Ear2.Word		m_savedWordSpoken;

	public DisturbedEventInfoState()
	{
	}
		
	/// <summary>
	/// Keeps the target as an int reference from Savable.GetTransformReference together with the
	/// word spoken.
	/// </summary>
	public DisturbedEventInfoState (MudokonSlave.DisturbedEventInfo disturbedEventInfo)
	{
        m_savedTarget = Savable.GetTransformReference(disturbedEventInfo.cTarget);
        m_savedWordSpoken = disturbedEventInfo.eWordSpoken;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedTarget);
		IOStream.IOEnum (ref m_savedWordSpoken);
	}
}

//	GamespeakEventHeardDataState
public class GamespeakEventHeardDataState
{
	public int		nVersion;

    public EventEar.Event m_eEvent;
    public int m_nSender;

	public GamespeakEventHeardDataState()
	{
	}
		
	/// <summary>
	/// The sender transform is stored as an int reference and the event as its enum value.
	/// </summary>
	public GamespeakEventHeardDataState (Character.GamespeakEventHeardData cGamespeakEventHeardData)
	{
        m_nSender = Savable.GetTransformReference(cGamespeakEventHeardData.m_cSender);
        m_eEvent = cGamespeakEventHeardData.m_eEvent;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		// The event is streamed before the sender, which is the opposite of the field declaration
		// order.
		IOStream.IOEnum (ref m_eEvent);
		IOStream.IO (ref m_nSender);
	}
}

//	ScrabDisturbedEventDataState
public class ScrabDisturbedEventDataState
{
	public int		nVersion;

    public int m_savedTarget;
    public EventEar.Event m_savedEventEarEvent;

	public ScrabDisturbedEventDataState()
	{
	}
		
	/// <summary>
	/// Keeps the target as an int reference and the heard event as its enum value.
	/// </summary>
	public ScrabDisturbedEventDataState (Scrab.DisturbedEventData disturbedEventData)
	{
        m_savedTarget = Savable.GetTransformReference(disturbedEventData.cTarget);
        m_savedEventEarEvent = disturbedEventData.eEventEarEvent;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedTarget);
		IOStream.IOEnum (ref m_savedEventEarEvent);
	}
}

//	ParamiteDisturbedEventDataState
public class ParamiteDisturbedEventDataState
{
	public int		nVersion;
	
	public int m_savedTarget;

	public ParamiteDisturbedEventDataState()
	{
	}
		
	/// <summary>
	/// Only the target reference is kept; no other part of the event data is copied.
	/// </summary>
	public ParamiteDisturbedEventDataState (Paramite.DisturbedEventData disturbedEventData)
	{
		m_savedTarget = Savable.GetTransformReference(disturbedEventData.cTarget);
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedTarget);
	}
}

//	ElumDisturbedEventDataState
public class ElumDisturbedEventDataState
{
	public int		nVersion;

	public int		m_savedTarget;
	public Ear2.Word	m_savedWordSpoken;

	public ElumDisturbedEventDataState()
	{
	}
	 
	/// <summary>
	/// Copies from the m_-prefixed fields of Elum.DisturbedEventData: the target as an int
	/// reference and the spoken word as its enum value.
	/// </summary>
	public ElumDisturbedEventDataState (Elum.DisturbedEventData sDisturbedEventData)
	{
		m_savedTarget = Savable.GetTransformReference(sDisturbedEventData.m_cTarget);
		m_savedWordSpoken = sDisturbedEventData.m_eWordSpoken;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedTarget);
		IOStream.IOEnum (ref m_savedWordSpoken);
	}
}

//	SlogDisturbedEventDataState
public class SlogDisturbedEventDataState
{
	public int		nVersion;

	public int									m_savedTarget;
	public Slog.EventHeardRange					m_savedEventHeardRange;
	public EventEar.Event	m_SavedEvent;

	public SlogDisturbedEventDataState()
	{
	}
		
	/// <summary>
	/// Keeps the target reference, the range at which the event was heard and the event itself.
	/// </summary>
	public SlogDisturbedEventDataState (Slog.DisturbedEventData disturbedEventData)
	{
		m_savedTarget = Savable.GetTransformReference(disturbedEventData.cTarget);
		m_savedEventHeardRange = disturbedEventData.eEventHeardRange;
		m_SavedEvent = disturbedEventData.eEvent;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedTarget);
		IOStream.IOEnum (ref m_savedEventHeardRange);
		IOStream.IOEnum (ref m_SavedEvent);
	}
}

//	SlogAttackTargetDataState
public class SlogAttackTargetDataState
{
	public int		nVersion;

	public int	m_savedTarget;

	public SlogAttackTargetDataState()
	{
	}
		
	/// <summary>
	/// Only the attack target is kept, as an int from Savable.GetTransformReference.
	/// </summary>
	public SlogAttackTargetDataState (Slog.AttackTargetData attackTargetData)
	{
		m_savedTarget = Savable.GetTransformReference (attackTargetData.cTarget);
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		IOStream.IO (ref m_savedTarget);
	}
}

//	BallisticState
public class BallisticState
{
	public int		nVersion;

    public Vector3 m_savedStartPosition;
    public Vector3 m_savedFinishPosition;
    public Vector3 m_savedStartVelocity;

    public float m_savedGravity;
    public float m_savedDuration;
    public float m_savedHorizontalSpeed;
    public float m_savedVerticalSpeed;
    public float m_savedPeakHeight;

    public float m_savedTime;

    public bool m_savedUpdateTransform;

	public BallisticState()
	{
	}
		
	/// <summary>
	/// Reads start, finish, gravity, duration, speeds and peak height through properties, and the
	/// start velocity, time and transform flag from fields.
	/// </summary>
	public BallisticState (Ballistic ballistic)
	{
		m_savedStartPosition = ballistic.StartPosition;
		m_savedFinishPosition = ballistic.FinishPosition;
        m_savedStartVelocity = ballistic.m_startVelocity;
        m_savedGravity = ballistic.Gravity;
        m_savedDuration = ballistic.Duration;
        m_savedHorizontalSpeed = ballistic.HorizontalSpeed;
        m_savedVerticalSpeed = ballistic.VerticalSpeed;
        m_savedPeakHeight = ballistic.PeakHeight;
        m_savedTime = ballistic.m_time;
        m_savedUpdateTransform = ballistic.m_bUpdateTransform;
	}
	
	//	IO
	public void IO()
	{
		int nStreamVersion = nVersion;
		IOStream.IO(ref nStreamVersion);

		// The derived values (speeds, peak height, duration) are streamed as stored numbers along
		// with the positions they come from, and the time follows them.
		IOStream.IO (ref m_savedStartPosition);
		IOStream.IO (ref m_savedFinishPosition);
		IOStream.IO (ref m_savedStartVelocity);
		IOStream.IO (ref m_savedGravity);
		IOStream.IO (ref m_savedDuration);
		IOStream.IO (ref m_savedHorizontalSpeed);
		IOStream.IO (ref m_savedVerticalSpeed);
		IOStream.IO (ref m_savedPeakHeight);
		IOStream.IO (ref m_savedTime);
		IOStream.IO (ref m_savedUpdateTransform);
	}
}

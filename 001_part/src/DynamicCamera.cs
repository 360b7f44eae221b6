/*
 * A Unity camera that places itself each frame around a followed target, at curPosition plus
 * curBoom and looking back along -curBoom. Start methods such as StartPan, StartZoom and
 * StartAnimation set m_mode and its parameters. Each LateUpdate first calls Tick, which decides
 * whether the current mode has finished. It then picks a focus point, boom direction, look-ahead
 * and tightness from the previous mode and from the target character's state. GetCameraPosition
 * blends the overlapping camera volumes, clamps the view against volume edges through
 * frustum-plane tests, and smooths the result. StoreState and RestoreState copy the runtime fields
 * to and from a versioned save snapshot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(Animator))]

public class DynamicCamera : ScriptedObject
{
	public enum eAnimationLayer
	{
		BaseAnimations = 0,
		ExposureLayer1 = 1,
		ExposureLayer2 = 2,
		ExposureLayer3 = 3,
		ExposureLayer4 = 4,
		EffectsLayer = 5,
		/// <summary>
		/// AlarmExposure is an alias with the same value as ExposureLayer4, so the two compare
		/// equal and Enum.ToString on that value may give either name.
		/// </summary>
		AlarmExposure = ExposureLayer4,
	}
	
	/// <summary>
	/// The camera behaviours kept in m_mode. Tick returns Abe whenever one of the modes it handles
	/// finishes, and EndZoom also sets Abe.
	/// </summary>
	public enum eMode
	{
		Abe, //Default
		Pan,
		Cut,
		Ripple,
		Fade,
		Animation,
		Follow,
		DoorZoom,
		Zoom,
		SplineAnimation,
		PreAnimation,
		None
	}

	public enum eDoorTransitions
	{
		Cut = eMode.Cut,
		Pan = eMode.Pan,
		/// <summary>
		/// The values copy eMode so a cast gives the matching mode directly; Zoom maps to
		/// eMode.DoorZoom, not eMode.Zoom.
		/// </summary>
		Zoom = eMode.DoorZoom,
		Ripple = eMode.Ripple,
		SplineAnimation = eMode.SplineAnimation,
		Animation = eMode.Animation,
		PreAnimation = eMode.PreAnimation,
		None = eMode.None
	}

	public enum eWellTransitions
	{
		/// <summary>
		/// Each value equals its eMode counterpart, so casting to eMode selects that camera mode.
		/// </summary>
		Follow = eMode.Follow,
		Cut = eMode.Cut,
		Pan = eMode.Pan,
		Ripple = eMode.Ripple
	}

	/// <summary>
	/// Snapshot of the camera for saving. Transforms and camera volumes are held as integer
	/// references from Savable and resolved back in RestoreState.
	/// </summary>
	public class DynamicCameraObjectState : ScriptedObjectState
    {
        /// <summary>
        /// Written first by IO. On read it is replaced by the stored number, which decides whether
        /// the later optional blocks are present. New fields go at the end behind a higher version
        /// check.
        /// </summary>
        const int nVersion = 2;

		public eMode m_mode; //4
		public int m_phase; //4

		public int curTarget; //4
		public Vector3 curPosition; //12
		public Vector3 curBoom; //12
		public float curTightness; //4
		public float BoomScale; //4
		public Vector3 stickRotationAngles; //12
		public float curAutoLookAheadAngle; //4
		public Vector3 CurVelocity; //12
		public float CurOffset; //4

		public int hardEdgeVolume; //4
		public bool indeadzone; //1
		
		public Vector3 m_start; //12
		public Vector3 m_destination; //12
		public float m_duration; //4
		public float m_time; //4
		public int m_zoomTarget; //4
		public float m_zoomTime; //4
		public float m_zoomDelta; //4
		public float m_zoomHeight; //4
		public float m_zoomOffset; //4
		public float m_targetScale; //4
		public Vector3 m_blendStartPosition; //12
		public Quaternion m_blendStartRotation; //16
		public bool m_bCut; //1
		public bool bBlending; //1
		public bool bBlendIn; //1
		public float m_blend; //4
		public bool m_animationStarted; //1

		public AnimatorState m_animatorState;
		
		public bool m_slockX;
		public bool m_slockY;
		public bool m_slockZ;

		public DynamicCameraObjectState() { }

		/// <summary>
		/// Member-wise copy used by Clone, so a cloned snapshot keeps every saved camera field.
		/// </summary>
		public DynamicCameraObjectState(DynamicCameraObjectState state)
          : base(state)
        {
			m_mode = state.m_mode;
			m_phase = state.m_phase;

			curTarget = state.curTarget;
			curPosition = state.curPosition;
			curBoom = state.curBoom;
			BoomScale = state.BoomScale;
			curTightness = state.curTightness;
			stickRotationAngles = state.stickRotationAngles;
			curAutoLookAheadAngle = state.curAutoLookAheadAngle;
			CurVelocity = state.CurVelocity;
			CurOffset = state.CurOffset;
			hardEdgeVolume = state.hardEdgeVolume;
			indeadzone = state.indeadzone;

			m_start = state.m_start;
			m_destination = state.m_destination;
			m_duration = state.m_duration;
			m_time = state.m_time;
			m_zoomTarget = state.m_zoomTarget;
			m_zoomTime = state.m_zoomTime;
			m_zoomDelta = state.m_zoomDelta;
			m_zoomHeight = state.m_zoomHeight;
			m_zoomOffset = state.m_zoomOffset;
			m_targetScale = state.m_targetScale;
			m_blendStartPosition = state.m_blendStartPosition;
			m_blendStartRotation = state.m_blendStartRotation;
			m_bCut = state.m_bCut;
			bBlending = state.bBlending;
			bBlendIn = state.bBlendIn;
			m_blend = state.m_blend;
			m_animationStarted = state.m_animationStarted;

			m_animatorState = state.m_animatorState;
			m_slockX = state.m_slockX;
			m_slockY = state.m_slockY;
			m_slockZ = state.m_slockZ;
        }

        public override ScriptedObjectState Clone()
        {
            return new DynamicCameraObjectState(this);
        }

        /// <summary>
        /// One method serves both directions, so field order here is the file format and must match
        /// between writing and reading. On read, the fields saved only by later versions are first
        /// given their defaults. A version-0 save therefore loads with m_zoomHeight 1.5,
        /// m_zoomOffset 1 and all axis locks off. A version-1 save reads the zoom values but leaves
        /// the locks false.
        /// </summary>
        public override void IO()
        {
            if (IOStream.m_eIOMethod == IOStream.IOMethod.Read)
            {
				m_zoomHeight = 1.5f;
				m_zoomOffset = 1f;
				m_slockX = false;
				m_slockY = false;
				m_slockZ = false;
            }
            int currentVersion = nVersion;

            // When writing, this writes nVersion. When reading, it overwrites the local with the
            // version found in the stream.
            IOStream.IO(ref currentVersion);
			
			IOStream.IOEnum(ref m_mode);
			IOStream.IO(ref m_phase);
			
			IOStream.IO(ref curTarget);
			IOStream.IO(ref curPosition);
			IOStream.IO(ref curBoom);
			IOStream.IO(ref curTightness);
			IOStream.IO(ref BoomScale);
			IOStream.IO(ref stickRotationAngles);
			IOStream.IO(ref curAutoLookAheadAngle);
			IOStream.IO(ref CurVelocity);
			IOStream.IO(ref CurOffset);
			IOStream.IO(ref hardEdgeVolume);
			IOStream.IO(ref indeadzone);

			IOStream.IO(ref m_start);
			IOStream.IO(ref m_destination);
			IOStream.IO(ref m_duration);
			IOStream.IO(ref m_time);
			IOStream.IO(ref m_zoomTarget);
			IOStream.IO(ref m_zoomTime);
			IOStream.IO(ref m_zoomDelta);
			IOStream.IO(ref m_targetScale);
			IOStream.IO(ref m_blendStartPosition);
			IOStream.IO(ref m_blendStartRotation);
			IOStream.IO(ref m_bCut);
			IOStream.IO(ref bBlending);
			IOStream.IO(ref bBlendIn);
			IOStream.IO(ref m_blend);
			IOStream.IO(ref m_animationStarted);

			App.SaveLoadSystem.IOAnimatorState(ref m_animatorState);

            // Version 1 added the zoom height and offset. They are read or written only when the
            // stream's version has them.
            if (currentVersion >= 1)
            {
				IOStream.IO(ref m_zoomHeight);
				IOStream.IO(ref m_zoomOffset);
            }

            if (currentVersion >= 2)
            {
				IOStream.IO(ref m_slockX);
				IOStream.IO(ref m_slockY);
				IOStream.IO(ref m_slockZ);
            }

            // The base class fields follow this class's fields, so this call must stay last to
            // keep the stream layout.
            base.IO();
        }

        public override SaveLoad.ClassID GetClassID()
        {
            return SaveLoad.ClassID.DynamicCameraObjectState;
        }
	}

	protected class DynamicCameraPauseState : ScriptedObjectPauseState
	{
		public float m_fAnimatorSpeed;
	}

	/// <summary>
	/// Builds a fresh snapshot from the live fields on each call, replacing any earlier one.
	/// References to the target, zoom target and hard-edge volume are turned into Savable ids. The
	/// animator state is captured through Savable as well.
	/// </summary>
	public override bool StoreState()
	{	
		ObjectState = new DynamicCameraObjectState();
		DynamicCameraObjectState state = ObjectState as DynamicCameraObjectState;

		state.m_mode = m_mode;
		state.m_phase = m_phase;
		
		state.curTarget = Savable.GetTransformReference(mTarget);
		state.curPosition = curPosition;
		state.curBoom = curBoom;
		state.BoomScale = BoomScale;
		state.curTightness = curTightness;
		state.stickRotationAngles = stickRotationAngles;
		state.curAutoLookAheadAngle = curAutoLookAheadAngle;
		state.CurVelocity = curVelocity;
		state.CurOffset = curOffset;
		state.hardEdgeVolume = Savable.GetCameraVolumeReference(hardEdgeVolume);
		state.indeadzone = indeadzone;
		
		state.m_start = m_start;
		state.m_destination = m_destination;
		state.m_duration = m_duration;
		state.m_time = m_time;
		state.m_zoomTarget = Savable.GetTransformReference(m_zoomTarget);
		state.m_zoomTime = m_zoomTime;
		state.m_zoomDelta = m_zoomDelta;
		state.m_zoomHeight = m_zoomHeight;
		state.m_zoomOffset = m_zoomOffset;
		state.m_targetScale = m_targetScale;
		state.m_blendStartPosition = m_blendStartPosition;
		state.m_blendStartRotation = m_blendStartRotation;
		state.m_bCut = m_bCut;
		state.bBlending = bBlending;
		state.bBlendIn = bBlendIn;
		state.m_blend = m_blend;
		state.m_animationStarted = m_animationStarted;
		
		state.m_animatorState = Savable.SaveAnimatorState(cAnimator);
		
		state.m_slockX = lockX;
		state.m_slockY = lockY;
		state.m_slockZ = lockZ;

		base.StoreState();

		return true;
	}

	/// <summary>
	/// The snapshot is skipped for objects that reset on level load, unless bForceRestore is set.
	/// It is also skipped for saves taken on entering a level. bReset, bReady, spline progress and
	/// m_animationHash are not in the snapshot and keep their current values. A restored Animation
	/// mode still advances, because m_animationStarted alone lets Tick proceed.
	/// </summary>
	public override void RestoreState(bool bForceRestore = false)
	{
		if (!bForceRestore && WillResetOnLevelLoad())
			return;

        if (App.getInstance().m_saveload.SaveGameType == SaveLoad.eSaveGameType.eEnterLevel)
            return;

		DynamicCameraObjectState state = ObjectState as DynamicCameraObjectState;

		// The shockwave renderer is optional, so it is reset only when present.
		if (cShockwaveRenderer != null)
			cShockwaveRenderer.Reset();

		m_mode = state.m_mode;
		m_phase = state.m_phase;

		mTarget = Savable.GetTransform(state.curTarget);
		curPosition = state.curPosition;
		curBoom = state.curBoom;
		BoomScale = state.BoomScale;
		curTightness = state.curTightness;
		stickRotationAngles = state.stickRotationAngles;
		curAutoLookAheadAngle = state.curAutoLookAheadAngle;
		curVelocity = state.CurVelocity;
		curOffset = state.CurOffset;
		hardEdgeVolume = Savable.GetCameraVolume(state.hardEdgeVolume);
		indeadzone = state.indeadzone;

		m_start = state.m_start;
		m_destination = state.m_destination;
		m_duration = state.m_duration;
		m_time = state.m_time;
		m_zoomTarget = Savable.GetTransform(state.m_zoomTarget);
		m_zoomTime = state.m_zoomTime;
		m_zoomDelta = state.m_zoomDelta;
		m_zoomHeight = state.m_zoomHeight;
		m_zoomOffset = state.m_zoomOffset;
		m_targetScale = state.m_targetScale;
		m_blendStartPosition = state.m_blendStartPosition;
		m_blendStartRotation = state.m_blendStartRotation;
		m_bCut = state.m_bCut;
		bBlending = state.bBlending;
		bBlendIn = state.bBlendIn;
		m_blend = state.m_blend;
		m_animationStarted = state.m_animationStarted;

		lockX = state.m_slockX;
		lockY = state.m_slockY;
		lockZ = state.m_slockZ;

		Savable.RestoreAnimatorState(state.m_animatorState, ref cAnimator);

		base.RestoreState();
	}

	/// <summary>
	/// Updating the save data simply rebuilds the whole snapshot.
	/// </summary>
	public override bool UpdateState()
	{
		return StoreState();
	}

	/// <summary>
	/// When a lock is set, GetCameraPosition does not move curPosition on that axis. In the dead
	/// zone, X and Z still drift with velocity whatever their locks.
	/// </summary>
	public bool LockAxisX
	{
		get { return lockX; }
		set { lockX = value; }
	}
	public bool LockAxisY
	{
		get { return lockY; }
		set { lockY = value; }
	}
	public bool LockAxisZ
	{
		get { return lockZ; }
		set { lockZ = value; }
	}

	public Camera cCamera;

	// Target for camera to follow
	public Transform mTarget;

	/// <summary>
	/// Degrees of yaw per unit of curOffset. It is applied only when the framing volumes allow auto
	/// tilt, and is scaled down by dif as the volume yaw nears AngleCap.
	/// </summary>
	public float AutoLookAheadAngle;

	/// <summary>
	/// Largest right-stick tilt in degrees, reached with the stick fully over while aiming or
	/// throwing.
	/// </summary>
	public float lookAheadAngle = 10f;
	/// <summary>
	/// World units the focus is pushed along the camera's right vector per unit of curOffset. A
	/// curOffset of 1 shifts the view 5 units by default.
	/// </summary>
	public float LookAheadDistance = 5;

	/// <summary>
	/// Multipliers on the smoothing times in GetCameraPosition. The acceleration and deceleration
	/// scales set how fast curTightness climbs to or falls back to the requested tightness.
	/// </summary>
	public float TightnessScaleXZ = 1.0f;
	public float TightnessScaleY = 1.5f;
	public float TightnessAccelerationScale = 2.0f;
	public float TightnessDeaccelerationScale = 1;
	
	/// <summary>
	/// Boom length when no volume frames the target, and the fallback for volumes whose
	/// cameraDistance is not above 0.001.
	/// </summary>
	public float DefaultCameraDistance = 13;
	/// <summary>
	/// Height added to the focus point. LateUpdate copies it into a local so that single states can
	/// override it for one frame.
	/// </summary>
	public float CharacterOffsetY = 1.0f;
	public float JumpPadOffsetY = -1f;
	
	/// <summary>
	/// While in the dead zone, the focus may drift up to this many units from the wanted position
	/// before smoothing resumes.
	/// </summary>
	public float DeadZone = 0.75f;
	/// <summary>
	/// Part of the half-screen, from the centre, over which the target's offset is scaled up to 1.
	/// At 0.5 the full scale is reached at the screen edge; at 0.25 it is reached halfway there.
	/// </summary>
	public float SafeZone = 0.5f;
	
	/// <summary>
	/// Point the camera orbits. The camera sits at curPosition + curBoom.
	/// </summary>
	private Vector3 curPosition = Vector3.zero;
	/// <summary>
	/// Offset from focus to camera. Its negation is the view direction, so its length is the
	/// viewing distance.
	/// </summary>
	private Vector3 curBoom = Vector3.forward;
	/// <summary>
	/// Per-axis velocity fed to Mathf.SmoothDamp and read by IsAtTarget. The Vector4 zero converts
	/// implicitly to a zero Vector3.
	/// </summary>
	private Vector3 curVelocity = Vector4.zero;
	private Vector3 stickRotationAngles = Vector3.zero;
	private float curTightness = 0;
	private float curAutoLookAheadAngle = 0;
	/// <summary>
	/// Multiplies the target boom in GetCameraPosition. LateUpdate sets it back to 1 each frame
	/// except in DoorZoom, and Zoom mode changes it inside Tick.
	/// </summary>
	private float BoomScale = 1;
	private float curOffset = 0;
	/// <summary>
	/// Volume whose hard edge last clamped the camera. It keeps framing the target after the target
	/// leaves every volume, until the target is inside other volumes that exclude it.
	/// </summary>
	private CameraVolume hardEdgeVolume = null;
	/// <summary>
	/// True while the camera coasts on its own velocity instead of smoothing towards the target.
	/// </summary>
	private bool indeadzone = false;
	
    public float BoomTime = 0.2f;
	
	/// <summary>
	/// Signed look-ahead in units of LookAheadDistance, set per character state. States that do not
	/// set it keep the previous frame's value.
	/// </summary>
	private float TargetOffset = 0;
	private Vector3 m_start;
	private Vector3 m_destination;
	private float m_duration;
	/// <summary>
	/// Time.time at the start of a Cut or Pan. The time since then is compared with m_duration.
	/// </summary>
	private float m_time;
	private float m_zoomTime = 1;
	private Transform m_zoomTarget;
	/// <summary>
	/// Seconds left in a Zoom, counted down from m_zoomTime to 0.
	/// </summary>
	private float m_zoomDelta;
	private float m_zoomHeight = 1.5f;
	private float m_zoomOffset = 1f;
	/// <summary>
	/// Boom scale reached at the end of a Zoom: the inverse of the scale passed to StartZoom.
	/// </summary>
	private float m_targetScale = 1;
	/// <summary>
	/// Blend weight from 0 to 1 between the animated pose and the computed one during camera
	/// animations.
	/// </summary>
	private float m_blend = 1;
	private Vector3 m_blendStartPosition;
	private Quaternion m_blendStartRotation;
	private bool m_bCut;

	/// <summary>
	/// One-frame request to snap instead of smoothing. Many paths set it, and LateUpdate clears it
	/// at the end. It starts true, so the first frame snaps.
	/// </summary>
	private bool bReset = true;
	private bool bBlending = false;
	private bool bBlendIn = false;
	/// <summary>
	/// While false, IsAtTarget reports false whatever the mode.
	/// </summary>
	private bool bReady = true;
	/// <summary>
	/// Time.deltaTime clamped above zero in LateUpdate. It keeps the spline velocity division and
	/// SmoothDamp away from a zero step.
	/// </summary>
	private float deltaTime = 1;

	/// <summary>
	/// Volume yaw in degrees at which auto tilt fades out completely. With the default 20, a yaw of
	/// 10 leaves half the tilt.
	/// </summary>
	public float AngleCap = 20f;

	private eMode m_mode = eMode.Abe;
	private int m_phase = 0;
	private bool m_animationStarted = false;

	private bool lockX = false;
	private bool lockY = false;
	private bool lockZ = false;

	private CameraShake cCameraShake;
	private ShockwaveRenderer cShockwaveRenderer = null;

	private Animator cAnimator;
	/// <summary>
	/// Animator state hash that Tick waits for before it treats an animation as running.
	/// </summary>
	private int m_animationHash = 0;

	private Vector2 m_ripplePos;
	private RippleEffect cRippleEffect;
	protected Exposure cExposure;
	private bool bRipple = false;

	public RippleEffect ripple
	{
		get { return cRippleEffect; }
	}

	public Exposure exposure
	{
		get { return cExposure; }
	}

	public bool Ready
	{
		get { return bReady; }
		set { bReady = value; }
	}

	/// <summary>
	/// One-shot flag: IsAtTarget returns true once and then clears it. In the shown code only
	/// Tick's Animation branch sets it.
	/// </summary>
	private bool bAtTarget = false;

	/// <summary>
	/// Spline speeds are in length units per second. The T values are each spline's own parameter,
	/// advanced by CalculateTDelta.
	/// </summary>
	private float targetSplineSpeed;
	private float pathSplineSpeed;
	private float targetSplineT;
	private float pathSplineT;
	private BezierSplineGO cTargetSpline = null;
	private BezierSplineGO cPathSpline = null;

	/// <summary>
	/// canTiltAuto comes from the framing volumes in GetCameraPosition. LateUpdate sets the other
	/// two from the character state after that call, before applying stick tilt.
	/// </summary>
	private bool canTiltAuto = false;
	private bool canTiltVerticle = false;
	private bool canTiltHorizontal = false;

	/// <summary>
	/// Animated pose recorded in Tick before LateUpdate moves the camera. The blend-out starts from
	/// here.
	/// </summary>
	private Vector3 m_blendPosition;
	private Quaternion m_blendRotation;

	/// <summary>
	/// Set on Respawn so that the Fall state that follows keeps the normal framing. It is cleared
	/// once the state is neither Fall nor Respawn.
	/// </summary>
	private bool m_Respawning = false;

	/// <summary>
	/// Sign of the screen edge that clamped the camera this frame, or 0. Stick input pushing
	/// towards a clamped edge is eased to zero instead of tilting.
	/// </summary>
	private float lockVertical = 0;
	private float lockHorizontal = 0;

	/// <summary>
	/// Frustum planes in GeometryUtility.CalculateFrustumPlanes order (left, right, bottom, top,
	/// near, far), indexed through CameraPlane. They are static and recomputed for each temporary
	/// test pose.
	/// </summary>
	private static Plane[] cameraPlanes;

	public Transform Target
	{
		set { mTarget = value; }
		get { return mTarget; }
	}

	/// <summary>
	/// Needs mTarget to be set, since the default boom is taken from its right vector. When several
	/// volumes contain the position, the last one in the list wins for rotation and boom. The
	/// closing LateUpdate runs with bReset set, so the camera snaps to the new framing at once.
	/// </summary>
	public void Reset(Vector3 position)
	{
        //Reset camera boom
		curBoom = mTarget.right * -DefaultCameraDistance;

        //Reset boom to any containing camera volume
		for (int i = 0; i < CameraVolume.m_CameraVolumes.Count; i++)
		{
			CameraVolume cVolume = CameraVolume.m_CameraVolumes[i];
			if (cVolume.IsInside(position))
            {
				transform.rotation = cVolume.transform.rotation;
				curBoom = VolumeGetCameraBoom(cVolume);
			}
		}

        //Reset position
		curPosition = position;
		transform.position = position + curBoom;

        //Reset state
		bReset = true;
		indeadzone = false;
		curVelocity = Vector3.zero;
		// Runs a full camera update immediately rather than waiting for the next frame.
		LateUpdate();
	}

	/// <summary>
	/// A finished animation is reported once through bAtTarget. Otherwise each mode has its own
	/// test: a Zoom must have run out and be nearly still, and a Pan's camera position must be
	/// within 1 unit of m_destination. Ripple and the animation modes never report arrival here,
	/// and the rest need camera speed below 1 unit per second.
	/// </summary>
	public bool IsAtTarget()
	{
		if (!bReady)
			return false;
		if (bAtTarget)
        {
			bAtTarget = false;
			return true;
		}

		switch (m_mode)
		{
			case eMode.Zoom:
				return (m_zoomDelta <= 0 && curVelocity.sqrMagnitude < 0.1f);
			case eMode.Pan:
				return ((curPosition + curBoom - m_destination).sqrMagnitude < 1.0f);
			case eMode.Ripple:
			case eMode.Animation:
			case eMode.SplineAnimation:
			case eMode.PreAnimation:
				return false;
			default:
				return (curVelocity.sqrMagnitude < 1.0f);
        }
    }

	/// <summary>
	/// Treats a volume distance of 0.001 or less as unset.
	/// </summary>
	private float VolumeGetCameraDistance(CameraVolume volume)
	{
		if (volume.cameraDistance > 0.001f)
			return volume.cameraDistance;
		return DefaultCameraDistance;
	}
	
	/// <summary>
	/// Rotates -forward by the volume's rotation, then by its pitch and yaw, and stretches it to
	/// the volume distance. With pitch and yaw both 0, the camera sits behind the volume and looks
	/// along the volume's forward axis.
	/// </summary>
	private Vector3 VolumeGetCameraBoom(CameraVolume volume)
	{
		Quaternion boomRot = volume.transform.rotation * Quaternion.Euler(volume.cameraPitch, volume.cameraYaw, 0);
		Vector3 boom = boomRot * -Vector3.forward * VolumeGetCameraDistance(volume);
		return boom;
	}
	
	/// <summary>
	/// Same boom with the yaw dropped. It is used for the vertical edge tests, so those see the
	/// volume's pitch without its side turn.
	/// </summary>
	private Vector3 VolumeGetCameraBoomPitchOnly(CameraVolume volume)
	{
		Quaternion boomRot = volume.transform.rotation * Quaternion.Euler(volume.cameraPitch, 0, 0);
		Vector3 boom = boomRot * -Vector3.forward * VolumeGetCameraDistance(volume);
		return boom;
	}
	
	/// <summary>
	/// Same boom with the pitch dropped. It is used for the horizontal edge tests.
	/// </summary>
	private Vector3 VolumeGetCameraBoomYawOnly(CameraVolume volume)
	{
		Quaternion boomRot = volume.transform.rotation * Quaternion.Euler(0, volume.cameraYaw, 0);
		Vector3 boom = boomRot * -Vector3.forward * VolumeGetCameraDistance(volume);
		return boom;
	}

	public override void StreamVolumeActive(bool active)
	{
	}

	// Use this for initialization
	void Awake()
	{
		// Camera and Animator are guaranteed by RequireComponent. The other lookups give null when
		// the component is absent.
		cCamera = GetComponent<Camera>();
		cRippleEffect = GetComponent<RippleEffect>();
		cAnimator = GetComponent<Animator>();
		cExposure = GetComponent<Exposure>();
		cCameraShake = GetComponent<CameraShake>();
		cShockwaveRenderer = GetComponent<ShockwaveRenderer>();

		base.Awake();
	}

    // Use this for initialization
    void Start()
    {
		m_mode = eMode.Abe;
		TargetOffset = 0;
		curOffset = 0;
		curVelocity = Vector3.zero;
		if (mTarget)
        {
			Reset( mTarget.position );
        }
    }

	private void UnlockAllAxis()
	{
		LockAxisX = false;
		LockAxisY = false;
		LockAxisZ = false;
	}

	private void LockAllAxis()
	{
		LockAxisX = true;
		LockAxisY = true;
		LockAxisZ = true;
	}

	/// <summary>
	/// Locks every axis so the smoothing leaves the focus where it is. Phase 0 keeps framing
	/// m_start until Tick ends the cut, either when the target leaves the screen or when the
	/// duration has passed.
	/// </summary>
	public void StartCut(Vector3 end, float duration)
	{
		m_mode = eMode.Cut;
		m_destination = end;
		m_start = curPosition;
		m_time = Time.time;
		m_duration = duration;
		m_phase = 0;
		bAtTarget = false;
		
		LockAllAxis();
	}

	/// <summary>
	/// Only Z is locked during a pan. Tick unlocks it once Time.time - m_time exceeds the duration.
	/// </summary>
	public void StartPan(Vector3 end, float duration)
	{
		m_mode = eMode.Pan;
		m_destination = end;
		m_start = curPosition;
		m_time = Time.time;
		m_duration = duration;
		LockAxisZ = true;
		bAtTarget = false;
	}

	/// <summary>
	/// Lasts until the target's Character is no longer in WellBallistic. Tick then unlocks Z and
	/// returns to Abe.
	/// </summary>
	public void StartFollow()
	{
		m_mode = eMode.Follow;
		LockAxisZ = true;
		bAtTarget = false;
	}

	/// <summary>
	/// Phase 0 eases the boom down towards 0.01 until the character exits the door. Phase 1 eases
	/// it back towards 1.
	/// </summary>
	public void StartDoorZoom()
	{
		m_mode = eMode.DoorZoom;
		m_phase = 0;
		BoomScale = 1f;
		bAtTarget = false;
	}

	/// <summary>
	/// Tick eases BoomScale from 1 towards 1/scale over time seconds. With scale 2 and time 1, it
	/// is 0.75 after half a second and 0.5 at the end, where it stays until EndZoom. Both scale and
	/// time are used as divisors, so neither may be zero.
	/// </summary>
	public void StartZoom(Transform target,float scale,float time, float height = 1.5f, float offset = 1f)
	{
		m_zoomTarget = target;
		m_targetScale = 1 / scale;
		m_mode = eMode.Zoom;
		m_zoomTime = time;
		m_zoomDelta = time;
		m_zoomHeight = height;
		m_zoomOffset = offset;
		bAtTarget = false;
	}

	/// <summary>
	/// Returns to following the target. With bInstant set, the next frame snaps instead of easing
	/// out of the zoom framing.
	/// </summary>
	public void EndZoom(bool bInstant = false)
	{
		m_mode = eMode.Abe;
		bAtTarget = false;
		if (bInstant)
			bReset = true;
	}

	/// <summary>
	/// Returns viewport coordinates of the ripple centre, 0 to 1 across the screen for on-screen
	/// points, not a world position.
	/// </summary>
	public Vector2 GetRipplePosition()
	{
		Vector3 pos = App.abe.transform.position; // Ripple from Abe if not in any specialised case
		if (App.abe.State == Character.States.ExitDoor)
			pos = (App.abe.CurDoor.FromDoorPosition.position + App.abe.CurDoor.ToDoorMatchTargetPosition.position) * 0.5f + new Vector3(0f,1f,0f); // Ripple from 'door' between FromDoorPosition and ToDoorMatchTargetPosition
		
		Vector3 vactual = camera.WorldToViewportPoint(pos);
		Vector2 worldPos = new Vector2(vactual.x, vactual.y);
		
		return worldPos;
	}
	
	/// <summary>
	/// Stays in Ripple mode until Tick sees the effect has stopped playing. LateUpdate then snaps
	/// back to Abe framing around m_destination.
	/// </summary>
	public void StartRipple(Vector3 end, float duration)
	{
		bAtTarget = false;
		m_mode = eMode.Ripple;
		m_start = curPosition;
		m_destination = end;
		m_ripplePos = GetRipplePosition();
		cRippleEffect.GrabScreenShot();
		cRippleEffect.EnableEffect(m_ripplePos);
		cRippleEffect.PlayEffect();
	}

    /// <summary>
    /// First half of a ripple across a level change: stores the ripple centre and the screenshot
    /// without changing the camera mode.
    /// </summary>
    public void PreLevelTransitionRipple()
    {
        m_ripplePos = GetRipplePosition();
        cRippleEffect.GrabScreenShot();
    }

    /// <summary>
    /// Second half: aims at the target and enables the effect at the ripple centre stored earlier.
    /// StartPostLevelTransitionRipple then plays it.
    /// </summary>
    public void PostLevelTransitionRipple()
    {
        // Detonate at abe's hub door position
        m_destination = App.abe.transform.position;
        cRippleEffect.EnableEffect(m_ripplePos); 
    }

    public void StartPostLevelTransitionRipple()
    {
        // The sound event depends on whether the level name contains the substring zulag.
        string currentLevel = App.getInstance().GetCurrentLevelName();
        if (currentLevel.Contains("zulag"))
        {
            AkSoundEngine.PostEvent("Play_camera_zulag_hub_door", gameObject);
        }
        else
        {
            AkSoundEngine.PostEvent("Play_camera_temple_hub_door", gameObject);
        }

        cRippleEffect.PlayEffect();
    }

    public void PreAnimation()
    {
    }
    /// <summary>
    /// Handed out by GetCameraState and applied by SetCameraState. Unlike the save snapshot, it
    /// holds the ripple screenshot as a RenderTexture reference.
    /// </summary>
    public class CameraState
    {
        public eMode mode;
        public Vector3 start;
        public Vector3 destination;
        public RenderTexture screenshot;
        public float zoom;
        public float time;
        public Vector2 ripplePos;
    }
     
    public CameraState GetCameraState()
    {
        CameraState state = new CameraState();

        state.mode = m_mode;
        state.start = m_start;
        state.destination = m_destination;
        // There is no screenshot when the camera has no RippleEffect.
        state.screenshot = cRippleEffect != null ? cRippleEffect.screenshot : null;
        state.zoom = BoomScale;
        state.time = m_time;
        state.ripplePos = m_ripplePos;
        return state;
    }

    public void SetCameraState(CameraState state)
    {
        m_mode = state.mode;
        m_start = state.start;
        m_destination = state.destination;
        if( cRippleEffect )
            cRippleEffect.screenshot = state.screenshot;
        BoomScale = state.zoom;
        m_time = state.time;
        m_ripplePos = state.ripplePos;
    }
    
    /// <summary>
    /// Matches the plane order of GeometryUtility.CalculateFrustumPlanes, so these values index
    /// cameraPlanes.
    /// </summary>
    public enum CameraPlane
	{
		Left = 0,
		Right = 1,
		Bottom = 2,
		Top = 3, 
		Near = 4, 
		Far = 5,	
	}

	/// <summary>
	/// Both transforms must carry a BezierSplineGO. The speeds are chosen so each spline is covered
	/// in TotalTime: a 20-unit path over 4 seconds moves 5 units per second. The mode ends when the
	/// target spline reaches its MaxT.
	/// </summary>
	public void StartSplineAnimation(Transform Path, Transform Target, float TotalTime)
	{
		cTargetSpline = Target.GetComponent<BezierSplineGO>();
		cPathSpline = Path.GetComponent<BezierSplineGO>();

		targetSplineSpeed = cTargetSpline.Length / TotalTime;
		pathSplineSpeed = cPathSpline.Length / TotalTime;
		targetSplineT = 0.001f;
		pathSplineT = 0.001f;

		m_mode = eMode.SplineAnimation;

		bAtTarget = false;
    }

	/// <summary>
	/// Passes the call to the Exposure component; nothing happens when there is none.
	/// </summary>
	public void TriggerExposureEffect(int layer, string animation, bool force = false)
	{
		if (cExposure)
			cExposure.TriggerExposureEffect(layer, animation, force);
	}

	public void StopExposureEffect(int layer, string animation, float fCrossfadeDuration = 0f)
	{
		if (cExposure)
			cExposure.StopExposureEffect(layer, animation, fCrossfadeDuration);
	}

	/// <summary>
	/// Records the current camera pose as the blend-in start, then jumps layer 0 of the Animator to
	/// the named state with a zero-length cross-fade. Reversed clips are looked up under the same
	/// name with the suffix _Reversed. With cut set, no blend-in is done.
	/// </summary>
	public void StartAnimation(string animation, bool reverse = false, bool cut = false)
	{
		m_blendStartPosition = curPosition + curBoom;
		m_blendStartRotation = Quaternion.LookRotation(-curBoom);
		m_animationStarted = false;
		m_mode = eMode.Animation;
		if (reverse)
			m_animationHash = Animator.StringToHash("Base Layer." + animation + "_Reversed");
		else
			m_animationHash = Animator.StringToHash("Base Layer." + animation);
		cAnimator.CrossFade(m_animationHash, 0, 0, 0);
		bBlendIn = !cut;
		m_blend = 0;
		bBlending = false;
		m_bCut = cut;
		bAtTarget = false;
	}

	public void StartPreAnimation()
	{
		m_mode = eMode.PreAnimation;
		bAtTarget = false;
	}

	/// <summary>
	/// Runs once per LateUpdate and returns the mode for the rest of the frame. Along the way it
	/// may set bReset, the axis locks and bAtTarget. LateUpdate positions the camera from the mode
	/// before this call, so a mode that ends here still frames its last frame.
	/// </summary>
	private eMode Tick()
	{
		switch (m_mode)
		{
		case eMode.Animation:
		{
			AnimatorStateInfo animationState = cAnimator.GetCurrentAnimatorStateInfo(0);
			// Waits until the Animator actually reports the requested state, or the animation has
			// already started once.
			if ((animationState.nameHash == m_animationHash) || m_animationStarted)
			{
				m_blendPosition = transform.position;
				m_blendRotation = transform.rotation;

				float normalisedTime = animationState.normalizedTime;
				// With a negative playback speed, time is flipped so blend-in and blend-out still
				// follow the playback direction.
				if (cAnimator.speed < 0)
					normalisedTime = 1 - normalisedTime;
				// The first 20% blends in: m_blend grows five times as fast as the clip, so
				// normalisedTime 0.1 gives a weight of 0.5.
				if (normalisedTime < 0.2f && !m_bCut)
				{
					m_blend = normalisedTime * 5; 
					bBlending = false;
					bBlendIn = true;
				}
				else
				if (normalisedTime > 0.8f)
				{
					// The last 20% blends out. At 0.9 the weight is 0.5 between the animated pose
					// and a follow pose that bReset snaps onto the target each frame.
					m_blend = (normalisedTime - 0.8f) * 5;
					bReset = true;
					bBlending = true;
				}
				else
				{
					bBlending = false;
					bBlendIn = false;
				}
				m_animationStarted = true;
				// At the end, the Animator returns to its idle state and the camera goes back to
				// following.
				if (normalisedTime >= 1f)
				{
					bAtTarget = true;
					cAnimator.CrossFade("Base Layer.Idle", 0, 0, 0);
					return eMode.Abe;
				}
			}
		}
		break;
		// The ripple mode is ended in LateUpdate; here the flag only records that the effect
		// stopped.
		case eMode.Ripple:
			if (!cRippleEffect.isPlaying)
				bRipple = true;
		break;
		// The pan's end is timed only. IsAtTarget checks the position separately.
		case eMode.Pan:
			if (Time.time - m_time > m_duration)
            {
				LockAxisZ = false;
				return eMode.Abe;
            }
		break;
		case eMode.Cut:
			{
					// Phase 0 puts the camera at its current pose so WorldToViewportPoint uses it.
					// LateUpdate moves the camera again later this frame.
					if (m_phase == 0)
					{
						Transform target = mTarget;
						if (target != null)
						{
							transform.position = curPosition + curBoom;
							transform.rotation = Quaternion.LookRotation(-curBoom);
							// The target is off screen when either viewport coordinate leaves 0 to
							// 1. The phase then moves on and the camera snaps to m_destination
							// this frame.
							Vector3 tvp = camera.WorldToViewportPoint(target.position);
							if (tvp.x > 1 || tvp.x < 0 || tvp.y > 1 || tvp.y < 0)
							{
								bReset = true;
								m_phase++;
							}
						}
					}
                // A cut ends on either the off-screen test or the timeout, and always ends with
                // axes unlocked and a snap.
                if (Time.time - m_time > m_duration ||
					m_phase != 0)
                {
						UnlockAllAxis();
						bReset = true;
						return eMode.Abe;
                }
			}
		break;
		// The target must carry a Character component here.
		case eMode.Follow:
			if (mTarget != null)
			{
				Character cAbe = mTarget.GetComponent<Character>();
				if (cAbe.State != Character.States.WellBallistic)
				{
					LockAxisZ = false;
					return eMode.Abe;
				}
			}
		break;
		// Mathf.Lerp with Time.deltaTime * 2 closes a fixed share of the gap each frame, about 3%
		// at 60 frames per second. The boom therefore shrinks quickly at first and then slowly.
		case eMode.DoorZoom:
			Character cChar = mTarget.GetComponent<Character>();
			if (m_phase == 0)
			{
				BoomScale = Mathf.Lerp(BoomScale, 0.01f, Time.deltaTime * 2);
				if (cChar.State == Character.States.ExitDoor)
				{
					m_phase++;
					bReset = true;
				}
			}
            else
            {
				// The zoom ends when the boom is nearly back to full length or the character is no
				// longer exiting a door.
				BoomScale = Mathf.Lerp(BoomScale, 1f, Time.deltaTime * 2);
				if (BoomScale >= 0.99f || cChar.State != Character.States.ExitDoor)
					return eMode.Abe;
            }
		break;
		case eMode.Zoom:
			// The share of zoom time left, from 1 down to 0. Lerp with it moves BoomScale from 1
			// towards m_targetScale.
			float scale = m_zoomDelta / m_zoomTime;
			BoomScale = Mathf.Lerp(m_targetScale, 1f, scale);
			
			m_zoomDelta -= deltaTime;
			if (m_zoomDelta < 0f)
				m_zoomDelta = 0f;
		break;
		case eMode.SplineAnimation:
			// The path spline's T is clamped to its range. The target spline alone decides when
			// the animation ends.
			pathSplineT    = Mathf.Clamp(pathSplineT + cPathSpline.CalculateTDelta(pathSplineT, pathSplineSpeed * Time.deltaTime),0,cPathSpline.MaxT);
			targetSplineT += cTargetSpline.CalculateTDelta(targetSplineT, targetSplineSpeed * Time.deltaTime);
			if (targetSplineT >= cTargetSpline.MaxT)
			{
				targetSplineT = cTargetSpline.MaxT;
				return eMode.Abe;
			}
		break;
		}
		return m_mode;
	}

	/// <summary>
	/// Runs after other updates so the camera reads this frame's target positions. It chooses a
	/// focus point, boom, look-ahead and tightness, then calls GetCameraPosition. Stick tilt and
	/// animation blending are applied on top.
	/// </summary>
	void LateUpdate()
	{
		Vector3 TargetBoom;
		Vector3 AbeWorldPos = Vector3.zero;
		float tightness = 0;
		Character.States state = Character.States.Aim;
		bool isZoom = false;

		// Default boom direction pointing from the camera to the focus. GetCameraPosition flips
		// and lengthens it only when no volume frames the target.
		TargetBoom = -curBoom.normalized;
		// BoomScale is forced to 1 each frame before Tick, except in DoorZoom, which eases it over
		// many frames. Zoom sets it inside Tick and keeps a scaled boom for this frame.
		if (m_mode != eMode.DoorZoom)
			BoomScale = 1f;

		float dir = 0f;

		deltaTime = Mathf.Clamp(Time.deltaTime, 0.0001f, Time.maximumDeltaTime);

		// Positioning below switches on the mode from before Tick, so a mode that just ended is
		// still handled for this frame.
		eMode lastMode = m_mode;
		m_mode = Tick();
		float CharacterOffsetY = this.CharacterOffsetY;

		switch (lastMode)
		{
		// A ripple holds the focus on m_destination with full tightness. Once the effect stops, it
		// snaps and hands back to Abe.
		case eMode.Ripple:
			AbeWorldPos = m_destination;
			tightness = 1;
			if (bRipple)
			{
				bRipple = false;
				bReset = true;
				m_mode = eMode.Abe;
			}
		break;
		// The splines drive the camera directly. curVelocity and curPosition are updated so that
		// smoothing resumes from this pose when following starts again. The volume logic is
		// skipped.
		case eMode.SplineAnimation:
			Vector3 targetPos = cTargetSpline.CalculatePoint(targetSplineT);
			transform.position = cPathSpline.CalculatePoint(pathSplineT);
			transform.LookAt(targetPos, Vector3.up);
			curVelocity = (transform.position - (curPosition + curBoom)) / deltaTime;
			curPosition = transform.position - curBoom;
			return;
		// Moves the focus linearly from m_start to m_destination. Vector3.Lerp clamps its factor,
		// so once the duration has passed the focus stays at m_destination.
		case eMode.Pan:
			AbeWorldPos = Vector3.Lerp(m_start, m_destination, (Time.time - m_time) / m_duration);
			tightness = 0.5f;
		break;
		// Phase 0 holds m_start. Once Tick has advanced the phase, the same frame snaps to
		// m_destination.
		case eMode.Cut:
			if (m_phase == 0)
				AbeWorldPos = m_start;
            else
				AbeWorldPos = m_destination;
			tightness = 1;
		break;
		// The target must be a Character with a current door. The boom is taken along the door
		// axis and shortened by BoomScale.
		case eMode.DoorZoom:
			if (mTarget == null)
			    return;
			Character cChar = mTarget.GetComponent<Character>();
			AbeWorldPos = cChar.CurDoor.ToDoorMatchTargetPosition.position;
			TargetBoom = TransformUtilities.GetClosestAxis(-curBoom.normalized,cChar.CurDoor.transform) * BoomScale;
			TargetOffset = 0;
		break;
		// The zoom target must carry a Shockwave. The camera sits above the target, m_zoomHeight
		// up and m_zoomOffset along the emitter's right, and looks at the emitter. isZoom makes
		// GetCameraPosition use this boom as given and skip the volumes.
		case eMode.Zoom:
			if (mTarget == null)
				return;
			AbeWorldPos = m_zoomTarget.GetComponent<Shockwave>().emitter.position;
			TargetBoom = mTarget.transform.position
							+ new Vector3(0, m_zoomHeight, 0)
							+ m_zoomTarget.GetComponent<Shockwave>().emitter.transform.right * m_zoomOffset
							- AbeWorldPos;
			
			TargetOffset = 0;
			tightness = 1;
			CharacterOffsetY = 0;
			isZoom  = true;
		break;
		// Animation arrives here only during blend-in or blend-out. In the middle of a clip it
		// returns early, and the Animator alone moves the camera.
		case eMode.Abe:
		case eMode.Animation:
		case eMode.Follow:
			if (lastMode == eMode.Animation)
            {
				if (bBlendIn)
				{
					transform.position = Vector3.Lerp(m_blendStartPosition, transform.position, m_blend);
					transform.rotation = Quaternion.Lerp(m_blendStartRotation, transform.rotation, m_blend);
					return;
				}
				else
				if (!bBlending)
				{
					return;
				}
			}

            if (mTarget == null)
                return;
            AbeWorldPos = mTarget.position;
			
			// Targets without a Character are followed at their own position with tightness 0.5.
			Character character = mTarget.GetComponent<Character>();

			if (character != null)
			{
				AbeWorldPos = character.Position;
				bool bGetSplinePosition = true;
				bool bGetSplineNormal = true;
				
				// dir is +1 when the boom points along the target's right and -1 otherwise, so the
				// look-ahead follows the side the camera is on.
				dir = Vector3.Dot(curBoom.normalized, mTarget.right);
				
				state = character.State;
				TargetBoom = -mTarget.right;
				if (dir > 0)
					dir = 1;
				else
					dir = -1;

				// Standing on a moving lift is treated as the Lift state whatever the character's
				// own state.
				if (character.m_cLiftHitTransform != null)
				{
					if ((character.m_cLiftHitTransform.parent.GetComponent<LiftController>() != null) &&
					    (character.m_cLiftHitTransform.parent.GetComponent<LiftController>().Moving == true))
					{
						state = Character.States.Lift;	
					}
				}
				
				// Each state sets TargetOffset as a multiple of LookAheadDistance and tightness
				// from 0, loose, to 1, tight. Some states also turn off the spline position or
				// spline normal used below.
				switch(state)
				{
					case Character.States.Movement:
						if (character.IsRunning)
						{
							TargetOffset = 1 * dir;
							tightness = 1f;
						}
						else
						if (character.IsWalking)
						{
							TargetOffset = 0.5f * dir;
							tightness = 0.5f;
						}
						else
						{
							TargetOffset = 0.25f * dir;
							tightness = 0.5f;
						}
						// A running AbeElum gets tightness 0.75 instead of 1.
						if (character.Type == Character.Types.AbeElum)
							tightness *= 0.75f;
					break;
					case Character.States.CrouchHop:
						TargetOffset = 1 * dir;
						tightness = 0.5f;
					break;
					case Character.States.Leap:
					case Character.States.Roll:
						TargetOffset = 1 * dir;
						tightness = 1.0f;
					break;
					case Character.States.Hop:
						TargetOffset = 0.5f * dir;
						tightness = 0.5f;
					break;
					case Character.States.Hoist:
						TargetOffset = 0;
						break;
					// On a jump pad, the focus moves to the pad edge opposite the facing
					// direction, with the boom along the pad's closest axis. Tightness drops to 0
					// at once, so the camera follows slowly.
					case Character.States.HopHang:
					case Character.States.HopHangLower:
					case Character.States.LeapHang:
					case Character.States.LeapHangLower:
					case Character.States.LeapHangUpper:
					case Character.States.JumpHang:
					case Character.States.Hang:
					case Character.States.ClimbDown:
						if (character.JumpPad)
                        {
							if (character.FacingRight)
								AbeWorldPos = character.JumpPad.LeftEdge.position;
							else
								AbeWorldPos = character.JumpPad.RightEdge.position;

							CharacterOffsetY = JumpPadOffsetY;
							TargetBoom = TransformUtilities.GetClosestAxis(-curBoom.normalized,character.JumpPad.transform);
							bGetSplinePosition = false;
							bGetSplineNormal = false;
						}
						TargetOffset = 0;
						tightness = 0;
						curTightness = 0;
					break;
					// A connecting door takes precedence over the current door when framing the
					// exit.
					case Character.States.ExitDoor:
						Door cExitDoor = character.CurDoor;
						if (character.ConnectingDoor)
							cExitDoor = character.ConnectingDoor;
						if (cExitDoor != null)
						{
							AbeWorldPos = cExitDoor.ToDoorMatchTargetPosition.position;
							TargetBoom = TransformUtilities.GetClosestAxis(-curBoom.normalized,cExitDoor.transform);
							bGetSplinePosition = false;
							bGetSplineNormal = false;
						}
						TargetOffset = 0;
					break;
					case Character.States.EnterDoor:
						if (character.CurDoor != null)
						{
							AbeWorldPos = character.CurDoor.ToDoorMatchTargetPosition.position;
							TargetBoom = TransformUtilities.GetClosestAxis(-curBoom.normalized,character.CurDoor.transform);
							bGetSplinePosition = false;
							bGetSplineNormal = false;
						}
						TargetOffset = 0;
					break;
					// Marks the respawn so the Fall case below leaves this frame's values as they
					// are.
					case Character.States.Respawn:
						m_Respawning = true;
						break;
					case Character.States.Fall:
						if (m_Respawning)
							break;

						TargetOffset = 0;
						tightness = 0.5f;
						CharacterOffsetY = 0;
						// Raises the current tightness to at least 0.5 so a fall is tracked at
						// once instead of easing up from slack.
						curTightness = Mathf.Clamp(curTightness, tightness, 1);
						bGetSplinePosition = false;
					break;

					case Character.States.SkidStart:
					case Character.States.SkidTurn:
						TargetOffset = 1 * dir;
						tightness = 0;
					break;
					// The focus is lifted by 2 units on a lift going up and lowered by 2 on one
					// going down, so the camera sees more in the direction of travel.
					case Character.States.Lift:
					{
						Transform liftTransform = character.m_cLiftHitTransform;
						
						if(liftTransform != null)
						{
							float temptargetYOffset = 0f;
							Elevator temp = liftTransform.GetComponent<Elevator>();
							
							if(temp != null)
							{
								if(temp.m_eTravelState == Elevator.liftTravelState.Down)
								{
									temptargetYOffset = -2;	
								}
								else if(temp.m_eTravelState == Elevator.liftTravelState.Up)
								{
									temptargetYOffset = +2;	
								}
							}
							
							TargetBoom = TransformUtilities.GetClosestAxis(-curBoom.normalized, liftTransform);
							TargetOffset = 0f;
							tightness = 0.7f;
							bGetSplinePosition = false;
							bGetSplineNormal = false;
							CharacterOffsetY = temptargetYOffset;
						}
					}
					break;
					// Entering a well locks Z; exiting unlocks it.
					case Character.States.EnterWell:
						Abe cAbe = character.GetComponent<Abe>();
						if (cAbe)
						{
							Well cWell = cAbe.WellInteract;
							if(cWell)
							{
								AbeWorldPos = cWell.transform.position;
								bGetSplinePosition = false;
								TargetOffset = 0;
								tightness = 0;
								LockAxisZ = true;
							}
							
						}
					break;
					case Character.States.ExitWell:
						Abe cAbe1 = character.GetComponent<Abe>();
						if(cAbe1)
						{
							Well cWell = cAbe1.WellInteract;
							if(cWell)
							{
								AbeWorldPos = cWell.LandingLocation.transform.position;
								bGetSplinePosition = false;
								TargetOffset = 0;
								tightness = 0;
								LockAxisZ = false;
							}
						}
					break;
					// During the well flight, the focus rises to the spline height whenever the
					// spline point is higher than the character.
					case Character.States.WellBallistic:
					{
						if(character.HasValidSplineController)
					   	{ 	
							Vector3 abePos = character.SmartSplineController.Position;
							if(AbeWorldPos.y < abePos.y)
							{
								AbeWorldPos.y = abePos.y;
							}
						}
						bGetSplinePosition = false;
						TargetOffset = 0;
						tightness = 1;
					}
					break;


					// Aiming looks a full LookAheadDistance ahead. Tightness stays 0, so these
					// states can enter the dead zone.
					case Character.States.Aim:
					case Character.States.Fire:
					case Character.States.Reload:
						TargetOffset = 1 * dir;
					break;
					case Character.States.RagDoll:
						tightness = 0.5f;
						TargetOffset = 0;
						CharacterOffsetY = 1f;
						break;
					// Other states keep the current look-ahead.
					default:
						TargetOffset = curOffset;
					break;
				}
				// A valid spline controller overrides the focus and boom direction unless the
				// state above turned that off.
				if (character.HasValidSplineController)
				{
					if (bGetSplinePosition)
						AbeWorldPos = character.SmartSplineController.Position;
					if (bGetSplineNormal)
						TargetBoom = character.SmartSplineController.CalculateNormal();
				}
				if (state != Character.States.Fall && state != Character.States.Respawn)
					m_Respawning = false;
			}
			else
			{
				tightness = 0.5f;
			}
		break;
		}

		// Cleared before GetCameraPosition, which sets them when an edge clamps the view. The
		// stick code below reads them.
		lockVertical = 0;
		lockHorizontal = 0;

		// Puts the camera at last frame's pose. GetCameraPosition reads the viewport position,
		// right vector and hot-spot camera space from the transform.
		transform.position = curPosition + curBoom;
		transform.rotation = Quaternion.LookRotation(-curBoom);

		Vector3 tempPosition;
		Quaternion tempRotation;

		GetCameraPosition(	isZoom,
		                  	TargetBoom,
							AbeWorldPos,
							CharacterOffsetY,
							TargetOffset,
							tightness,
							state,
							out tempPosition,
							out tempRotation);
		// Only Aim and Throw allow stick tilt. The angle eases towards stick × lookAheadAngle;
		// with a full stick and the default 10, it approaches 10 degrees. Otherwise it eases back
		// to 0.
		canTiltHorizontal = canTiltVerticle = (state == Character.States.Aim || state == Character.States.Throw);
		if (canTiltHorizontal)
        {
			float inHorizontalAxis = InputManager.RightStickHorizontalAxis();
			if (lockHorizontal * inHorizontalAxis >= 0)
				stickRotationAngles.y = Mathf.Lerp(stickRotationAngles.y, inHorizontalAxis * lookAheadAngle, deltaTime * 1.5f);
			else
				stickRotationAngles.y = Mathf.Lerp(stickRotationAngles.y, 0, deltaTime * 1.5f);
		}
		else stickRotationAngles.y = Mathf.Lerp(stickRotationAngles.y, 0, deltaTime * 1.5f);	

		if (canTiltVerticle)
		{
			float inVerticalAxis = InputManager.RightStickVerticalAxis();
			if (lockVertical * inVerticalAxis >= 0)
				stickRotationAngles.x = Mathf.Lerp(stickRotationAngles.x, inVerticalAxis * lookAheadAngle, deltaTime * 1.5f);
			else
				stickRotationAngles.x = Mathf.Lerp(stickRotationAngles.x, 0, deltaTime * 1.5f);
		}
		else stickRotationAngles.x = Mathf.Lerp(stickRotationAngles.x, 0, deltaTime * 1.5f);

		transform.position = tempPosition;
		transform.rotation = tempRotation;
		transform.Rotate(stickRotationAngles);

		// On a reset frame the calculation runs again from the pose just applied. The right
		// vector, the hot-spot camera space and the target's viewport position then come from the
		// snapped view.
		if (bReset)
		{
			GetCameraPosition(	isZoom,
			                   	TargetBoom,
								AbeWorldPos,
								CharacterOffsetY,
								TargetOffset,
								tightness,
								state,
								out tempPosition,
							    out tempRotation);
			transform.position = tempPosition;
			transform.rotation = tempRotation;
			transform.Rotate(stickRotationAngles);
		}
	
		// Blend-out from a camera animation: the computed pose is mixed with the animated pose
		// recorded in Tick, using m_blend.
		if (bBlending)
		{
			transform.position = Vector3.Lerp(m_blendPosition, transform.position, m_blend);
			transform.rotation = Quaternion.Lerp(m_blendRotation, transform.rotation, m_blend);			
		}
		
		// The reset request lasts one frame, including any snap set inside GetCameraPosition.
		bReset = false;
	}

	/// <summary>
	/// Static scratch lists, cleared and refilled on each call. They are shared by every
	/// DynamicCamera instance.
	/// </summary>
	private static List<HotSpotRef> HotSpotRefs = new List<HotSpotRef>();
	private static List<VolumeRef> VolumeRefs = new List<VolumeRef>();
    /// <summary>
    /// Pulls the target point towards nearby active hot spots in the camera's x and y only, keeping
    /// the target's depth.
    /// </summary>
    private Vector3 ApplyHotSpots(Vector3 focusPosition, Vector3 targetPosition)
	{
		HotSpotRefs.Clear();
		float strength = 0;
		for (int i = 0; i < CameraHotSpot.m_HotSpots.Count; ++i)
		{
			CameraHotSpot hotSpot = CameraHotSpot.m_HotSpots[i];
			if (hotSpot.gameObject.activeSelf)
			{
				Vector3 hp = hotSpot.transform.position;
				float hDist = (hp - focusPosition).magnitude;
				float r = hotSpot.GetRadius();
				float ir = hotSpot.GetInnerRadius();
				float s = 0;
				if (hDist < r)
				{
					float rs = 1;
					// A hot spot's weight is full inside the inner radius and falls linearly to 0
					// at the outer radius, then is squared and multiplied by heat. Inner 2, outer
					// 6, distance 4 and heat 1 give (0.5)² = 0.25.
					if (hDist >= ir)
						rs = 1 - ((hDist - ir) / (r - ir));
					else
						rs = 1;
					s = (rs * rs) * hotSpot.heat;
				}
				// Hot spots weighing 0.01 or less are dropped.
				if (s > 0.01f)
				{
					HotSpotRef n;
					n = new HotSpotRef();
					n.HotSpot = hotSpot;
					n.Strength = s;
					HotSpotRefs.Add(n);
					strength += s;
				}
			}
		}

		float m = 1;
		Vector3 tp = transform.InverseTransformPoint(targetPosition); // Get target into camera space

		// The target counts with weight 1. With one hot spot of weight 0.25, the total is 1.25:
		// the target keeps 80% and the hot spot adds 20% of its camera-space x and y.
		if (HotSpotRefs.Count > 0)
        {
			strength += 1;
			m = 1 / strength;
			tp.x *= m;
			tp.y *= m;
			for (int i = 0; i < HotSpotRefs.Count; ++i)
			{
				Vector3 hp = transform.InverseTransformPoint(HotSpotRefs[i].HotSpot.transform.position) * m * HotSpotRefs[i].Strength;
				tp += new Vector3(hp.x, hp.y, 0);
            }
        }

		return transform.TransformPoint(tp);
	}

	/// <summary>
	/// Computes the camera pose and updates curPosition, curBoom, curVelocity, curTightness,
	/// curOffset, the dead zone, the hard-edge volume and the edge locks. The transform is moved to
	/// temporary test poses along the way. The caller must assign the returned pose. useTarget
	/// skips the volumes and uses TargetBoom as the boom. Otherwise overlapping volumes are
	/// blended, hot spots applied, and the view pushed back from volume edges. The result is then
	/// snapped or smoothed depending on bReset.
	/// </summary>
	void GetCameraPosition(bool useTarget,
	                       Vector3 TargetBoom,
						   Vector3 AbeWorldPos,
	                       float TargetYOffset,
	                       float TargetOffset,
						   float tightness,
						   Character.States state,
						   out Vector3 outPositon,
						   out Quaternion outRotation)
	{
		float dif = 0;
		
		// Current tightness eases towards the request, rising twice as fast as it falls by
		// default. From 0 towards 1 at 60 frames per second, it moves about 0.033 in the first
		// frame.
		if (tightness >= curTightness)
			curTightness = Mathf.Lerp(curTightness, tightness, deltaTime * TightnessAccelerationScale);
		else
			curTightness = Mathf.Lerp(curTightness, tightness, deltaTime * TightnessDeaccelerationScale);

		Vector3 abeViewPos = camera.WorldToViewportPoint(AbeWorldPos + new Vector3(0, 1, 0));
		float hSafeDX;
		float vSafeDX;
		
		// 0 when the target is centred and 1 at the SafeZone limit. For x = 0.75 with SafeZone 0.5
		// it is 0.5. Later this shortens the smoothing time by the factor 1 - 0.25 = 0.75.
		hSafeDX = Mathf.Abs(abeViewPos.x - 0.5f) * 2;
		hSafeDX *= (0.5f / SafeZone);
		if (hSafeDX > 1)
			hSafeDX = 1;

		vSafeDX = Mathf.Abs(abeViewPos.y - 0.5f) * 2;
		vSafeDX *= (0.5f / SafeZone);
		if (vSafeDX > 1)
			vSafeDX = 1;

		Vector3 cameraTarget = AbeWorldPos + new Vector3(0, TargetYOffset, 0);
		Vector3 pos = cameraTarget;
		
		bool containsHardEdge = false;
		VolumeRefs.Clear();
		// Collects the active volumes whose mask accepts this state and that contain the focus
		// point.
		for (int i = 0; i < CameraVolume.m_CameraVolumes.Count; i++)
		{
			CameraVolume cVolume = CameraVolume.m_CameraVolumes[i];
			if (cVolume.gameObject.activeSelf && cVolume.CheckMask(state) && cVolume.IsInside(cameraTarget))
			{
				VolumeRef volumeRef = new VolumeRef();
				volumeRef.Set(transform,cVolume);
				VolumeRefs.Add(volumeRef);

				if (hardEdgeVolume == cVolume)
					containsHardEdge = true;
			}
		}
		
		// The hard-edge volume is kept when the target is in no volume at all. It is dropped when
		// the target is in other volumes but not in it.
		if (hardEdgeVolume != null)
		{
			if (VolumeRefs.Count == 0)
			{
				VolumeRef volume = new VolumeRef();
				volume.Set(transform,hardEdgeVolume);
				VolumeRefs.Add(volume);
			}
			else
            {
				if (!containsHardEdge)
					hardEdgeVolume = null;
            }
		}

		Vector3 right = transform.right;
		Vector3 boom = Vector3.zero;
		Vector3 pitchOnlyBoom = Vector3.zero;

		canTiltAuto = false;
		canTiltVerticle = false;
		canTiltHorizontal = false;

		VolumeRef topMaxY = null;
		VolumeRef topMinY = null;
		VolumeRef topMaxX = null;
		VolumeRef topMinX = null;

		bool ignoreLeft = true;
		bool ignoreRight = true;
		bool ignoreTop = true;
		bool ignoreBottom = true;

		CameraVolume ignoreLeftSource = null;
		CameraVolume ignoreRightSource = null;
		CameraVolume ignoreTopSource = null;
		CameraVolume ignoreBottomSource = null;

		Vector3 ignoreLeftNearBoundary = Vector3.zero;
		Vector3 ignoreRightNearBoundary = Vector3.zero;
		Vector3 ignoreTopNearBoundary = Vector3.zero;
		Vector3 ignoreBottomNearBoundary = Vector3.zero;

		Vector3 ignoreLeftFarBoundary = Vector3.zero;
		Vector3 ignoreRightFarBoundary = Vector3.zero;
		Vector3 ignoreTopFarBoundary = Vector3.zero;
		Vector3 ignoreBottomFarBoundary = Vector3.zero;

		// The per-state TargetBoom from LateUpdate counts only when no volume frames the target.
		// It is turned around and given the default length. In that case boom and pitchOnlyBoom
		// stay zero and no edge is tested.
		if (!useTarget)
		{
			if (VolumeRefs.Count == 0)
            {
				TargetBoom *= -DefaultCameraDistance;
            }
			else
			{
				// Four sorts pick the first or last VolumeRef under each comparer. Their centres
				// then show whether the overlapping volumes spread more along x or along y.
				SortCamMaxY sortCamMaxY = new SortCamMaxY();
				VolumeRefs.Sort(sortCamMaxY);
				topMaxY = VolumeRefs[VolumeRefs.Count - 1];

				SortCamMinY sortCamMinY = new SortCamMinY();
				VolumeRefs.Sort(sortCamMinY);
				topMinY = VolumeRefs[0];

				SortCamMaxX sortCamMaxX = new SortCamMaxX();
				VolumeRefs.Sort(sortCamMaxX);
				topMaxX = VolumeRefs[VolumeRefs.Count - 1];

				SortCamMinX sortCamMinX = new SortCamMinX();
				VolumeRefs.Sort(sortCamMinX);
				topMinX = VolumeRefs[0];

				float topMaxXMinXDistance = topMaxX.centre.x - topMinX.centre.x;
				float topMaxYMinYDistance = topMaxY.centre.y - topMinY.centre.y;

				// When the x spread is at least the y spread, for example 10 against 3, blending
				// runs horizontally between the left-most and right-most extents. Otherwise it
				// runs vertically between bottom and top.
				bool flipXY = (topMaxXMinXDistance >= topMaxYMinYDistance) ? true : false;

				VolumeRef vertMin = flipXY ? topMinX : topMinY;
				VolumeRef vertMax = flipXY ? topMaxX : topMaxY;

				// Test if any volume goes vertical/horizontal

				Vector3 maxRailFarPosition = cameraTarget;
				// r is the focus's fraction of topMinX's width along its right axis; at a quarter
				// of the way in it is 0.25. It selects the matching rail point.
				if (vertMin.volume.cameraRail)
				{
					float r = (Vector3.Dot(cameraTarget - topMinX.leftmost, topMinX.volume.transform.right)) /
							  (Vector3.Dot(topMinX.rightmost - topMinX.leftmost, topMinX.volume.transform.right));
					maxRailFarPosition = topMinX.volume.GetCameraRailPoint(r);
				}

				// Two different volumes share the view, so position, boom and edges are blended
				// between them.
				if (vertMin != vertMax)
				{
					Vector3 maxRailNearPosition = cameraTarget;
					if (vertMax.volume.cameraRail)
					{
						float r = (Vector3.Dot(cameraTarget - topMaxX.leftmost, topMaxX.volume.transform.right)) /
								  (Vector3.Dot(topMaxX.rightmost - topMaxX.leftmost, topMaxX.volume.transform.right));
						maxRailNearPosition = topMaxX.volume.GetCameraRailPoint(r);
					}
				
					Vector3 blendAxis;
					float blendFactor;
				
					// blendFactor is 0 where the focus enters vertMax and 1 where it leaves
					// vertMin, measured along the averaged axis. With a 4-unit overlap and the
					// focus 1 unit in, it is 0.25. The Lerp and Slerp calls below clamp it.
					if(flipXY) 
					{
						blendAxis = Vector3.Slerp(vertMin.volume.transform.right, vertMax.volume.transform.right, 0.5f);
						blendFactor = Vector3.Dot(cameraTarget - vertMax.leftmost, blendAxis) /
							Vector3.Dot(vertMin.rightmost - vertMax.leftmost,blendAxis);
					}
					else
					{
						blendAxis = Vector3.Slerp(vertMin.volume.transform.up, vertMax.volume.transform.up, 0.5f);
						blendFactor = Vector3.Dot(cameraTarget - vertMax.bottommost, blendAxis) /
							Vector3.Dot(vertMin.topmost - vertMax.bottommost, blendAxis);
					}

					pos = Vector3.Lerp(maxRailFarPosition, maxRailNearPosition, blendFactor);
					right = Vector3.Slerp(vertMin.volume.transform.right, vertMax.volume.transform.right, blendFactor);
					TargetBoom = Vector3.Slerp(VolumeGetCameraBoom(vertMin.volume),
											   VolumeGetCameraBoom(vertMax.volume),
											   blendFactor);
					// The edge-test booms run from vertMin's pitch-only or yaw-only boom to
					// vertMax's full boom.
					pitchOnlyBoom = Vector3.Slerp(VolumeGetCameraBoomPitchOnly(vertMin.volume),
												  VolumeGetCameraBoom(vertMax.volume),
												  blendFactor);
					boom = Vector3.Slerp(VolumeGetCameraBoomYawOnly(vertMin.volume),
										 VolumeGetCameraBoom(vertMax.volume),
										 blendFactor);
					// Each tilt kind needs both volumes to allow it. dif fades the auto tilt as
					// the blended yaw nears AngleCap: a yaw of 10 with cap 20 gives 0.5, and 20 or
					// more gives 0.
					canTiltVerticle = vertMin.volume.tiltVertical && vertMax.volume.tiltVertical;
					canTiltHorizontal = vertMin.volume.tiltHorizontal && vertMax.volume.tiltHorizontal;
					canTiltAuto = vertMin.volume.tilt && vertMax.volume.tilt;
				
					//Calculate tilt				
					dif = 1 - Mathf.Clamp((Mathf.Abs(Mathf.Lerp(vertMin.volume.cameraYaw, vertMax.volume.cameraYaw, blendFactor)) / AngleCap), 0, 1);
				
					// Calculate irregular edges
					if (flipXY)
					{
					    // Each edge is a line from a centre, the near point, to an extreme, the
					    // far point, later tested against a frustum plane. In the horizontal
					    // layout, top and bottom are blended when both volumes allow them. The
					    // left edge comes only from vertMin and the right edge only from vertMax.
					    if (!vertMin.volume.IgnoreTopEdge && !vertMax.volume.IgnoreTopEdge)
                        {
							ignoreTopFarBoundary = Vector3.Lerp(vertMin.topmost, vertMax.topmost, blendFactor);
							ignoreTopNearBoundary = Vector3.Lerp(vertMin.centre, vertMax.centre, blendFactor);
							ignoreTopSource = vertMin.volume;
							ignoreTop = false;
                        }
					    else if (!vertMin.volume.IgnoreTopEdge)
                        {
							ignoreTopFarBoundary = vertMin.topmost;
							ignoreTopNearBoundary = vertMin.centre;
							ignoreTopSource = vertMin.volume;
							ignoreTop = false;
                        }
					    else if (!vertMax.volume.IgnoreTopEdge)
                        {
							ignoreTopFarBoundary = vertMax.topmost;
							ignoreTopNearBoundary = vertMax.centre;
							ignoreTopSource = vertMax.volume;
							ignoreTop = false;
                        }

					    if (!vertMin.volume.IgnoreBottomEdge && !vertMax.volume.IgnoreBottomEdge)
                        {
							ignoreBottomFarBoundary = Vector3.Lerp(vertMin.bottommost, vertMax.bottommost, blendFactor);
							ignoreBottomNearBoundary = Vector3.Lerp(vertMin.centre, vertMax.centre, blendFactor);
							ignoreBottomSource = vertMin.volume;
							ignoreBottom = false;
                        }
					    else if (!vertMin.volume.IgnoreBottomEdge)
                        {
							ignoreBottomFarBoundary = vertMin.bottommost;
							ignoreBottomNearBoundary = vertMin.centre;
							ignoreBottomSource = vertMin.volume;
							ignoreBottom = false;
                        }
					    else if (!vertMax.volume.IgnoreBottomEdge)
                        {
							ignoreBottomFarBoundary = vertMax.bottommost;
							ignoreBottomNearBoundary = vertMax.centre;
							ignoreBottomSource = vertMax.volume;
							ignoreBottom = false;
                        }

					    if (!vertMin.volume.IgnoreLeftEdge)
                        {
							ignoreLeftFarBoundary = vertMin.leftmost;
							ignoreLeftNearBoundary = vertMin.centre;
							ignoreLeftSource = vertMin.volume;
							ignoreLeft = false;
                        }

					    if (!vertMax.volume.IgnoreRightEdge)
                        {
							ignoreRightFarBoundary = vertMax.rightmost;
							ignoreRightNearBoundary = vertMax.centre;
							ignoreRightSource = vertMax.volume;
							ignoreRight = false;
						}
					}
					else
					{
					    // Vertical layout: left and right edges are blended when both volumes
					    // allow them. The bottom comes only from vertMin and the top only from
					    // vertMax.
					    if (!vertMin.volume.IgnoreRightEdge && !vertMax.volume.IgnoreRightEdge)
                        {
							ignoreRightFarBoundary = Vector3.Lerp(vertMin.rightmost, vertMax.rightmost, blendFactor);
							ignoreRightNearBoundary = Vector3.Lerp(vertMin.centre, vertMax.centre, blendFactor);
							ignoreRightSource = vertMin.volume;
							ignoreRight = false;
                        }
					    else if (!vertMin.volume.IgnoreRightEdge)
                        {
							ignoreRightFarBoundary = vertMin.rightmost;
							ignoreRightNearBoundary = vertMin.centre;
							ignoreRightSource = vertMin.volume;
							ignoreRight = false;
                        }
					    else if (!vertMax.volume.IgnoreRightEdge)
                        {
							ignoreRightFarBoundary = vertMax.rightmost;
							ignoreRightNearBoundary = vertMax.centre;
							ignoreRightSource = vertMax.volume;
							ignoreRight = false;
                        }

					    if (!vertMin.volume.IgnoreLeftEdge && !vertMax.volume.IgnoreLeftEdge)
					    {
							ignoreLeftFarBoundary = Vector3.Lerp(vertMin.leftmost, vertMax.leftmost, blendFactor);
							ignoreLeftNearBoundary = Vector3.Lerp(vertMin.centre, vertMax.centre, blendFactor);
							ignoreLeftSource = vertMin.volume;
							ignoreLeft = false;
                        }
					    else if (!vertMin.volume.IgnoreLeftEdge)
                        {
							ignoreLeftFarBoundary = vertMin.leftmost;
							ignoreLeftNearBoundary = vertMin.centre;
							ignoreLeftSource = vertMin.volume;
							ignoreLeft = false;
                        }
					    else if (!vertMax.volume.IgnoreLeftEdge)
                        {
							ignoreLeftFarBoundary = vertMax.leftmost;
							ignoreLeftNearBoundary = vertMax.centre;
							ignoreLeftSource = vertMax.volume;
							ignoreLeft = false;
                        }

					    if (!vertMin.volume.IgnoreBottomEdge)
                        {
							ignoreBottomFarBoundary = vertMin.bottommost;
							ignoreBottomNearBoundary = vertMin.centre;
							ignoreBottomSource = vertMin.volume;
							ignoreBottom = false;
                        }

					    if (!vertMax.volume.IgnoreTopEdge)
					    {
							ignoreTopFarBoundary = vertMax.topmost;
							ignoreTopNearBoundary = vertMax.centre;
							ignoreTopSource = vertMax.volume;
							ignoreTop = false;
                        }
					}
				}
				else
				{
					// Set simple volume camera if no other volumes
					pos = maxRailFarPosition;
					// A single volume supplies the boom, the tilt rules and every edge it does not
					// ignore.
					TargetBoom = VolumeGetCameraBoom(vertMin.volume);
					right = vertMin.volume.transform.right;
					pitchOnlyBoom = VolumeGetCameraBoomPitchOnly(vertMin.volume);
					boom = VolumeGetCameraBoomYawOnly(vertMin.volume);
					canTiltVerticle = vertMin.volume.tiltVertical;
					canTiltHorizontal = vertMin.volume.tiltHorizontal;
					// Tilt fades with the volume's own yaw; a yaw of AngleCap or more gives dif 0.
					canTiltAuto = vertMin.volume.tilt;

					//Calculate tilt
					dif = 1 - Mathf.Clamp((Mathf.Abs(vertMin.volume.cameraYaw) / AngleCap), 0, 1);

					// Calculate irregular edges
					if (!vertMin.volume.IgnoreBottomEdge)
                    {
						ignoreBottomFarBoundary = vertMin.bottommost;
						ignoreBottomNearBoundary = vertMin.centre;
                        ignoreBottomSource = vertMin.volume;
                        ignoreBottom = false;
                    }

					if (!vertMin.volume.IgnoreTopEdge)
                    {
						ignoreTopFarBoundary = vertMin.topmost;
						ignoreTopNearBoundary = vertMin.centre;
                        ignoreTopSource = vertMin.volume;
                        ignoreTop = false;
                    }

					if (!vertMin.volume.IgnoreLeftEdge)
                    {
						ignoreLeftFarBoundary = vertMin.leftmost;
						ignoreLeftNearBoundary = vertMin.centre;
                        ignoreLeftSource = vertMin.volume;
                        ignoreLeft = false;
                    }

					if (!vertMin.volume.IgnoreRightEdge)
                    {
						ignoreRightFarBoundary = vertMin.rightmost;
						ignoreRightNearBoundary = vertMin.centre;
                        ignoreRightSource = vertMin.volume;
                        ignoreRight = false;
                    }
				}
			}
        }

		pos = ApplyHotSpots(cameraTarget, pos);

		Vector3 offset = Vector3.zero;
		Vector3 zero = Vector3.zero;

		// A snap drops the look-ahead and the auto yaw so the new view starts centred.
		if (bReset)
        {
			curOffset = 0;
			curVelocity = Vector3.zero;
			curAutoLookAheadAngle = 0;
			zero = Vector3.zero;
        }
		else
        {
			curOffset = TargetOffset;

			// Look-ahead offset: curOffset 0.5 with LookAheadDistance 5 moves the view 2.5 units
			// along right.
			zero = right * curOffset * LookAheadDistance;
        }

		CameraVolume hardEdgeTestVolume = null;
		
		Vector3 cameraPosition = pos;
		Vector3 currentBoom = TargetBoom * BoomScale;
		Vector3 counter = Vector3.zero;
		Vector3 boundaryCounter = Vector3.zero;
		
		// First test pose uses the yaw-only boom. Frustum planes from it give the left and right
		// edge checks.
		Vector3 testCorrection = cameraPosition + zero + boom;
		transform.position = testCorrection;
		transform.LookAt(testCorrection - boom, Vector3.up);
		cameraPlanes = GeometryUtility.CalculateFrustumPlanes(camera);

		Vector3 leftEdgeCorrection = Vector3.zero;
		Vector3 rightEdgeCorrection = Vector3.zero;
		float leftTestLength = 0;
		float rightTestLength = 0;

		if (!ignoreLeft)
		{
			// The plane passes through the test pose with the left plane's normal negated. length
			// is the line parameter: 1 is the far boundary.
			bool leftIntersects = LinePlaneIntersection(out boundaryCounter,
			                                    		out leftTestLength,
			                						ignoreLeftNearBoundary, 
			                						ignoreLeftFarBoundary - ignoreLeftNearBoundary, 
			                						-cameraPlanes[(int)DynamicCamera.CameraPlane.Left].normal, 
						         							testCorrection);
			// length above 1 means the view's left side reaches past the volume's left extent.
			// With the centre at x 0, the far point at -10 and the plane at -12, length is 1.2.
			// The 2-unit excess becomes the correction, which moves the camera back.
			if (leftIntersects && leftTestLength > 1)
			{
				boundaryCounter -= ignoreLeftFarBoundary;
				if (boundaryCounter.sqrMagnitude > leftEdgeCorrection.sqrMagnitude)
                {
					leftEdgeCorrection = boundaryCounter;
                }

				if (ignoreLeftSource.hardEdge)
					hardEdgeTestVolume = ignoreLeftSource;
				// Marks the left edge as clamped so the stick cannot tilt further that way.
				lockHorizontal = 1;
			}
		}

		if (!ignoreRight)
		{
			bool rightIntersects = LinePlaneIntersection(out boundaryCounter,
			                                     		 out rightTestLength,
								                  		 ignoreRightNearBoundary, 
								                  		 ignoreRightFarBoundary - ignoreRightNearBoundary, 
						                  				 -cameraPlanes[(int)DynamicCamera.CameraPlane.Right].normal, 
					     				          		 testCorrection);
			if (rightIntersects && rightTestLength > 1)
			{
				boundaryCounter -= ignoreRightFarBoundary;
				if (boundaryCounter.sqrMagnitude > rightEdgeCorrection.sqrMagnitude)
                {
					rightEdgeCorrection = boundaryCounter;
                }

				if (ignoreRightSource.hardEdge)
					hardEdgeTestVolume = ignoreRightSource;
				lockHorizontal = -1;
			}
		}

		bool centreFramingOverride = false;
		// When both sides clamp against the same volume and both overshoot, the view is wider than
		// the volume. The camera is centred on it and the side corrections and look-ahead are
		// dropped.
		if ((ignoreLeftSource == ignoreRightSource) && (leftTestLength + rightTestLength > 2))
        {
			if (ignoreLeftSource.cameraRail)
            {
				cameraPosition = ignoreLeftSource.GetCameraRailPoint(0.5f);
            }
			else
			{
				// A boom mostly along z means the screen's horizontal runs along x, so x is
				// centred; otherwise z is centred.
				if (Mathf.Abs(currentBoom.x) < Mathf.Abs(currentBoom.z))
				{
					cameraPosition.x = ignoreLeftSource.transform.position.x;
				}
				else
				{
					cameraPosition.z = ignoreLeftSource.transform.position.z;
				}
			}

			leftEdgeCorrection = rightEdgeCorrection = Vector3.zero;
			zero = Vector3.zero;
			centreFramingOverride = true;
        }

		counter -= (leftEdgeCorrection + rightEdgeCorrection);

		// Second test pose uses the pitch-only boom for the bottom and top edge checks. The
		// horizontal correction is not yet applied here.
		testCorrection = testCorrection = cameraPosition + zero + pitchOnlyBoom;
		transform.position = testCorrection;
		transform.LookAt(testCorrection - pitchOnlyBoom, Vector3.up);
		cameraPlanes = GeometryUtility.CalculateFrustumPlanes(camera);

		Vector3 bottomEdgeCorrection = Vector3.zero;
		Vector3 topEdgeCorrection = Vector3.zero;
		float bottomTestLength = 0;
		float topTestLength = 0;

		if (!ignoreBottom)
		{
			bool bottomIntersects = LinePlaneIntersection(out boundaryCounter,
			                                      		  out bottomTestLength,
				                   						  ignoreBottomNearBoundary, 
					                   					  ignoreBottomFarBoundary - ignoreBottomNearBoundary, 
					                   					  -cameraPlanes[(int)DynamicCamera.CameraPlane.Bottom].normal, 
					             						  testCorrection);
			if (bottomIntersects && bottomTestLength > 1)
			{
				boundaryCounter -= ignoreBottomFarBoundary;
				if (boundaryCounter.sqrMagnitude > bottomEdgeCorrection.sqrMagnitude)
                {
					bottomEdgeCorrection = boundaryCounter;
                }

				if (ignoreBottomSource.hardEdge)
					hardEdgeTestVolume = ignoreBottomSource;
				lockVertical = -1;
			}
		}

		if (!ignoreTop)
		{
			bool topIntersects = LinePlaneIntersection(out boundaryCounter,
			                                   		   out topTestLength,
								          			   ignoreTopNearBoundary, 
								         			   ignoreTopFarBoundary - ignoreTopNearBoundary, 
								          			   -cameraPlanes[(int)DynamicCamera.CameraPlane.Top].normal, 
						     				           testCorrection);
			if (topIntersects && topTestLength > 1)
			{
				boundaryCounter -= ignoreTopFarBoundary;
				if (boundaryCounter.sqrMagnitude > topEdgeCorrection.sqrMagnitude)
                {
					topEdgeCorrection = boundaryCounter;
                }
				
				if (ignoreTopSource.hardEdge)
					hardEdgeTestVolume = ignoreTopSource;
				lockVertical = 1;
			}
		}

		// A railed, hard-edged bottom volume becomes the hard-edge candidate even when its bottom
		// edge did not clamp.
		if (ignoreBottomSource != null && ignoreBottomSource.cameraRail && ignoreBottomSource.hardEdge)
        {
			hardEdgeTestVolume = ignoreBottomSource;
        }

		counter -= (topEdgeCorrection + bottomEdgeCorrection);

		// Target camera focus: volume position plus look-ahead plus all edge corrections.
		Vector3 newPosition = cameraPosition + zero + counter;

		Vector3 cameraActualPosition = curPosition;

		// Clamping against a new hard-edged volume makes it sticky. If that volume is set to cut,
		// the camera snaps this frame.
		if (hardEdgeTestVolume != null && hardEdgeTestVolume != hardEdgeVolume)
        {
			hardEdgeVolume = hardEdgeTestVolume;
			if (hardEdgeTestVolume.cut)
				bReset = true;
        }
		// Snapping sets the focus and boom exactly, leaves out the look-ahead and restarts at zero
		// tightness.
		if (bReset)
		{

			newPosition -= zero;
            curPosition = newPosition;
            curBoom = currentBoom;
			cameraActualPosition = curPosition;
			curVelocity = Vector3.zero;
			curOffset = 0;
			curAutoLookAheadAngle = 0;
			zero = Vector3.zero;

			curTightness = 0;
		}
		else
		{
			//Quick smoothdamp version
			float ht = 1 - curTightness;
			// ht is the base smoothing time: looser tightness is slower. A centred target with
			// curTightness 0.5 gives 0.5 + 0.05 = 0.55 seconds before the XZ scale. Targets near
			// the screen edge shorten it.
			float hts = ht;
			float vts = ht;

			hts *= 1 - (hSafeDX * hSafeDX);
			vts *= 1 - (vSafeDX * vSafeDX);
			
			hts += 0.05f;
			vts += 0.05f;

			// Used as SmoothDamp's maximum speed: 2 units away at tightness 0.5 allows 2 × 8 ×
			// 0.75 = 12 units per second.
			float time = (curPosition - newPosition).magnitude * 8 * (curTightness + 0.25f);
			
			// Any edge correction or centring cancels the dead zone. The dead zone is entered only
			// when the requested tightness is 0. It is left once the focus is more than DeadZone
			// away or the eased tightness reaches 0.5.
			if((counter.sqrMagnitude > float.Epsilon) || centreFramingOverride)
			{
				indeadzone = false;
			}
			else
			{
				if(indeadzone)
				{
					if((curPosition - newPosition).magnitude > DeadZone || curTightness >= 0.5f)
					{
						indeadzone = false;
					}	
				}
				else
				{
					if(tightness <= 0)
					{
						indeadzone = true;
					}
				}
			}

			if(!indeadzone)
			{
				hts *= TightnessScaleXZ;
				if(!lockX)
				{
					curPosition.x = Mathf.SmoothDamp(curPosition.x, newPosition.x, ref curVelocity.x, hts, time, deltaTime);	
				}
				if(!lockZ)
				{
					curPosition.z = Mathf.SmoothDamp(curPosition.z, newPosition.z, ref curVelocity.z, hts, time, deltaTime);
				}
			}
			else // dead zone do simple velocity
			{
				// Coasting keeps the last horizontal velocity and decays it by 4 × dt each frame,
				// about 6.7% per frame at 60 frames per second.
				curPosition.x += curVelocity.x * deltaTime;
				curPosition.z += curVelocity.z * deltaTime;
				curVelocity.x -= curVelocity.x * deltaTime * 4; // add drag
				curVelocity.z -= curVelocity.z * deltaTime * 4; // add drag
			}

			// Vertical smoothing is also used in the dead zone and is 1.5 times slower by default.
			vts *= TightnessScaleY;
			if(!lockY)
			{
				curPosition.y = Mathf.SmoothDamp(curPosition.y, newPosition.y, ref curVelocity.y, vts, time, deltaTime);
			}
		}
		
		// The boom turns in step with the focus: if 2 of 10 units remaining were covered this
		// frame, it moves 20% of the way to the target boom. After a snap the distance is zero and
		// the boom is set directly.
		float totalDistance = (newPosition - cameraActualPosition).magnitude;
		if (totalDistance < float.Epsilon)
		{
			curBoom = currentBoom;
		}
		else
		{
			float normalisedDistance = (curPosition - cameraActualPosition).magnitude / totalDistance;
			curBoom = Vector3.Lerp(curBoom, currentBoom, normalisedDistance);
		}

		Vector3 finalBoom = curBoom;

		float zRotationAngle = 0;
		
		// Auto yaw grows with the look-ahead and fades with the volume yaw through dif. SmoothStep
		// with dt × 4 eases it in.
		if (canTiltAuto)
			zRotationAngle = AutoLookAheadAngle * curOffset * dif;
		curAutoLookAheadAngle = Mathf.SmoothStep(curAutoLookAheadAngle, zRotationAngle, deltaTime * 4.0f);

		// The auto yaw turns the boom around the world Y axis, swinging the camera sideways about
		// the focus.
		Matrix4x4  m = Matrix4x4.identity;
		m.SetTRS(Vector3.zero, Quaternion.Euler(0, curAutoLookAheadAngle, 0),new Vector3(1,1,1));
		
		finalBoom = m.MultiplyVector(finalBoom);

		outPositon = curPosition + finalBoom;
		outRotation = Quaternion.LookRotation(-finalBoom);
	}

	/// <summary>
	/// Returns vector scaled to length size. Vector3.Normalize gives zero for a near-zero vector,
	/// so the result is then zero.
	/// </summary>
	public static Vector3 SetVectorLength(Vector3 vector,float size)
	{
		//normalize the vector
		Vector3 vectorNormalized = Vector3.Normalize(vector);

		//scale the vector
		return vectorNormalized *= size;
	}

	/// <summary>
	/// Finds where the infinite line linePoint + lineVec·t meets the plane through planePoint.
	/// length is t and is neither clamped to 0–1 nor kept positive. A line parallel to the plane
	/// gives false with a zero intersection and length 0.
	/// </summary>
	public static bool LinePlaneIntersection(out Vector3 intersection,out float length,Vector3 linePoint, Vector3 lineVec, Vector3 planeNormal, Vector3 planePoint)
	{
		intersection = Vector3.zero;
		
		float d = Vector3.Dot(planePoint - linePoint, planeNormal);
		float e = Vector3.Dot(lineVec, planeNormal);
		
		if(e != 0)
		{
			length = d / e;
			Vector3 lpt = lineVec * length;
			intersection = linePoint + lpt;	
			return true;
		}
		
		length = 0;
		return false;
		
	}
	
	/// <summary>
	/// The pause state is created on the first pause and reused. Pausing stops the Animator and
	/// camera shake before the base class pauses.
	/// </summary>
	public override void PauseObject()
	{
		if (m_cPauseState == null)
		{
			m_cPauseState = new DynamicCameraPauseState();
		}
		
		DynamicCameraPauseState cState = m_cPauseState as DynamicCameraPauseState;
		
		//Disable Animator
		cAnimator.enabled = false;
		
		cCameraShake.enabled = false;
		
		base.PauseObject();
	}
	
	/// <summary>
	/// Turns the Animator and camera shake back on before the base class resumes.
	/// </summary>
	public override void UnPauseObject()
	{
		DynamicCameraPauseState cState = m_cPauseState as DynamicCameraPauseState;
		
		cAnimator.enabled = true;
		
		cCameraShake.enabled = true;
		
		base.UnPauseObject();
	}

    void OnDisable()
    {
    }
}

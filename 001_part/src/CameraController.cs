/*
 * Moves and turns a camera to follow a target, either along a Bezier spline picked by per-distance
 * spline variables or straight toward a plain object. Update first handles the pause and calls
 * UpdatePosition. It then samples the current spline's SplineVariableSet at the camera's distance
 * to drive field of view, fog, saturation, lights, elastic tuning and the look source, and ends by
 * calling one UpdateOrientation overload. Position and rotation share one smoothing scheme:
 * m_elasticDelta, recomputed at the end of each Update and used the next frame, gives the fraction
 * of a gap to close, and speed and acceleration caps limit it. m_transition and m_transitionDelta
 * mark a move between splines and slow the property blends while it runs.
 */
using System;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
[AddComponentMenu("Scripts/Camera/Camera Controller")]
[RequireComponent(typeof(Camera))]
public class CameraController : BezierSplineGOController
{
	public float LeadDistance
	{
		get { return m_leadDistance; }
		set { m_leadDistance = value; }
	}

	public float LeadTime
	{
		get { return m_leadTime; }
		set { m_leadTime = value; }
	}

	public float VerticalSlack
	{
		get { return m_verticalSlack; }
		set { m_verticalSlack = value; }
	}
	
	public float LookAheadAngle
	{
		get { return m_lookAheadAngle; }
		set { m_lookAheadAngle = value; }
	}
	
	public GameObject LookAtObject
	{
		get { return m_lookAtObject; }
		set { m_lookAtObject = value; }
	}

	public bool Elastic
	{
		get { return m_elastic; }
		set { m_elastic = value; }
	}
	
	public float ElasticMaxSplineSpeed
	{
		get { return m_elasticMaxSplineSpeed; }
		set { m_elasticMaxSplineSpeed = value; }
	}

	public float ElasticMaxTransitionSpeed
	{
		get { return m_elasticMaxTransitionSpeed; }
		set { m_elasticMaxTransitionSpeed = value; }
	}
	
	public float ElasticMaxRotateSpeed
	{
		get { return m_elasticMaxRotateSpeed; }
		set { m_elasticMaxRotateSpeed = value; }
	}
	
	public float ElasticStrength
	{
		get { return m_elasticStrength; }
		// Strength is kept within 0..1 so the base 1 - strength used for the elastic step in
		// Update stays between 0 and 1.
		set { m_elasticStrength = Mathf.Clamp01(value); }
	}
	
	public float ElasticAcceleration
	{
		get { return m_elasticAcceleration; }
		set { m_elasticAcceleration = value; }
	}

	public BezierSplineGO.Position DestinationPosition
	{
	    get { return m_destinationPosition; }
	}

    public BezierSplineGO.Position OldSplineDestinationPosition
    {
        get { return m_oldSplineDestinationPosition; }
    }


    public bool Transition
	{
		get { return m_transition; }
	}

	public float TransitionDelta
	{
		get { return m_transitionDelta; }
	}

	public bool Paused
	{
		get { return m_paused; }
	}

	/// <summary>
	/// Speed cap used by CalculateMoveDistance: the transition limit while m_transition is set, the
	/// spline limit otherwise.
	/// </summary>
	float ElasticMaxPositionSpeed
	{
		get { return Transition ? ElasticMaxTransitionSpeed : ElasticMaxSplineSpeed; }
	}

	/// <summary>
	/// Moves current part of the way to target by this frame's elastic step times
	/// m_transitionDelta, so blends run slower while a transition is partway. Example: current 60,
	/// target 40, step 0.02 and transition delta 1 give 59.6.
	/// </summary>
	float ElasticUpdate(float current, float target)
	{
		return current + (target - current) * m_elasticDelta * m_transitionDelta;
	}

	/// <summary>
	/// Colour form of the same blend; Color.Lerp clamps the factor to 0..1.
	/// </summary>
	Color ElasticUpdate(Color current, Color target)
	{
		return Color.Lerp(current, target, m_elasticDelta * m_transitionDelta);
	}

	public bool ShowDebug
	{
		get { return m_showDebug; }
		set { m_showDebug = value; }
	}

	// variables
	[SerializeField] private GameObject m_followTarget;
	public GameObject FollowTarget
	{
	    get
	    {
	        return m_followTarget;
	    }
	    set
	    {
	        // A target that is itself a spline makes the camera travel that spline: the spline
	        // position resets to its start, the destination becomes its end, and a transition is
	        // flagged at full delta. Any other object clears the destination spline, so
	        // UpdatePosition follows the object's controller spline or its position instead.
	        m_followTarget = value;
	        BezierSplineGO bezierSpline = m_followTarget.GetComponent<BezierSplineGO>();
	        if (bezierSpline) 
	        {
	            m_destinationSpline = bezierSpline;
	            m_destinationPosition = bezierSpline.EndPosition;
	            m_transition = true;
	            m_transitionDelta = 1.0f;
		 
	            BezierSplineGO = m_destinationSpline;
	            m_position = BezierSplineGO.StartPosition;
	        }
	        else     
	        {
	            m_destinationSpline = null;
	        }
		}
	}

	/// <summary>
	/// Accepts only objects carrying a BezierSplineGOController; anything else leaves the current
	/// target unchanged.
	/// </summary>
	void SetPathCamera(GameObject obj)
	{
		if (obj.GetComponent<BezierSplineGOController>())
		{
			FollowTarget = obj;
		}
		else
		{
		}
	}

	/// <summary>
	/// Accepts only objects that are a BezierSplineGO, so the camera travels along that spline.
	/// </summary>
	void SetTrackCamera(GameObject obj)
	{
		if (obj.GetComponent<BezierSplineGO>())
		{
			FollowTarget = obj;
		}
		else
		{
		}
	}

	/// <summary>
	/// Accepts only objects with neither component, so the camera follows the object's position
	/// directly.
	/// </summary>
	void SetStaticCamera(GameObject obj)
	{
		if ((obj.GetComponent<BezierSplineGOController>() == null) &&
			(obj.GetComponent<BezierSplineGO>() == null))
		{
			FollowTarget = obj;
		}
		else
		{
		}
	}

	[SerializeField] private float m_leadTime = 3.5f;
	[SerializeField] private float m_leadDistance;
	[SerializeField] private float m_verticalSlack = 3.0f;	
	[SerializeField] private float m_lookAheadAngle = 10.0f;
	[SerializeField] private GameObject m_lookAtObject;

	/// <summary>
	/// Last frame's capped movement and rotation speeds; a new frame's speed may exceed them only
	/// by the acceleration allowance.
	/// </summary>
	float m_oldPositionSpeed;
	float m_oldAngleSpeed;

	/// <summary>
	/// Spline the camera heads to and the target position on it; UpdatePosition sets them from
	/// CameraSpline variables and moves m_position toward m_destinationPosition.
	/// </summary>
	BezierSplineGO m_destinationSpline;
	BezierSplineGO.Position m_destinationPosition;
    /// <summary>
    /// Destination held just before a switch to a different spline; here it is only read through
    /// its property.
    /// </summary>
    BezierSplineGO.Position m_oldSplineDestinationPosition;
	bool m_transition;
	bool m_paused;
	/// <summary>
	/// Time.time after which Paused turns false; checked at the top of Update.
	/// </summary>
	float m_pauseEndTime;

	[SerializeField] bool m_elastic = true;
	[SerializeField] float m_elasticMaxSplineSpeed = 50.0f;
	[SerializeField] float m_elasticMaxTransitionSpeed = 20.0f;
	[SerializeField] float m_elasticMaxRotateSpeed = 50.0f;
	[SerializeField] float m_elasticStrength = 0.7f;
	[SerializeField] float m_elasticAcceleration = 1.0f;
	/// <summary>
	/// Fraction of the remaining transition gap covered in the last frame, 1 when no transition
	/// runs; it scales every ElasticUpdate blend.
	/// </summary>
	float m_transitionDelta = 1.0f;
	/// <summary>
	/// Fraction of a gap closed per frame; 1 means no smoothing.
	/// </summary>
	float m_elasticDelta = 1.0f;

	/// <summary>
	/// Set only in Start, so fog is driven only if a GlobalFog existed then.
	/// </summary>
	bool m_fogActive;
	/// <summary>
	/// Values captured in Start; Update begins each frame from them before sampling the current
	/// spline's variables.
	/// </summary>
	Color m_defaultFogColor;
	float m_defaultFogDistance;
	float m_defaultFogDensity;
	float m_defaultFogHeight;
	float m_defaultFogHeightScale;
	float m_defaultColorSaturation;
	Quaternion m_defaultRotation;
	float m_defaultFOV;
	float m_defaultElasticStrength;
	float m_defaultElasticAcceleration;
	float m_defaultElasticSplineSpeed;
	[SerializeField] bool m_showDebug;

	/// <summary>
	/// Captures the defaults before any spline value changes the camera, so the fallbacks are the
	/// scene's starting values.
	/// </summary>
	public void Start()
	{
		Type = BezierSplineGO.BezierSplineGOTypes.camera;

		GlobalFog globalFog = GetComponent<GlobalFog>();
		m_fogActive = globalFog != null;
		if (m_fogActive)
		{
			m_defaultFogColor = globalFog.globalFogColor;
			m_defaultFogDistance = globalFog.startDistance;
			m_defaultFogDensity = globalFog.globalDensity;
			m_defaultFogHeight = globalFog.height;
			m_defaultFogHeightScale = globalFog.heightScale;
		}
		ColorCorrectionCurves colorCorrection = GetComponent<ColorCorrectionCurves>();
		if (colorCorrection != null)
		{
			m_defaultColorSaturation = colorCorrection.saturation;
		}
		m_defaultRotation = transform.rotation;
		m_defaultFOV = GetComponent<Camera>().fov;
		m_defaultElasticStrength = ElasticStrength;
		m_defaultElasticAcceleration = ElasticAcceleration;
		m_defaultElasticSplineSpeed = ElasticMaxSplineSpeed;

		// Starts with a full step because the elastic fraction is otherwise derived from the
		// previous frame's time.
		m_elasticDelta = 1.0f;

		UpdatePosition();
	}

	/// <summary>
	/// Shake state set by Shake; magnitude decays as m_shakeTime runs toward m_shakeDuration.
	/// </summary>
	float m_shakeMagnitude;
	float m_shakeFrequency;
	float m_shakeDuration;
	float m_shakeInverseDuration;
	float m_shakeTime;
	bool m_shaking;
	
	public void Update()
	{ 
		// Only acts in play mode, even though the component also runs in the editor.
		if (Application.isPlaying)
		{
			// pause
			if (Paused)
			{
				// The pause ends on the first frame after the end time; until then UpdatePosition
				// stops reading the target's spline but still moves toward the destination already
				// chosen.
				if (Time.time > m_pauseEndTime)
				{
					m_paused = false;
				}
			}

			// Position is updated first so the variables below are sampled at this frame's
			// distance along the spline.
			UpdatePosition();
			
			// look at
			Vector3 lookAtPosition = Vector3.zero;
			bool lookAtSet = false;
			GameObject lookAtSpline = null;
			float lookAtSplinePosition = 0.0f;

			// rotation
			Vector3 cameraRotation = Vector3.zero;
			bool cameraRotationSet = false;
            Vector3 addRotationAngles = Vector3.zero;


			// default
			float lookAheadAngle = LookAheadAngle;
			// Variables come from the spline the camera itself is on, not from the target's
			// spline.
			BezierSplineGO lookPos = BezierSplineGO;

			// Without a current spline, no camera, fog, elastic or light property is touched this
			// frame.
			if (lookPos)
			{
				// defaults
				float fov = m_defaultFOV;
				Color fogColor = m_defaultFogColor; 
				float fogDistance = m_defaultFogDistance;
				float fogDensity = m_defaultFogDensity;
				float fogHeight = m_defaultFogHeight;
				float fogHeightScale = m_defaultFogHeightScale;
				float colorSaturation = m_defaultColorSaturation;
				float elasticStrength = m_defaultElasticStrength;
				float elasticAcceleration = m_defaultElasticAcceleration;
				float elasticSplineSpeed = m_defaultElasticSplineSpeed;

				GameObject lightA = null, lightB = null;
				float lightBlend = 0.0f;
				float lightIntensity = 0.0f;

				// splines
				SplineVariableSet variableSet = lookPos.GetComponent<SplineVariableSet>();
				if (variableSet != null)
				{
					// Each value is sampled at the camera's distance from the spline start; only
					// the LookAt and CameraRotation results are kept, since they decide
					// orientation below.
					lookAtSet = variableSet.GetValue(SplineVariableSet.Name.LookAt, m_position.DistanceFromStart, ref lookAtPosition);
					// The same LookAt variable is read again as an object, which serves as a
					// look-at spline.
					variableSet.GetValue(SplineVariableSet.Name.LookAt, m_position.DistanceFromStart, ref lookAtSpline); 
					variableSet.GetValue(SplineVariableSet.Name.LookAtSplinePosition, m_position.DistanceFromStart, ref lookAtSplinePosition);
					variableSet.GetValue(SplineVariableSet.Name.FOV, m_position.DistanceFromStart, ref fov);
					variableSet.GetValue(SplineVariableSet.Name.FogColor, m_position.DistanceFromStart, ref fogColor);
					variableSet.GetValue(SplineVariableSet.Name.FogDistance, m_position.DistanceFromStart, ref fogDistance);
					variableSet.GetValue(SplineVariableSet.Name.FogDensity, m_position.DistanceFromStart, ref fogDensity);
					variableSet.GetValue(SplineVariableSet.Name.FogHeight, m_position.DistanceFromStart, ref fogHeight);
					variableSet.GetValue(SplineVariableSet.Name.FogHeightScale, m_position.DistanceFromStart, ref fogHeightScale);
					variableSet.GetValue(SplineVariableSet.Name.ColorSaturation, m_position.DistanceFromStart, ref colorSaturation);
					cameraRotationSet = variableSet.GetValue(SplineVariableSet.Name.CameraRotation, m_position.DistanceFromStart, ref cameraRotation);
					variableSet.GetValue(SplineVariableSet.Name.LookAheadAngle, m_position.DistanceFromStart, ref lookAheadAngle);
					variableSet.GetValue(SplineVariableSet.Name.CameraStrength, m_position.DistanceFromStart, ref elasticStrength);
					variableSet.GetValue(SplineVariableSet.Name.CameraAcceleration, m_position.DistanceFromStart, ref elasticAcceleration);
					variableSet.GetValue(SplineVariableSet.Name.CameraSplineSpeed, m_position.DistanceFromStart, ref elasticSplineSpeed);
					// LightBlend yields two lights and a weight between them.
					variableSet.GetValue(SplineVariableSet.Name.LightBlend, m_position.DistanceFromStart, ref lightA, ref lightB, ref lightBlend);
					variableSet.GetValue(SplineVariableSet.Name.LightIntensity, m_position.DistanceFromStart, ref lightIntensity);	
				}

				// set field of view
				GetComponent<Camera>().fov = ElasticUpdate(GetComponent<Camera>().fov, fov);

				// Spline values overwrite these fields every frame while on a spline, which
				// replaces anything set through the properties. These writes go straight to the
				// fields, with strength clamped as in ElasticStrength.
				m_elasticStrength = Mathf.Clamp01(elasticStrength);
				m_elasticAcceleration = elasticAcceleration;
				m_elasticMaxSplineSpeed = elasticSplineSpeed;

				// set color saturation
				ColorCorrectionCurves colorCorrection = GetComponent<ColorCorrectionCurves>();
				if (colorCorrection != null)
				{
					colorCorrection.saturation = ElasticUpdate(colorCorrection.saturation, colorSaturation);
				}
				
				// set fog properties
				GlobalFog globalFog = null;
				// Each of the five fog settings eases separately toward its sampled value.
				if (m_fogActive)
				{
					globalFog = GetComponent<GlobalFog>();
					globalFog.globalFogColor = ElasticUpdate(globalFog.globalFogColor, fogColor);
					globalFog.startDistance = ElasticUpdate(globalFog.startDistance, fogDistance);
					globalFog.globalDensity = ElasticUpdate(globalFog.globalDensity, fogDensity);
					globalFog.height = ElasticUpdate(globalFog.height, fogHeight);
					globalFog.heightScale = ElasticUpdate(globalFog.heightScale, fogHeightScale); 
				}

				// set light intensity based on blend
				if (lightA != null && lightA.light != null)
				{
					lightA.light.intensity = lightIntensity * (1.0f - lightBlend);
				}
				
				if (lightB != null && lightB.light != null)
				{
					lightB.light.intensity = lightIntensity * (lightBlend);
				}
			}

			// look left and right
			if (Input.GetButton("Run"))
			{
				addRotationAngles.y += Input.GetAxis("Horizontal") * lookAheadAngle;
			}
			else
			{
				addRotationAngles.y += InputManager.RightStickHorizontalAxis() * lookAheadAngle;
			}

			// shake camera
			if (Shaking)
			{
				// Magnitude decays as exp(-5 t / duration): at t equal to the duration about 0.7
				// percent remains. Each axis sums noise at the shake frequency and half-weight
				// noise at double it, with a different second argument per axis.
				float currentMagnitude = m_shakeMagnitude * Mathf.Exp(-m_shakeTime * 5.0f * m_shakeInverseDuration);
				float t = Time.time * m_shakeFrequency;
				addRotationAngles.x += currentMagnitude * (SimplexNoise.Noise(t, 1) + SimplexNoise.Noise(t * 2.0f, 1) * 0.5f);
				addRotationAngles.y += currentMagnitude * (SimplexNoise.Noise(t, 5) + SimplexNoise.Noise(t * 2.0f, 5) * 0.5f);
				addRotationAngles.z += currentMagnitude * (SimplexNoise.Noise(t, 9) + SimplexNoise.Noise(t * 2.0f, 9) * 0.5f);
			}
			
			// determine if looking at a specific location or a spline
			if (cameraRotationSet) 
			{
				UpdateOrientation(cameraRotation + addRotationAngles);
			}
			else if (LookAtObject)
			{
				UpdateOrientation(LookAtObject.transform.position, addRotationAngles);
			}
			else if (lookAtSpline && lookAtSpline.GetComponent<BezierSplineGO>())
			{
				BezierSplineGO lookAtBezier = lookAtSpline.GetComponent<BezierSplineGO>();
				// AddDistance is called on the look-at spline with the StartPosition of the
				// camera's current spline and the sampled distance, and the result becomes the
				// look point.
				BezierSplineGO.Position position = lookAtBezier.AddDistance(BezierSplineGO.StartPosition, lookAtSplinePosition);
				UpdateOrientation(lookAtBezier.CalculatePoint(position.T), addRotationAngles);
			}
			else if (lookAtSet)
			{
				UpdateOrientation(lookAtPosition, addRotationAngles);
			}
			else
			{
				UpdateOrientation(m_defaultRotation.eulerAngles + addRotationAngles);
			}

			// update shake time
			if (Shaking)
			{
				m_shakeTime += Time.deltaTime;
				if (m_shakeTime > m_shakeDuration)
				{
					m_shaking = false;
				}
			}

			// elasticity
			m_elasticDelta = Elastic ? 1.0f - (float)Math.Pow(1.0f - ElasticStrength, Time.deltaTime) : 1.0f;
		}
	}

	/// <summary>
	/// Turns a remaining gap into this frame's travel: the elastic share of the gap becomes a
	/// speed, capped by ElasticMaxPositionSpeed and by the last speed plus that cap times
	/// acceleration times dt. Example: gap 10, step 0.02, dt 1/60, old speed 0 gives 12 per second,
	/// cut to about 0.83, so about 0.014 units this frame.
	/// </summary>
	float CalculateMoveDistance(float separation)
	{
		float distance = separation * m_elasticDelta;
		// Adding float.Epsilon keeps the division finite when dt is 0.
		float speed = distance / (Time.deltaTime + float.Epsilon);
		if (speed > ElasticMaxPositionSpeed)
		{
			speed = ElasticMaxPositionSpeed;
		}
		float speedMax = m_oldPositionSpeed + ElasticMaxPositionSpeed * ElasticAcceleration * Time.deltaTime;
		if (speed > speedMax)
		{
			speed = speedMax;
		}
		// The capped speed is kept for the next call, which both spline and free following share.
		m_oldPositionSpeed = speed;
		distance = speed * Time.deltaTime;
		return distance;
	}

	void UpdatePosition()
	{
		// Does nothing without a FollowTarget.
		if (FollowTarget)
		{
			// follow target properties
			float targetVerticalOffset = 0.0f;

			// player object
			BezierSplineGOController controller = FollowTarget.GetComponent<BezierSplineGOController>();

			// splines
			if (!Paused && controller)
			{
				BezierSplineGO bezierSpline = controller.BezierSplineGO;
				if (bezierSpline)
				{
					// calculate slack
					targetVerticalOffset = FollowTarget.transform.position.y - bezierSpline.CalculatePoint(controller.m_position.T).y;
					// Vertical slack is a dead zone around the spline height: with slack 3, a
					// target 5 above gives offset 2, 2 above gives 0 and 4 below gives -1.
					if (targetVerticalOffset > VerticalSlack)
					{
						targetVerticalOffset -= VerticalSlack;
					}
					else if (targetVerticalOffset < -VerticalSlack)
					{
						targetVerticalOffset += VerticalSlack;
					}
					else
					{
						targetVerticalOffset = 0.0f;
					}
					
					// calculate follow target values based on variables
					SplineVariableSet variableSet = bezierSpline.GetComponent<SplineVariableSet>();

					// look ahead lead distance calculation
					BezierSplineGO.Position targetPosition = controller.m_position;
					float leadDistance = LeadDistance;
					Animator animator = FollowTarget.GetComponent<Animator>();
					// The lead grows by the animator's fSpeed times the lead time, which the
					// spline may override: LeadDistance 0, fSpeed 4 and lead time 3.5 give 14.
					if (animator)
					{
						float leadTime = LeadTime;
						if (variableSet)
						{
							variableSet.GetValue(SplineVariableSet.Name.LeadTime, targetPosition.DistanceFromStart, ref leadTime);
						}
						leadDistance += animator.GetFloat("fSpeed") * leadTime;
					}

					// look ahead position if smart spline
					if ((controller as SmartSplineController) != null)
					{
						if ((controller as SmartSplineController).FacingRight)
						{
							targetPosition = bezierSpline.AddDistance(targetPosition, leadDistance);
						}
						else
						{
							targetPosition = bezierSpline.SubtractDistance(targetPosition, leadDistance);
						}
					}

					if (variableSet)
					{
						// set destination spline if variable is set
						GameObject newSplineObject = null;
						// CameraSpline, sampled at the lead position, names the spline the camera
						// should move to; the old destination is kept whenever that spline differs
						// from the current one.
						variableSet.GetValue(SplineVariableSet.Name.CameraSpline, targetPosition.DistanceFromStart, ref newSplineObject);
						if (newSplineObject)
						{
							m_destinationSpline = newSplineObject.GetComponent<BezierSplineGO>();
							if (m_destinationSpline != BezierSplineGO)
							{
								m_oldSplineDestinationPosition = m_destinationPosition;
							}
							if (m_destinationSpline)
							{

								// set destination position if variable is set
								float calcDistance = 0.0f;
								// If CameraSplinePosition gives no value, the previous destination
								// position is kept, even for a new spline.
								if (variableSet.GetValue(SplineVariableSet.Name.CameraSplinePosition, targetPosition.DistanceFromStart, ref calcDistance))
								{
									m_destinationPosition = m_destinationSpline.AddDistance(BezierSplineGO.StartPosition, calcDistance);
								}
							}
						}
					}
				}
				else
				{
					// A target controller without a spline leaves no destination, so the camera
					// falls through to following the object.
					m_destinationSpline = null;
				}
			}
			
			// follow spline
			if (m_destinationSpline)
			{
				// elastic movement
				if (Elastic)
				{
					// Switching spline restarts the transition at zero and jumps the spline
					// position to the destination; the world position then catches up smoothly
					// below.
					if (m_destinationSpline != BezierSplineGO)
					{
						m_transition = true;
					    m_transitionDelta = 0.0f;
						BezierSplineGO = m_destinationSpline;
						m_position = m_destinationPosition;
					}
					// m_position moves along the current spline toward the destination by the
					// capped distance; Math.Sign gives 0 once there.
					float separation = CalculateMoveDistance(Mathf.Abs(m_position.DistanceFromStart - m_destinationPosition.DistanceFromStart));
					m_position = BezierSplineGO.AddDistance(m_position, separation * Math.Sign(m_destinationPosition.DistanceFromStart - m_position.DistanceFromStart));
					if (m_transition)
					{
						// point along current spline
						Vector3 target = BezierSplineGO.CalculatePoint(m_position.T) + Vector3.up * targetVerticalOffset;
						
						// distance to point on current spline
						float targetDistance = (target - transform.position).magnitude;
						
						// distance to reach current spline end
						float currentDistance = Mathf.Abs(m_position.DistanceFromStart - m_destinationPosition.DistanceFromStart);
						
						// compute elastic movement
						separation = ((targetDistance + currentDistance) * m_elasticDelta);
						// The step combines the world gap and the remaining spline distance,
						// limited to the transition speed per frame. Reaching the point ends the
						// transition; otherwise m_transitionDelta is the share of the gap covered,
						// so a step of 0.3 on a gap of 3 gives 0.1.
						if (separation > ElasticMaxTransitionSpeed * Time.deltaTime)
						{
							separation = ElasticMaxTransitionSpeed * Time.deltaTime;
						}
						if (separation >= targetDistance)
						{
							transform.position = target;
							m_transition = false;
							m_transitionDelta = 1.0f;
						}
						else
						{
						    transform.position = Vector3.MoveTowards(transform.position, target, separation); 
							m_transitionDelta = separation / (targetDistance + float.Epsilon);
						}
					}
					else
					{
						// Outside a transition the camera sits on the spline point plus the slack
						// offset.
						transform.position = BezierSplineGO.CalculatePoint(m_position.T) + Vector3.up * targetVerticalOffset;
					}
				}
				// non-elastic movement
				else
				{
					// Without elasticity the camera snaps to the destination every frame.
					BezierSplineGO = m_destinationSpline;
					m_position = m_destinationPosition;
					transform.position = BezierSplineGO.CalculatePoint(m_position.T) + Vector3.up * targetVerticalOffset;
					m_transition = false;
					m_transitionDelta = 1.0f;
				}
			}
			else
			{
				// follow some other object
				Vector3 target = Vector3.zero;
				bool set = false;

				// move to target object position
				if (FollowTarget.GetComponent<BezierSplineGO>() == null)
				{
					target = FollowTarget.transform.position;
					set = true;
				}
				
				if (set)
				{
					// elastic movement
					if (Elastic)
					{
						float targetDistance = (target - transform.position).magnitude;
						float separation = CalculateMoveDistance(targetDistance);
						// close enough
						if (targetDistance < 0.1f)
						{
							transform.position = target;
							m_transition = false;
							m_transitionDelta = 1.0f;
						}
						else
						{
							transform.position = Vector3.MoveTowards(transform.position, target, separation);	
							// Keeping m_transition set here makes the transition speed cap apply
							// to free following.
							m_transition = true;
						}
					}
					// non-elastic movement
					else
					{
						transform.position = target;
						m_transition = false;
						m_transitionDelta = 1.0f;
					}
				}
			}

		}
	}

	/// <summary>
	/// Finds the target rotation by briefly applying LookAt and the added angles to the transform,
	/// then when smoothing rotates from the saved rotation toward it, so the temporary rotation
	/// never outlasts the call. Limits match position but in degrees per second with
	/// m_oldAngleSpeed; while shaking the rotation is set directly so the jitter is not smoothed
	/// away.
	/// </summary>
	void UpdateOrientation(Vector3 lookAtPosition, Vector3 addRotationAngles)
	{
		if (Elastic && !Shaking)
		{
			Quaternion currentRotation = transform.rotation;
			transform.LookAt(lookAtPosition);
			transform.Rotate(addRotationAngles);
			Quaternion targetRotation = transform.rotation;
			float separation = Quaternion.Angle(currentRotation, targetRotation);
			if (separation > 0.0f)
			{
				float amount = separation * m_elasticDelta;
				float speed = amount / (Time.deltaTime + float.Epsilon);
				if (speed > ElasticMaxRotateSpeed)
				{
					speed = ElasticMaxRotateSpeed;
				}
				float speedMax = m_oldAngleSpeed + ElasticMaxRotateSpeed * ElasticAcceleration * Time.deltaTime;
				if (speed > speedMax)
				{
					speed = speedMax;
				}
				m_oldAngleSpeed = speed;
				amount = speed * Time.deltaTime;
				transform.rotation = Quaternion.RotateTowards(currentRotation, targetRotation, amount);
			}
		}
		else
		{
			transform.LookAt(lookAtPosition);
			transform.Rotate(addRotationAngles);
		}
	}

	/// <summary>
	/// Same smoothing toward a fixed Euler rotation; it shares m_oldAngleSpeed, so switching look
	/// source keeps the turn speed continuous.
	/// </summary>
	void UpdateOrientation(Vector3 angles)
	{
		if (Elastic && !Shaking)
		{
			Quaternion currentRotation = transform.rotation;
            Quaternion targetRotation = new Quaternion {eulerAngles = angles};

		    float separation = Quaternion.Angle(currentRotation, targetRotation);
			if (separation > 0.0f)
			{
				float amount = separation * m_elasticDelta;
				float speed = amount / (Time.deltaTime + float.Epsilon);
				if (speed > ElasticMaxRotateSpeed)
				{
					speed = ElasticMaxRotateSpeed;
				}
				float speedMax = m_oldAngleSpeed + ElasticMaxRotateSpeed * ElasticAcceleration * Time.deltaTime;
				if (speed > speedMax)
				{
					speed = speedMax;
				}
				m_oldAngleSpeed = speed;
				amount = speed * Time.deltaTime;
				transform.rotation = Quaternion.RotateTowards(currentRotation, targetRotation, amount);
			}
		}
		else
		{
            Quaternion oldRotation = new Quaternion {eulerAngles = angles};

		    transform.rotation = oldRotation;
		}
	}

	public void Shake(float magnitude, float frequency, float duration)
	{
		m_shakeMagnitude = magnitude;
		m_shakeFrequency = frequency;
		// Duration is held above zero so its inverse stays finite; a later call restarts the shake
		// at full magnitude.
		m_shakeDuration = Mathf.Max(float.Epsilon, duration);
		m_shakeInverseDuration = Mathf.Min(float.MaxValue, 1.0f / m_shakeDuration);
		m_shakeTime = 0.0f;
		m_shaking = true;
	}

	public bool Shaking
	{
		get { return m_shaking; }
	}

	/// <summary>
	/// A new call replaces the end time rather than extending it; a duration of 0 ends the pause on
	/// the next later frame.
	/// </summary>
	public void Pause(float pauseDuration)
	{
		m_paused = true;
		m_pauseEndTime = Time.time + pauseDuration;
	}
	
}

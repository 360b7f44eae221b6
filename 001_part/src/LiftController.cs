/*
 * Moves a lift car along a Bezier spline between the markers of the spline's LiftPositions set. Up
 * and Down target the top or bottom marker, the Level setter targets a given station, and Stop
 * snaps to a nearby marker or halts in place. FixedUpdate advances m_position toward
 * m_destinationPosition by the ramped step from CalculateMoveDistance and drives the rigidbody.
 * Within 0.02 of the target it lands there, and StopMoving decides whether the car is in a
 * station. m_level holds the station index at rest and BetweenLevels from set-off until a stop at
 * a marker.
 */
using UnityEngine;
using System.Collections.Generic;
using AddComponentMenu = UnityEngine.AddComponentMenu;

[AddComponentMenu("Scripts/Lift/Lift Controller")]
[System.Serializable]
public class LiftController : BezierSplineGOController
{
	public const int BetweenLevels = -1;

	public BezierSplineGO Spline
	{
		get { return BezierSplineGO; }
		set { BezierSplineGO = value; }
	}

	public int StartLevel
	{
		get { return m_startLevel; }
		set { m_startLevel = value; }
	}

	public float MaxSpeed
	{
		get { return m_maxSpeed; }
		set { m_maxSpeed = value; }
	}
	public float SnapDistance
	{
		get { return m_snapDistance; }
		set { m_snapDistance = value; }
	}

	public bool InStation {
		get {
			if(Level == BetweenLevels) {
				return false;
			}
			return true;
		}
	}

	public bool SnappingToStation {
		get {
			return m_bSnappingToStation;
		}
	}

	public int Level
	{
		get
		{
			return m_level;
		}
		set
		{
			// The destination only changes when a marker set exists. Either way, the car sets off
			// if it is not at the current destination, going Up or Down by distance along the
			// spline.
			if (Spline != null)
			{
				SplineMarkerSet markerSet = Spline.GetComponent<SplineMarkerSet>();
				if (markerSet != null)
				{
					//  We can only set a destination point for a station
					m_destinationLevel = value;
					m_destinationPosition = markerSet.GetMarkerPosition(SplineMarkerSet.Name.LiftPositions, value);
				}
			}
			if (m_position.DistanceFromStart != m_destinationPosition.DistanceFromStart)
			{
				if (m_position.DistanceFromStart < m_destinationPosition.DistanceFromStart)
				{					
					m_elevator.SetLiftTravelState(Elevator.liftTravelState.Up);
				}
				else
				{	
					m_elevator.SetLiftTravelState(Elevator.liftTravelState.Down);
				}
				StartMoving();
			}
		}
	}

	public int DestinationLevel
	{
		get
		{
			return m_destinationLevel;
		}
	}
	
	public bool InBottomTerminal
	{
		get
		{
			return m_level == 0;
		}
	}
	
	public bool InTopTerminal
	{
		get
		{
			SplineMarkerSet markerSet = Spline.GetComponent<SplineMarkerSet>();
			// With three lift markers, the top terminal is level 2.
			return m_level == markerSet.GetMarkerCount(SplineMarkerSet.Name.LiftPositions) - 1;
		}
	}
	
	public bool Moving { get { return m_moving; } }
	
	public Elevator m_elevator;
	public List<ElevatorJumpPadDisable> m_lstElevatorJumpPadDisablesInRange = new List<ElevatorJumpPadDisable>();
	
	private Rigidbody cRigidBody;		
	
	[SerializeField] private int m_startLevel;
	[SerializeField] private float m_maxSpeed;

	public float m_fMaxSummonSpeed;
	/// <summary>
	/// Switches the speed cap to m_fMaxSummonSpeed; cleared on arrival, when the summon loop sound
	/// is stopped.
	/// </summary>
	public bool m_bSummoned = false;
	[SerializeField] private float m_snapDistance;

	/// <summary>
	/// Example with MaxSpeed 2, fixedDeltaTime 0.02 and separation 1: the speed that would close
	/// the gap in one step is 50, capped to 2, then to the ramp limit 0 + 2 × 0.02 = 0.04. That
	/// 0.04 is kept for the next step and 0.0008 is returned. Speed grows by cap × fixedDeltaTime
	/// per step and never exceeds separation over the step time, so the car cannot pass its target.
	/// </summary>
	float CalculateMoveDistance(float separation)
	{
		// Work out what our maximum move distance can be for this fixed update.
		float idealMaxMove = separation;
		// float.Epsilon keeps the division finite if fixedDeltaTime is zero.
		float maxMove = idealMaxMove / (Time.fixedDeltaTime + float.Epsilon);
		
		if (!m_bSummoned)
		{
			if ( maxMove > MaxSpeed )
			{
				maxMove = MaxSpeed;
			}
		}
		else
		{
			if (maxMove > m_fMaxSummonSpeed)
			{
				maxMove = m_fMaxSummonSpeed;
			}
		}
		
		
		float maxSpeed;

		if(!m_bSummoned )
		{
			maxSpeed = m_oldPositionSpeed + MaxSpeed * Time.fixedDeltaTime;
		}
		else
		{
			maxSpeed = m_oldPositionSpeed + m_fMaxSummonSpeed * Time.fixedDeltaTime;
		}
		
		// Smooth out speed changes to avoid sudden lurches at the beginning
		// or end of movement.
		
		if( maxMove > maxSpeed )
		{
			maxMove = maxSpeed;
		}
		
		m_oldPositionSpeed = maxMove;
		
		return (maxMove * Time.fixedDeltaTime);
	}
	
	void StartMoving()
	{
		if (!Moving)
		{
			// Recorded only when the car sets off, so Stop measures the minimum step from there
			// and not from the last frame a button was held.
			m_fStartMovingDistance = m_position.DistanceFromStart;

			// Must run before m_level becomes BetweenLevels below, or the exit event and jump pad
			// switch could never fire.
			if(Level != BetweenLevels)
			{
				// Trigger elevator leave animation
				ScriptedEvent triggerEvent = GetComponent<ScriptedEvent>();
				if( triggerEvent != null )
				{
					triggerEvent.Input( ScriptedEvent.ScriptedEventMethod.ElevatorExitStation, ScriptedEvent.ScriptedEventMask.Abe );
				}
				EnableJumpPads();
			}
	

			if (m_bSnappingToStation)
			{
				m_bSnappingToStation = false;
			}
			m_level = BetweenLevels;
			m_oldPositionSpeed = 0.0f;
			m_moving = true;

			// Electric lifts use their own start sound; otherwise the sound depends on the current
			// level name, then on App.InRuptureFarms.
			if(m_elevator.Type == Elevator.Types.Electric)
			{
				// Trigger elevator start sound 
				AkSoundEngine.PostEvent( "Play_Elevator_Start", gameObject );
			}
			else if( App.getInstance().GetCurrentLevelName().Contains("Para") )
			{
				AkSoundEngine.PostEvent( "Play_paramonia_pulley", gameObject );
			}else if (App.getInstance().InRuptureFarms()) {
				AkSoundEngine.PostEvent( "Play_rf_pulley_start", gameObject );
            }
			else
			{
				AkSoundEngine.PostEvent( "Play_pulley_lift_rock", gameObject );
			}

		}
	}
	
	/// <summary>
	/// The 0.03 station tolerance is wider than FixedUpdate's 0.02 arrival check, so a car that
	/// FixedUpdate lands on a marker registers as in that station.
	/// </summary>
	void StopMoving()
	{
		if(m_moving)
		{
			m_moving	= false;
			
			// Trigger elevator end moving sound
			if(m_elevator.Type == Elevator.Types.Electric)
			{
				// Trigger elevator stop sound 
				AkSoundEngine.PostEvent( "Play_Elevator_Stop", gameObject );
			}
			else if( App.getInstance().GetCurrentLevelName().Contains("Para") )
			{
				AkSoundEngine.PostEvent( "Play_paramonia_pulley", gameObject );
			}else if (App.getInstance().InRuptureFarms()) {
				AkSoundEngine.PostEvent( "Play_rf_pulley_start", gameObject );
            }
			else
			{
				AkSoundEngine.PostEvent( "Play_pulley_lift_rock", gameObject );
			}

		}
		
		if (m_bSnappingToStation)
		{
			m_bSnappingToStation = false;
		}
		
		SplineMarkerSet markerSet = Spline.GetComponent<SplineMarkerSet>();
		if (markerSet != null)
		{
			int index;
			float separation;
			markerSet.GetNearestMarkerIndex(SplineMarkerSet.Name.LiftPositions, m_position, out index, out separation);
			// At a station, records it as current and last station, clears the destination level,
			// fires the enter events and reattaches riders; elsewhere the car stays BetweenLevels.
			if (Mathf.Abs(separation) < 0.03f)
			{
				m_level = index;
				m_nLastStation = m_level;
				m_destinationLevel = BetweenLevels;
				
				ScriptedEvent triggerEvent = GetComponent<ScriptedEvent>();
				if( triggerEvent != null )
				{
					triggerEvent.Input( ScriptedEvent.ScriptedEventMethod.ElevatorEnterStation, ScriptedEvent.ScriptedEventMask.Abe );
				}
				
				EventEar.GetInstance().PostEvent(EventEar.Event.ElevatorEnteredStation, transform);

				EventEar.GetInstance().PostEvent(EventEar.Event.Noise, transform);			
				
				//attach the carried items . . .
				Elevator elevator = GetComponent<Elevator>();
				if (elevator != null)
				{
					elevator.AttachCharacterMarker();
					elevator.AttachPassengerMarkers();
				}
			}
			else
			{
				m_level = BetweenLevels;
			}
			
			// Runs whether or not the car stopped at a station.
			DisableJumpPads();
			
			m_elevator.SetLiftTravelState(Elevator.liftTravelState.Stop);
		}	
	}
	
	public void FixedUpdate()
	{
		if( !App.ShouldUpdateMotion )
		{
			return;
		}
		
		if ((Spline != null) && (Moving))
		{	
			// Compared by distance along the spline; the step direction below comes from the sign
			// of the T difference.
			float separation = Mathf.Abs(m_position.DistanceFromStart - m_destinationPosition.DistanceFromStart);
			if (separation < 0.02f)
			{
				if( m_bSummoned )
				{
					AkSoundEngine.PostEvent ("Stop_pulley_call_loop", gameObject);
					m_bSummoned = false;
				}
				
				// Puts the car exactly on the target, so a marker target gives StopMoving zero
				// separation.
				m_position = m_destinationPosition;
				StopMoving();

			}
			else
			{
				m_position = Spline.AddDistance(m_position, CalculateMoveDistance(separation) * System.Math.Sign(m_destinationPosition.T - m_position.T));
			}
			// The rigidbody follows the spline point on every moving step, including the arrival
			// step.
			cRigidBody.MovePosition( Spline.CalculatePoint(m_position.T) );
		}
	}

	// Buttons
	public void Up()
	{
		if (!Moving)
		{
			m_fStartMovingDistance = m_position.DistanceFromStart;
		}
		
		SplineMarkerSet markerSet = Spline.GetComponent<SplineMarkerSet>();
		if (markerSet != null)
		{
			int topMarkerIndex = markerSet.GetMarkerCount(SplineMarkerSet.Name.LiftPositions) - 1;
			BezierSplineGO.Position topMarkerPosition = markerSet.GetMarkerPosition(SplineMarkerSet.Name.LiftPositions, topMarkerIndex);
			// The speed ramp resets only when the target changes, so pressing Up again while
			// already heading up keeps the current speed.
			if (topMarkerPosition.T != m_destinationPosition.T)
			{
				m_oldPositionSpeed = 0.0f;
				m_destinationPosition = topMarkerPosition;
			}
			if (m_position.DistanceFromStart != m_destinationPosition.DistanceFromStart)
			{
				m_elevator.SetLiftTravelState(Elevator.liftTravelState.Up);
				m_bMovingUp = true;
				StartMoving();
			}
		}
	}
	
	public void Down()
	{
		if (!Moving)
		{
			m_fStartMovingDistance = m_position.DistanceFromStart;
		}
		
		SplineMarkerSet markerSet = Spline.GetComponent<SplineMarkerSet>();
		if (markerSet != null)
		{
			BezierSplineGO.Position bottomMarkerPosition = markerSet.GetMarkerPosition(SplineMarkerSet.Name.LiftPositions, 0);
			if (bottomMarkerPosition.T != m_destinationPosition.T)
			{
				m_oldPositionSpeed = 0.0f;
				m_destinationPosition = bottomMarkerPosition;
			}
			if (m_position.DistanceFromStart != m_destinationPosition.DistanceFromStart)
			{
				m_elevator.SetLiftTravelState(Elevator.liftTravelState.Down);
				m_bMovingUp = false;
				StartMoving();
			}
		}
	}
	
	public void Stop(bool bForceStop = false)
	{
		// Ignored while idle. Unless forced, the car must have covered m_fMinimumMovementStep
		// since setting off. With the 0.5 default, a request made at 3.3 after starting at 3.0 is
		// dropped.
		if (Moving && (bForceStop ||
		               Mathf.Abs(m_position.DistanceFromStart - m_fStartMovingDistance) >= m_fMinimumMovementStep))
		{
		
			m_fStartMovingDistance = -1.0f;	

			SplineMarkerSet markerSet = Spline.GetComponent<SplineMarkerSet>();
			if (markerSet != null)
			{
				int index;
				float separation;
				markerSet.GetNearestMarkerIndex(SplineMarkerSet.Name.LiftPositions, m_position, out index, out separation);
				// Near a station, the car retargets that marker. Otherwise the destination becomes
				// the current position, so the next FixedUpdate sees no separation and stops
				// between levels.
				if (Mathf.Abs(separation) < SnapDistance)
				{
					m_bSnappingToStation = true;
					m_destinationPosition = markerSet.GetMarkerPosition(SplineMarkerSet.Name.LiftPositions, index);
				}
				else
				{
					m_destinationPosition = m_position;
				}
			}
			else
			{
				m_destinationPosition = m_position;
			}
		}
	}
	
	/// <summary>
	/// -1 means no recorded start; it is set when the car sets off and cleared by an accepted Stop.
	/// </summary>
	public float m_fStartMovingDistance = -1.0f;
	public float m_fMinimumMovementStep = 0.5f;

	[SerializeField] public int m_level;

	public int m_nNumStations;
	public int m_destinationLevel = BetweenLevels;

	public BezierSplineGO.Position m_destinationPosition;

	public int m_nLastStation = BetweenLevels;
	 
	public bool m_moving;

	public bool m_bMovingUp;

	public bool m_bSnappingToStation;

	/// <summary>
	/// Speed reached in the last fixed step and the base of the ramp; reset to 0 on set-off or a
	/// new target.
	/// </summary>
	public float m_oldPositionSpeed;

	public bool m_bStartOnStation = true;

	public void Awake()
	{
		cRigidBody = GetComponent<Rigidbody>();
	}

	public void Start()
	{
		if (Spline != null)
		{
			Attach(Spline, false, true);
		}
		
		// Requires the spline and its marker set to be present.
		m_nNumStations = Spline.GetComponent<SplineMarkerSet>().GetMarkerCount(SplineMarkerSet.Name.LiftPositions);
		
		m_moving = false;
		m_level = m_startLevel;
		m_elevator = GetComponent<Elevator>();

		// A car starting on its station is placed on that marker and takes its riders; otherwise
		// it begins BetweenLevels.
		if (m_bStartOnStation)
		{
			SplineMarkerSet markerSet = Spline.GetComponent<SplineMarkerSet>();
			if (this.Level != BetweenLevels)
			{
				if( markerSet != null )
				{				
					m_position = markerSet.GetMarkerPosition(SplineMarkerSet.Name.LiftPositions, this.Level);
					cRigidBody.position = Spline.CalculatePoint(m_position.T);
				}
			}
			
			if( m_elevator != null )
			{
				m_elevator.AttachCharacterMarker();
				m_elevator.AttachPassengerMarkers();
			}	
		}
		else
		{
			m_level = BetweenLevels;
		}
		
		DisableJumpPads();
	}
	
	/// <summary>
	/// Each listed disabler must sit under a JumpPad parent. This reactivates the disablers and
	/// clears each pad's elevator-nearby flag; DisableJumpPads does the reverse.
	/// </summary>
	public void EnableJumpPads()
	{
		foreach (ElevatorJumpPadDisable edisable in m_lstElevatorJumpPadDisablesInRange)
		{
			JumpPad jumpPad = edisable.transform.parent.GetComponent<JumpPad>();
			jumpPad.m_bElevatorNearby = false;
			edisable.gameObject.SetActive(true);
		}
	}
	
	public void DisableJumpPads()
	{
		foreach (ElevatorJumpPadDisable edisable in m_lstElevatorJumpPadDisablesInRange)
		{
			JumpPad jumpPad = edisable.transform.parent.GetComponent<JumpPad>();
			jumpPad.m_bElevatorNearby = true;
			edisable.gameObject.SetActive(false);
		}
	}
	
	
}

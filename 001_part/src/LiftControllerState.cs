/*
 * Snapshots a lift controller's movement state: its level and destination level, its summon,
 * snapping and moving flags, and its speed and start distance. The jump pad disables in range are
 * kept as integer references. The current and destination spline positions are kept as nested
 * SplinePositionState objects. IO streams the version and then the fields in declaration order,
 * handing both spline positions to App.SaveLoadSystem so their nested records sit inside this one.
 */
using System.Collections.Generic;
public class LiftControllerState
{
	public int nVersion;
	public float m_savedStartMovingDistance;
	/// <summary>
	/// Jump pad disables are stored as integer references from Savable so the list can be streamed.
	/// </summary>
	public List<int> m_savedElevatorJumpPadDisablesInRange;
	public bool m_savedSummoned;
	public bool m_savedSnappingToStation;
	public int m_savedLevel;
	public int m_savedDestinationLevel;
	/// <summary>
	/// The destination and current positions are separate nested records, and each carries its own
	/// curve position.
	/// </summary>
	public SplinePositionState m_savedDestinationPosition;
	public bool m_savedMoving;
	public float m_savedOldPositionSpeed;
	public SplinePositionState m_savedPosition;
	public LiftControllerState()
	{
	}
	public LiftControllerState(LiftController liftController)
	{
		m_savedStartMovingDistance = liftController.m_fStartMovingDistance;
		m_savedElevatorJumpPadDisablesInRange = Savable.GetJumpPadDisableListReference(liftController.m_lstElevatorJumpPadDisablesInRange);
		m_savedSummoned = liftController.m_bSummoned;
		m_savedSnappingToStation = liftController.SnappingToStation;
		m_savedLevel = liftController.Level;
		m_savedDestinationLevel = liftController.DestinationLevel;
		m_savedDestinationPosition = Savable.SaveSplinePositionState(liftController.m_destinationPosition);
		m_savedMoving = liftController.m_moving;
		m_savedOldPositionSpeed = liftController.m_oldPositionSpeed;
		m_savedPosition = Savable.SaveSplinePositionState(liftController.m_position);
	}
	public void IO()
	{
		int x = nVersion;
		IOStream.IO(ref x);
		IOStream.IO(ref m_savedStartMovingDistance);
		IOStream.IO(ref m_savedElevatorJumpPadDisablesInRange);
		IOStream.IO(ref m_savedSummoned);
		IOStream.IO(ref m_savedSnappingToStation);
		IOStream.IO(ref m_savedLevel);
		IOStream.IO(ref m_savedDestinationLevel);
		App.SaveLoadSystem.IOSplinePositionState(ref m_savedDestinationPosition);
		IOStream.IO(ref m_savedMoving);
		IOStream.IO(ref m_savedOldPositionSpeed);
		App.SaveLoadSystem.IOSplinePositionState(ref m_savedPosition);
	}
}

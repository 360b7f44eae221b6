using UnityEngine;

/// <summary>
/// The area inside which characters keep their full behaviour; read by the time-slice debug logs.
/// </summary>
public class ActiveBehavioursArea
{
	public Bounds m_activeBehaviourBounds;
}

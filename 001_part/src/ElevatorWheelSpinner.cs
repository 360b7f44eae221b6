/// <summary>
/// Spins only while the linked LiftController is moving. The multiplier's sign is flipped when the
/// direction does not match m_bUpIsClockwise: moving up with it false, or moving down with it true.
/// </summary>
public class ElevatorWheelSpinner : Rotator
{
    public bool m_bUpIsClockwise = false;

    public LiftController m_cLiftControllerControlling = null;


    public override void Update()
    {
        if (m_cLiftControllerControlling != null && m_cLiftControllerControlling.Moving)
        {
            float fReversedRotationMultiplier = m_fRotationMultiplier;
            if (m_cLiftControllerControlling.m_bMovingUp && !m_bUpIsClockwise || !m_cLiftControllerControlling.m_bMovingUp && m_bUpIsClockwise)
            {
                fReversedRotationMultiplier *= -1;
            }

            DoRotation(fReversedRotationMultiplier);
        }
    }
}

/*
 * Every frame, and whenever the lift asks, tells Abe whether he stands inside this object's OOBB,
 * passing the parent transform as the lift in range.
 */
using System;
using UnityEngine;

public class CargoElevatorButtonTrigger : MonoBehaviour
{
    private OOBB m_cOOBB;

    private void Start()
    {
        this.m_cOOBB = base.GetComponent<OOBB>();
    }

    private void Update()
    {
        this.CheckAbeInRange();
    }

    public void CheckAbeInRange()
    {
        if (this.m_cOOBB.Contains(App.abe.Position))
        {
            App.abe.CargoElevatorInRange(base.transform.parent);
        }
        else
        {
            App.abe.CargoElevatorOutRange();
        }
    }
}

/*
 * Returns vertical displacement under constant acceleration, v0·t + ½·g·t², as a Y-only vector.
 * For example, v0 = 5, t = 1 and g = -9.8 give 0.1. One overload reads GameSettings.gravity; the
 * other takes gravity as a parameter.
 */
using UnityEngine;

public static class PhysicsUtilities
{
	public static Vector3 CalculateGravityPosition(float fInitialYVelocity, float fFreefallTime)
    {
        float fHeight = (fInitialYVelocity * fFreefallTime) + (0.5f * (GameSettings.gravity * (fFreefallTime * fFreefallTime)));

        return new Vector3(0.0f, fHeight, 0.0f);
    }

    public static Vector3 CalculateGravityPosition(float fInitialYVelocity, float fFreefallTime, float fGravity)
    {
        float fHeight = (fInitialYVelocity * fFreefallTime) + (0.5f * (fGravity * (fFreefallTime * fFreefallTime)));

        return new Vector3(0.0f, fHeight, 0.0f);
    }
}

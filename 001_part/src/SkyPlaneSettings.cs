/*
 * Holds inspector-set altitude, cloud height and colours for a sky plane; it has no behaviour of
 * its own.
 */
using UnityEngine;

public class SkyPlaneSettings : MonoBehaviour
{
    public float m_fAltitude;
    public float m_fCloudHeight;

    public Color m_cZenithColor  = Color.white;
    public Color m_cHorizonColor = Color.white;
    public Color m_cCloudColor   = Color.white;
}

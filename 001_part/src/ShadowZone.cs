/*
 * Marks characters as being in shadow while their centre point lies inside this object's box
 * collider, checking every character on a repeating coroutine instead of using trigger callbacks.
 * A character belongs to at most one zone at a time. A zone claims a character only when it is not
 * already in shadow, and only the owning zone releases it, so overlapping zones do not fight over
 * the flag.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ShadowZone : MonoBehaviour
{
    #region Variables

    #region Public

    public BezierSplineGOController m_cShadowZoneController;

    #endregion

    #region Private

    private Bounds m_bounds;

    private float m_fRadius;

    #endregion

    #endregion

    #region Functions

    #region Private

    private void Start()
    {
        m_cShadowZoneController = gameObject.AddComponent<BezierSplineGOController>();
        m_cShadowZoneController.Search( true, new[]
        {
            BezierSplineGO.BezierSplineGOTypes.character
        } );
        // Bounds are cached once, so moving or resizing the collider after Start does not change
        // the zone.
        m_bounds = collider.bounds;
        // Half-diagonal gives a cheap sphere test that rules characters out before the exact
        // bounds check.
        m_fRadius = m_bounds.extents.magnitude;
        StartCoroutine( UpdateZones() );
    }

    private System.Collections.IEnumerator UpdateZones()
    {
        for( ;; )
        {
            var centre = m_bounds.center;
            for( var nCharacter = 0; nCharacter < Character.m_lstCharacter.Count; ++nCharacter )
            {
                var cCharacter = Character.m_lstCharacter[ nCharacter ];
                if( cCharacter.IsActiveInGameplay() && cCharacter.FastProximityTest( centre, m_fRadius ) &&
                    m_bounds.Contains( cCharacter.CentrePoint ) )
                {
                    if( !cCharacter.InShadow && cCharacter.m_cShadowZone != this )
                    {
                        cCharacter.InShadow = true;
                        cCharacter.m_cShadowZone = this;
                    }
                }
                else if( cCharacter.InShadow && cCharacter.m_cShadowZone == this )
                {
                    cCharacter.InShadow = false;
                    cCharacter.m_cShadowZone = null;
                }
            }

            // The next pass runs 0.2 to 0.3 seconds later, so entering or leaving can take that
            // long to register.
            yield return new WaitForSeconds( Random.Range( 0.2f, 0.3f ) );
        }
    }

    #endregion

    #endregion
} //ShadowZone

/*
 * Marks volumes where characters can take cover. Each zone adds itself to a static list in Awake
 * and removes itself in OnDestroy, so other code can walk all live zones. ProcessCover checks
 * whether a character's centre point lies in the zone's OOBB and whether the zone type allows
 * cover for that character. On success it marks the character as in cover with this zone;
 * otherwise it returns false and leaves the character unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CoverZone : MonoBehaviour
{
    //***********************************************************************************************************
    //																ENUMS
    //***********************************************************************************************************

    //-------------------------------------------------- Types --------------------------------------------------
    public enum Types
    {
        /// <summary>
        /// Full cover applies to any character inside the bounds.
        /// </summary>
        Full,
        /// <summary>
        /// Half cover applies only to a crouching Abe or a Depressed MudokonSlave.
        /// </summary>
        Half
    }

    //***********************************************************************************************************
    //                                                      MEMBERS
    //***********************************************************************************************************

    [SerializeField]
    private Types m_eType;

    public Collider m_cCoverCollider = null;

    /// <summary>
    /// Oriented bounds from the same GameObject, used for the containment test. ProcessCover needs
    /// it to be present.
    /// </summary>
    private OOBB m_cCoverBounds = null;

    /// <summary>
    /// Registry of live zones with room for 32 before it grows; entries are added in Awake and
    /// removed in OnDestroy.
    /// </summary>
    public static List<CoverZone> m_lstCoverZones = new List<CoverZone>( 32 );

    //***********************************************************************************************************
    //																EVENT HANDLING
    //***********************************************************************************************************


    //-------------------------------------------------- Awake --------------------------------------------------
    private void Awake()
    {
        m_lstCoverZones.Add( this );

        m_cCoverBounds = GetComponent<OOBB>();
    }

    //------------------------------------------------- OnDestroy -------------------------------------------------
    private void OnDestroy()
    {
        m_lstCoverZones.Remove( this );
    }

    //***********************************************************************************************************
    //                                                      INTERFACE
    //***********************************************************************************************************
    //																INTERFACES

    //-------------------------------------------------- Type --------------------------------------------------
    public Types Type
    {
        get { return m_eType; }
        set { m_eType = value; }
    }

    //*****************************************************************************************************************
    //																PUBLIC METHODS
    //*****************************************************************************************************************

    //-------------------------------------------------- ProcessCover --------------------------------------------------
    public bool ProcessCover( Character cCharacter )
    {
        // The test uses the character's centre point only, not its whole body.
        if ( m_cCoverBounds.Contains( cCharacter.CentrePoint ) )
        {
            switch ( Type )
            {
                case Types.Full:
                {
                    // The character's InCover flag and zone reference are set together on each
                    // success path.
                    cCharacter.InCover = true;
                    cCharacter.m_cCoverZone = this;
                    return true;
                }
                case Types.Half:
                {
                    // The crouching flag is read from App.abe, not from cCharacter.
                    if ( cCharacter is Abe )
                    {
                        if ( App.abe.m_bCrouching == true )
                        {
                            cCharacter.InCover = true;
                            cCharacter.m_cCoverZone = this;
                            return true;
                        }
                    }
                    else if ( cCharacter is MudokonSlave )
                    {
                        // Only a Depressed brain counts as taking half cover.
                        MudokonSlave.MudokonSlaveBrain eBrain = cCharacter.GetComponent<MudokonSlave>().Brain;
                        if ( eBrain == MudokonSlave.MudokonSlaveBrain.Depressed )
                        {
                            cCharacter.InCover = true;
                            cCharacter.m_cCoverZone = this;
                            return true;
                        }
                    }
                }
                // A Half zone that fails its checks falls through to false.
                break;
            }
        }

        // On failure InCover is not cleared here; the caller keeps whatever was set before.
        return false;
    }
}

/*
 * Holds the physics layer numbers the game uses in one place. Each layer is exposed twice: as its
 * layer index, for comparing against GameObject.layer, and as a one-bit mask (1 shifted left by
 * the index), for raycasts and other queries. CombinePhysicsMasks ORs several of those masks into
 * one, as PickUp does for its wall, floor and projectile raycast.
 */
using UnityEngine;

public static class PhysicsMasks
{

    /// <summary>
    /// ORs all the given masks together. For example, WallLayerMask (1 &lt;&lt; 15 = 32768) and
    /// FloorLayerMask (1 &lt;&lt; 14 = 16384) give 49152. With no arguments it returns 0, a mask
    /// that matches no layer.
    /// </summary>
    public static int CombinePhysicsMasks(params int[] anPhysicsMasks)
    {
        if (anPhysicsMasks.Length < 1)
        {
            return 0;
        }

        int nCombinedPhysicsMask = anPhysicsMasks[0];

        for (int i = 1; i < anPhysicsMasks.Length; i++)
        {
            nCombinedPhysicsMask |= anPhysicsMasks[i];
        }

        return nCombinedPhysicsMask;
    }

    /// <summary>
    /// These indices must stay in 0..31, because each mask is a 32-bit int shift. They also have to
    /// agree with the layers set up in the project's physics settings.
    /// </summary>
    private const int m_nDefaultLayer = 0;
	private const int m_nClimbLayer = 8;
	private const int m_nJumpPadLayer = 9;
	private const int m_nTriggerLayer = 13;
	private const int m_nFloorLayer = 14;
	private const int m_nWallLayer = 15;
	private const int m_nCharacterLayer = 16;
    private const int m_nPlayerLayer = 17;
    private const int m_nCharacterAttackTrigger = 18;
    private const int m_nProjectileCollision = 27;
    private const int m_nWellFallTrigger = 29;
    private const int m_nPickUp = 31;
	
	public static int DefaultLayer
	{
		get { return m_nDefaultLayer; }
	}
	
	public static int DefaultLayerMask
	{
		// Layer 0 gives a mask of 1.
		get { return 1 << m_nDefaultLayer; }
	}
	
	public static int ClimbLayer
	{
		get { return m_nClimbLayer; }
	}
	
	public static int ClimbLayerMask
	{
		get { return 1 << m_nClimbLayer; }
	}
	
	public static int JumpPadLayer
	{
		get { return m_nJumpPadLayer; }
	}
	
	public static int JumpPadLayerMask
	{
		get { return 1 << m_nJumpPadLayer; }
	}

	public static int TriggerLayer
	{
		get { return m_nTriggerLayer; }
	}
	
	public static int TriggerLayerMask
	{
		get { return 1 << m_nTriggerLayer; }
	}

	public static int FloorLayer
	{
		get { return m_nFloorLayer; }
	}
	
	public static int FloorLayerMask
	{
		get { return 1 << m_nFloorLayer; }
	}

	public static int WallLayer
	{
		get { return m_nWallLayer; }
	}
	
	public static int WallLayerMask
	{
		get { return 1 << m_nWallLayer; }
	}

	public static int CharacterLayer
	{
		get { return m_nCharacterLayer; }
	}
	
	public static int CharacterLayerMask
	{
		get { return 1 << m_nCharacterLayer; }
	}

    public static int PlayerLayer
    {
        get { return m_nPlayerLayer; }
    }

    public static int PlayerLayerMask
    {
        get { return 1 << m_nPlayerLayer; }
    }

    public static int CharacterAttackTriggerLayer
    {
        get { return m_nCharacterAttackTrigger; }
    }

    public static int CharacterAttackTriggerLayerMask
    {
        get { return 1 << m_nCharacterAttackTrigger; }
    }

    public static int ProjectileCollisionLayer
    {
        get { return m_nProjectileCollision; }
    }

    public static int ProjectileCollisionLayerMask
    {
        get { return 1 << m_nProjectileCollision; }
    }

    /// <summary>
    /// Despite the name, this returns the layer index. Its mask is exposed as WellFallTriggerMask.
    /// </summary>
    public static int WellFallTrigger
    {
        get { return m_nWellFallTrigger; }
    }

    public static int WellFallTriggerMask
    {
        get { return 1 << m_nWellFallTrigger; }
    }

    public static int PickUpLayer
    {
        get { return m_nPickUp; }
    }

    public static int PickUpLayerMask
    {
        // 1 << 31 sets the sign bit, so this mask is int.MinValue. It is negative but still a
        // valid single-layer bit pattern.
        get { return 1 << m_nPickUp; }
    }
}

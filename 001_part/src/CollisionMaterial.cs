using UnityEngine;

/// <summary>
/// The surface a floor object is made of; characters walking on it pick their footstep sounds
/// from it.
/// </summary>
public class CollisionMaterial : MonoBehaviour
{
	public enum eMaterialType
	{
		Concrete = 0,
		Metal,
		Metal_grill,
		Rock_cave,
		Rock_desert,
		Rock_forest,
		Sand,
		Wood,
	}

	public eMaterialType m_eMaterialType = eMaterialType.Concrete;

	public eMaterialType MaterialType
	{
		get { return m_eMaterialType; }
	}
}

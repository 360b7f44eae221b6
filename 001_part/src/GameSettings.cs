/*
 * Exposes scene-wide gravity values, prefab references and shaders from one MonoBehaviour through
 * static accessors. Awake stores the component in a static field and OnDestroy clears it. The
 * static getters that go through getInstance therefore work only while that instance is alive;
 * before Awake or after destruction they dereference null and throw. If there are several
 * instances, the last one to run Awake is used, and destroying any of them clears the field.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{
	static private bool forcereset = false;
	private static GameSettings m_instance;

	public float m_Gravity;
	public float m_CharacterGravity;
	public float m_RagdollGravityMultiplier;

	/// <summary>
	/// Read-only view of the public m_GodMode field. The field itself can still be set from the
	/// Inspector or from code.
	/// </summary>
	public bool GodMode {	get { return m_GodMode; } }

	/// <summary>
	/// Static shortcut to the instance value, with the same live-instance requirement as each
	/// getter below.
	/// </summary>
	public static float gravity { get { return getInstance().m_Gravity; } }

	public static float ragdollGravityMultiplier { get { return getInstance().m_RagdollGravityMultiplier; } }

	public Transform m_GrenadePrefab;
	public Transform m_RockPrefab;
	public Transform m_MeatPrefab;
	public Transform m_CoinPrefab;
	public Transform m_beePrefab;
	public Transform m_shrykullPulsePrefab;
	public Transform m_shrykullPrefab;
	public Transform m_spiritRingPulsePrefab;
	public Transform m_sendSpiritRingPrefab;
	public Transform m_receiveSpiritRingPrefab;
	public Transform m_spiritRingShockwavePrefab;
	public Transform m_elumPrefab;
	public GameObject m_chantBirdPrefab;
	public GameObject m_savableChantBirdPrefab;
	public GameObject m_cAbeElumPrefab;
	public GameObject m_cSlogPrefab;
	public GameObject m_cChimeBellSpiritPrefab;
	public GameObject m_cShrykullPortalBirdPrefab;
	public float m_fDistanceToFallForVibration = 1f;

	public static Transform grenadePrefab { get{ return getInstance().m_GrenadePrefab; } }
	public static Transform rockPrefab { get{ return getInstance().m_RockPrefab; } }
	public static Transform meatPrefab { get{ return getInstance().m_MeatPrefab; } }
	public static Transform coinPrefab { get{ return getInstance().m_CoinPrefab; } }
	public static Transform beePrefab { get{ return getInstance().m_beePrefab; } }
	public static Transform shrykullPulsePrefab { get{ return getInstance().m_shrykullPulsePrefab; } }
	public static Transform shrykullPrefab { get{ return getInstance().m_shrykullPrefab; } }
	public static Transform spiritRingPulsePrefab { get{ return getInstance().m_spiritRingPulsePrefab; } }
	public static Transform sendSpiritRingPrefab { get{ return getInstance().m_sendSpiritRingPrefab; } }
	public static Transform receiveSpiritRingPrefab { get{ return getInstance().m_receiveSpiritRingPrefab; } }
	public static Transform spiritRingShockwavePrefab { get{ return getInstance().m_spiritRingShockwavePrefab; } }
	public static Transform elumPrefab { get{ return getInstance().m_elumPrefab; } }
	public static GameObject chantBirdPrefab { get { return getInstance().m_chantBirdPrefab; } }
	public static GameObject savableChantBirdPrefab { get { return getInstance().m_savableChantBirdPrefab; } }
	public static GameObject abeElumPrefab { get { return getInstance().m_cAbeElumPrefab; } }
	public static GameObject slogPrefab { get { return getInstance().m_cSlogPrefab; } }
	public static GameObject chimeBellSpiritPrefab { get { return getInstance().m_cChimeBellSpiritPrefab; } }
	public static GameObject shrykullPortalBirdPrefab { get { return getInstance().m_cShrykullPortalBirdPrefab; } }
	/// <summary>
	/// Reads the constant directly, so unlike the other static getters it works without a live
	/// instance.
	/// </summary>
	public static float DistanceBetweenFloors { get { return m_fDistanceBetweenFloors; } }

	public Shader vignetteShader;
	public Shader separableBlurShader;
	public Shader chromAberrationShader;
	/// <summary>
	/// The god mode flag that tells us  whether we are using objects that are marked as god mode only
	/// </summary>
	public bool m_GodMode = false;

	public static GameSettings getInstance()
	{
		return m_instance;
	}
	
	/// <summary>
	/// Being const, it is fixed at compile time and is not shown in the Inspector.
	/// </summary>
	private const float m_fDistanceBetweenFloors = 3.5f;

	void Awake()
	{
		// Last writer wins; there is no guard against a second instance.
		m_instance = this;
	}

	void OnDestroy()
	{
		// Clears the field unconditionally, even if another instance had replaced it in the
		// meantime.
		m_instance = null;
	}
}

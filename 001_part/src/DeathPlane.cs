using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bottomless-pit volume: kills every character whose bounds meet it, with the DeathPlane damage
/// type. Falling meat and rocks look the live planes up in m_lstDeathPlanes.
/// </summary>
public class DeathPlane : DamageTrigger
{
	public static List<DeathPlane> m_lstDeathPlanes = new List<DeathPlane>();

	public override void Awake()
	{
		base.Awake();
		m_lstDeathPlanes.Add(this);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		m_lstDeathPlanes.Remove(this);
	}

	public override void Start()
	{
		base.Start();
		m_cTakeDamageMessage = new TakeDamageMessage(TakeDamageMessage.Types.DeathPlane, 100, 0.0f, transform);
	}
}

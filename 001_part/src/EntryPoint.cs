using UnityEngine;

/// <summary>
/// A level's spawn point. App.InitLevel finds the one whose Id matches the requested entry and
/// places Abe there, through the Door, SidewaysDoor, Portal or CargoElevator on the same object if
/// there is one.
/// </summary>
public class EntryPoint : MonoBehaviour
{
	/// <summary>
	/// Stored as a byte in ScriptedEvent data, so the order is fixed.
	/// </summary>
	public enum IdName
	{
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Invalid
	}

	[SerializeField]
	private IdName m_eId = IdName.A;
	public IdName Id
	{
		get { return m_eId; }
		set { m_eId = value; }
	}

	public bool m_bResetLevelOnEntry = false;
	public bool m_bGroundOnEntry = false;

	/// <summary>
	/// Fires EntryPointEnter on this object's ScriptedEvent, and tells the level's SubLevelManager
	/// which entry was used before its sections are chosen at the end of the frame.
	/// </summary>
	public void EntryPointEnter()
	{
		ScriptedEvent cScriptedEvent = GetComponent<ScriptedEvent>();
		if (cScriptedEvent != null)
		{
			cScriptedEvent.Input(ScriptedEvent.ScriptedEventMethod.EntryPointEnter, ScriptedEvent.ScriptedEventMask.Abe);
		}

		SubLevelManager cSubLevelManager = Object.FindObjectOfType(typeof(SubLevelManager)) as SubLevelManager;
		if (cSubLevelManager != null)
		{
			cSubLevelManager.m_initialEntryPoint = m_eId;
		}
	}
}

using UnityEngine;

public class OpenDoorOnLock : MonoBehaviour {
	
	public int mLock;
	
	
	/// <summary>
	/// Calls DoorOpen every frame once the lock is set. DoorOpen ignores the call while the door is
	/// locked or already open.
	/// </summary>
	private void LateUpdate () {
		// Open the door once its lock has been hit.
		if( App.getInstance().m_lstZulag3Lock[mLock])
		{
			GetComponent<Door>().DoorOpen();
		}
	}
}

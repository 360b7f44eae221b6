/*
 * Each frame, tells App.abe this stone's parent is in range while abe's position is inside the
 * OOBB, and signals out of range only if this parent is abe's current stone.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Mechanical/DirectoryStoryStone/DirectoryStoryStone Trigger")]
public class DirectoryStoryStoneTrigger : MonoBehaviour
{
	private OOBB m_cOOBB;
	
	void Start()
	{
		m_cOOBB = GetComponent<OOBB>();
	}

	void Update()
	{
		CheckAbeInRange();
	}

	public void CheckAbeInRange()
	{
		if(m_cOOBB.Contains(App.abe.Position))
			App.abe.DirectoryStoryStoneInRange(transform.parent);
		else if(App.abe.DirectoryStone == transform.parent)
			App.abe.DirectoryStoryStoneOutRange();
	}
}

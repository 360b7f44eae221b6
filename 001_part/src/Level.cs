/*
 * Holds serialized level data. Each SubLevel records an id, a file name, unlocked, hidden and
 * dirty flags, and a game object. A Level component keeps its own file name and its list of
 * sublevels.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class SubLevel
{
	public SubLevel(string id, string fname)
	{
		m_id = id;
		m_fname = fname;
		m_unlocked = false;
		m_dirty = false;
		m_hidden = false;
	}
	
	[SerializeField] public bool m_unlocked;
	[SerializeField] public bool m_hidden;
	[SerializeField] public bool m_dirty;
	[SerializeField] public string m_id;
	[SerializeField] public string m_fname;
	[SerializeField] public GameObject m_gameobj;
}

[System.Serializable]
public class Level : MonoBehaviour
{
	[SerializeField] public string m_fname;
	[SerializeField] public List<SubLevel> m_sublevels;
	[SerializeField] public bool m_dirty = true; //first virgin level load . . .
}

using UnityEngine;

/* This is simply a class that defines the data to save in the scene. */

public class SceneSave
{
	/// <summary>
	/// Scene name saved together with its snapshot so the snapshot can be matched to its scene.
	/// </summary>
	public string m_sceneName;
	public SaveLoad.gameSnapshot m_savedata = new SaveLoad.gameSnapshot();

	public SceneSave()
	{ }

	/// <summary>
	/// Copies the states one by one with Clone, so changes to the copy's list do not alter the
	/// source list.
	/// </summary>
	public SceneSave(SceneSave state)
	{
		m_sceneName = state.m_sceneName;

		for (int i = 0; i < state.m_savedata.m_lstStates.Count; i++)
		{
			m_savedata.m_lstStates.Add(state.m_savedata.m_lstStates[i].Clone());
		}
	}

    public void SaveSceneName()
    {
        m_sceneName = App.GetLevelNameWithoutReturn(Application.loadedLevelName);
    }

    /// <summary>
    /// Name is written before the snapshot; reading relies on the same order.
    /// </summary>
    public void IO()
    {
        IOStream.IO(ref m_sceneName);
        App.SaveLoadSystem.IOGameSnapshot(ref m_savedata);
    }
}

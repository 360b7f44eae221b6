/*
 * Holds a serializable table of float lists keyed by difficulty level and returns the list for
 * App's current level. Entries come from the params constructor or from the serialized list, and
 * GetDifficultyValue scans them in order on each call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DifficultyValuesListFloat
{
	[Serializable]
	public class DifficultyDataListFloat
	{
		public App.DifficultyLevel		m_eDifficultyLevel;
		public List<float> 				m_lstDifficultyValue;

		public DifficultyDataListFloat(App.DifficultyLevel eDifficultyLevel, List<float> lstDifficultyValue)
		{
			m_eDifficultyLevel = eDifficultyLevel;
			// Stores the caller's list reference, so later changes to that list show up in this
			// entry.
			m_lstDifficultyValue = lstDifficultyValue;
		}
	};

	public List<DifficultyDataListFloat> m_lstDifficultyValues;

	public DifficultyValuesListFloat(params DifficultyDataListFloat[] acDifficultyData)
	{
		m_lstDifficultyValues = new List<DifficultyDataListFloat>(acDifficultyData.Length);

		for(int i = 0; i < acDifficultyData.Length; i++)
		{
			m_lstDifficultyValues.Add(acDifficultyData[i]);
		}
	}

	/// <summary>
	/// Returns the stored list itself, so a caller that edits it changes the table. The first
	/// matching level wins.
	/// </summary>
	public List<float> GetDifficultyValue()
	{
		for(int i = 0 ; i < m_lstDifficultyValues.Count ; i++)
		{
			if(m_lstDifficultyValues[i].m_eDifficultyLevel == App.getInstance().m_eDifficultyLevel)
			{
				return m_lstDifficultyValues[i].m_lstDifficultyValue;
			}
		}

		// An empty table or an unmatched level yields null, which callers must check before use.
		return null;
	}
}

/*
 * Holds a serializable table of int values keyed by difficulty level and returns the value for
 * App's current level. Entries come from the params constructor or from the serialized list, and
 * GetDifficultyValue scans them in order on each call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DifficultyValuesInt
{
	[Serializable]
	public class DifficultyDataInt
	{
		public App.DifficultyLevel  m_eDifficultyLevel;
		public int 					m_nDifficultyValue;

		public DifficultyDataInt(App.DifficultyLevel eDifficultyLevel, int nDifficultyValue)
		{
			m_eDifficultyLevel = eDifficultyLevel;
			m_nDifficultyValue = nDifficultyValue;
		}
	};

	public List<DifficultyDataInt> m_lstDifficultyValues;

	public DifficultyValuesInt(params DifficultyDataInt[] acDifficultyData)
	{
		m_lstDifficultyValues = new List<DifficultyDataInt>(acDifficultyData.Length);

		for(int i = 0; i < acDifficultyData.Length; i++)
		{
			m_lstDifficultyValues.Add(acDifficultyData[i]);
		}
	}

	/// <summary>
	/// Returns the first entry whose level matches, so any later duplicate for the same level is
	/// ignored.
	/// </summary>
	public int GetDifficultyValue()
	{
		for(int i = 0 ; i < m_lstDifficultyValues.Count ; i++)
		{
			if(m_lstDifficultyValues[i].m_eDifficultyLevel == App.getInstance().m_eDifficultyLevel)
			{
				return m_lstDifficultyValues[i].m_nDifficultyValue;
			}
		}

		// An empty list or a level with no entry yields 0.
		return 0;
	}
}

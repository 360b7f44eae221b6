/*
 * Holds a serializable table of bool values keyed by difficulty level and returns the value for
 * App's current level. Entries come from the params constructor or from the serialized list, and
 * GetDifficultyValue scans them in order on each call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DifficultyValuesBool
{
	[Serializable]
	public class DifficultyDataBool
	{
		public App.DifficultyLevel  m_eDifficultyLevel;
		public bool 				m_bDifficultyValue;

		public DifficultyDataBool(App.DifficultyLevel eDifficultyLevel, bool bDifficultyValue)
		{
			m_eDifficultyLevel = eDifficultyLevel;
			m_bDifficultyValue = bDifficultyValue;
		}
	};

	public List<DifficultyDataBool> m_lstDifficultyValues;

	public DifficultyValuesBool(params DifficultyDataBool[] acDifficultyData)
	{
		m_lstDifficultyValues = new List<DifficultyDataBool>(acDifficultyData.Length);

		for(int i = 0; i < acDifficultyData.Length; i++)
		{
			m_lstDifficultyValues.Add(acDifficultyData[i]);
		}
	}

	/// <summary>
	/// Returns the first entry whose level matches, so any later duplicate for the same level is
	/// ignored.
	/// </summary>
	public bool GetDifficultyValue()
	{
		for(int i = 0 ; i < m_lstDifficultyValues.Count ; i++)
		{
			if(m_lstDifficultyValues[i].m_eDifficultyLevel == App.getInstance().m_eDifficultyLevel)
			{
				return m_lstDifficultyValues[i].m_bDifficultyValue;
			}
		}

		// An empty list or a level with no entry yields false.
		return false;
	}
}

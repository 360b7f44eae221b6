/*
 * Holds a serializable table of float values keyed by difficulty level and returns the value for
 * App's current level. Entries come from the params constructor or from the serialized list, and
 * GetDifficultyValue scans them in order on each call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DifficultyValuesFloat
{
	[Serializable]
	public class DifficultyDataFloat
	{
		public App.DifficultyLevel  m_eDifficultyLevel;
		public float 				m_fDifficultyValue;

		public DifficultyDataFloat(App.DifficultyLevel eDifficultyLevel, float fDifficultyValue)
		{
			m_eDifficultyLevel = eDifficultyLevel;
			m_fDifficultyValue = fDifficultyValue;
		}
	};

	public List<DifficultyDataFloat> m_lstDifficultyValues;

	public DifficultyValuesFloat(params DifficultyDataFloat[] acDifficultyData)
	{
		m_lstDifficultyValues = new List<DifficultyDataFloat>(acDifficultyData.Length);

		for(int i = 0; i < acDifficultyData.Length; i++)
		{
			m_lstDifficultyValues.Add(acDifficultyData[i]);
		}
	}

	/// <summary>
	/// Returns the first entry whose level matches, so any later duplicate for the same level is
	/// ignored.
	/// </summary>
	public float GetDifficultyValue()
	{
		for(int i = 0 ; i < m_lstDifficultyValues.Count ; i++)
		{
			if(m_lstDifficultyValues[i].m_eDifficultyLevel == App.getInstance().m_eDifficultyLevel)
			{
				return m_lstDifficultyValues[i].m_fDifficultyValue;
			}
		}

		// An empty list or a level with no entry yields 0.
		return 0.0f;
	}
}

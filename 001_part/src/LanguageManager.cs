using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's text table. LoadLanguageFile reads 001_part/Languages/&lt;Language&gt;.txt, one
/// "key=text" a line; GetText gives the text of a key, or "BAD KEY" when the table has none, which
/// the callers test for.
/// </summary>
public static class LanguageManager
{
	private const string m_strBadKey = "BAD KEY";

	private static Language m_eCurrentLanguage = Language.English;
	private static Dictionary<string, string> m_dictText = new Dictionary<string, string>();

	public static Language CurrentLanguage
	{
		get { return m_eCurrentLanguage; }
	}

	public static void LoadLanguageFile(Language eLanguage)
	{
		m_eCurrentLanguage = eLanguage;
		m_dictText.Clear();

		string strPath = FindLanguageFile(eLanguage);
		if (strPath == null)
		{
			Debug.LogWarning("No language file for " + eLanguage);
			return;
		}

		foreach (string strLine in File.ReadAllLines(strPath))
		{
			int nSplit = strLine.IndexOf('=');
			if (nSplit > 0)
			{
				m_dictText[strLine.Substring(0, nSplit)] = strLine.Substring(nSplit + 1);
			}
		}
	}

	public static string GetText(string strKey)
	{
		string strText;
		if (strKey != null && m_dictText.TryGetValue(strKey, out strText))
		{
			return strText;
		}
		return m_strBadKey;
	}

	/// <summary>
	/// The files ship beside the code in 001_part/Languages; they are looked for upwards from the
	/// program's folder, then from the working folder.
	/// </summary>
	private static string FindLanguageFile(Language eLanguage)
	{
		string strFile = Path.Combine("001_part", "Languages", eLanguage.ToString() + ".txt");
		string[] astrStarts = new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() };
		for (int i = 0; i < astrStarts.Length; i++)
		{
			for (DirectoryInfo cDir = new DirectoryInfo(astrStarts[i]); cDir != null; cDir = cDir.Parent)
			{
				string strPath = Path.Combine(cDir.FullName, strFile);
				if (File.Exists(strPath))
				{
					return strPath;
				}
			}
		}
		return null;
	}
}

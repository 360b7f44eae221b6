/*
 * Static helpers that turn simple values to and from text. They read key=value lines from a file,
 * parse vectors and colours in the shape their ToString output takes, split and join lists, and
 * format seconds as clock strings. They also show a localised dialog on Android through JNI. The
 * parse helpers use the .NET Parse methods, so malformed text throws instead of giving a default.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.IO;

public static class Utilities
{
	/// <summary>
	/// Returns the value on the first line whose text before the first '=' equals sKey exactly, so
	/// "speed=4" gives "4". A matching key with an empty or missing value returns null at once,
	/// without scanning further. Text after a second '=' is not returned.
	/// </summary>
	public static string ParseKey(string strFilePath, string sKey)
	{
		using (StreamReader sr = new StreamReader(strFilePath))
		{
			string line;
			while ((line = sr.ReadLine()) != null)
			{
				string[] strPair = line.Split('=');
				if (strPair[0] == sKey)
				{
					if (strPair.Length > 1 && strPair[1] != string.Empty)
					{
						return strPair[1];
					}
					else
					{
						return null;
					}
				}
			}
		}
		
		return null;
	}
	
	public static Vector3 StringToVector3(string strVector)
	{
		// Drops the first and last characters, expecting the form "(x, y, z)": "(1.0, 2.0, 3.0)"
		// becomes "1.0, 2.0, 3.0", and float.Parse accepts the leading spaces.
		string strTrimmed = strVector.Substring(1, strVector.Length - 2);
		string[] strSplit = strTrimmed.Split(',');
		
		float fX = float.Parse(strSplit[0]);
		float fY = float.Parse(strSplit[1]);
		float fZ = float.Parse(strSplit[2]);
		
		Vector3 vec = new Vector3(fX, fY, fZ);
		
		return vec;
	}
	
	public static List<Vector3> StringToListVector3(string strString, char chSeperator)
	{
		List<Vector3> lstVec = new List<Vector3>();
		
		if (strString == null)
		{
			return lstVec;
		}
		
		// chSeperator must not be ',', because every vector contains commas of its own.
		string[] strVectors = strString.Split(chSeperator);
		
		for (int i = 0; i < strVectors.Length; i++)
		{
			lstVec.Add(StringToVector3(strVectors[i]));
		}
		
		return lstVec;
	}
	
	public static List<string> StringToListString(string strString, char chSeperator)
	{
		List<string> lstStrings = new List<string>();
		
		if (strString == null)
		{
			return lstStrings;
		}
		
		string[] strStrings = strString.Split(chSeperator);
		
		for (int i = 0; i < strStrings.Length; i++)
		{
			lstStrings.Add(strStrings[i]);
		}
		
		return lstStrings;
	}
	
	public static string ListStringToString(List<string> lststrStrings, char chSeperator)
	{
		// An empty list gives null, not an empty string, and StringToListString turns null back
		// into an empty list. ["a","b"] with ';' gives "a;b".
		if (lststrStrings.Count == 0)
		{
			return null;
		}
		
		string strString = string.Empty;
		
		for (int i = 0; i < lststrStrings.Count - 1; i++)
		{
			strString = strString + lststrStrings[i] + chSeperator;
		}
		
		strString = strString + lststrStrings[lststrStrings.Count - 1];
		
		return strString;
	}
	
	public static List<Color> StringToListColor(string strColors, char chSeperator)
	{
		List<Color> lstCol = new List<Color>();
		
		if (strColors == null)
		{
			return lstCol;
		}
		
		string[] strSplit = strColors.Split(chSeperator);
		
		for (int i = 0; i < strSplit.Length; i++)
		{
			// Unity writes colours as "RGBA(r, g, b, a)", and this drops the five-character
			// "RGBA(" prefix and the closing ")".
			string strTrimmed = strSplit[i].Substring(5, strSplit[i].Length - 6);
			string[] strRGBA = strTrimmed.Split(',');
			
			float fR = float.Parse(strRGBA[0]);
			float fG = float.Parse(strRGBA[1]);
			float fB = float.Parse(strRGBA[2]);
			float fA = float.Parse(strRGBA[3]);
			
			Color col = new Color(fR, fG, fB, fA);
			lstCol.Add(col);
		}
		
		return lstCol;
	}
	
	public static string ListColorToString(List<Color> lstColors, char chSeperator)
	{
		if (lstColors.Count == 0)
		{
			return null;
		}
		
		string strString = string.Empty;
		
		for (int i = 0; i < lstColors.Count - 1; i++)
		{
			strString = strString + lstColors[i].ToString() + chSeperator;
		}
		
		// Produces the comma-separated RGBA form that StringToListColor parses back, so
		// chSeperator must again not be ','.
		strString = strString + lstColors[lstColors.Count - 1];
		
		return strString;
	}
	
	public static float StringToFloat(string strString)
	{
		float value = float.Parse(strString);
		
		return value;
	}
	
	public static string FloatToString(float fFloat)
	{
		return fFloat.ToString();
	}
	
	/// <summary>
	/// "True" and "False" are what bool.Parse accepts, so StringToBool round-trips this output.
	/// </summary>
	public static string BoolToString(bool bBool)
	{
        if(bBool)
        {
            return bool.TrueString;
        }
        else
        {
            return bool.FalseString;
        }
	}
	
	public static bool StringToBool(string strString)
	{
        return bool.Parse(strString);
	}
	
	public static string IntToString(int nInt)
	{
		return nInt.ToString();
	}
	
	public static int StringToInt(string strString)
	{
		return int.Parse(strString);
	}
	
	public static bool AnyTrue(params bool [] bInputs)
	{
		foreach (bool bTest in bInputs)
		{
            if(bTest)
            {
				return true;
            }
		}
		
		return false;
	}
	
	/// <summary>
	/// Any non-zero value counts, NaN included, because NaN != 0 is true. An empty call returns
	/// false.
	/// </summary>
	public static bool AnyTrue(params float[] fInputs)
	{
		foreach(float fTest in fInputs)
		{
            if(fTest != 0)
            {
				return true;
            }
		}
		
		return false;
	}
	
	public static string FloatToHHMM(float fTime)
	{
		// The cast truncates toward zero, so 3725.9 becomes 3725 s, which is 1 hour and 62 - 60 =
		// 2 minutes, giving "01:02". Leftover seconds are dropped, not rounded.
		int nSecs = (int)fTime;
		int nHours = nSecs / 60 / 60;
		int nMins = (nSecs / 60) - (nHours * 60);
		
		return nHours.ToString("00") + ":" + nMins.ToString("00");
	}
	
	public static string FloatToHHMMSS(float fTime)
	{
		int nSecs = (int)fTime;
		int nHours = nSecs / 60 / 60;
		int nMins = (nSecs / 60) - (nHours * 60);
		// Continuing 3725 s: 3725 - 120 - 3600 = 5, giving "01:02:05".
		int nSeconds = nSecs - (nMins * 60) - (nHours * 60 * 60);
		
		return nHours.ToString("00") + ":" + nMins.ToString("00") + ":" + nSeconds.ToString("00");
	}
	
	private static string SafeGetText(string id)
	{
		// Null ids skip the lookup, so optional buttons stay null and later become null Java
		// references.
		return id != null ? LanguageManager.GetText(id) : null;
	}
	
	public static void ShowSystemDialog(GameObject target, string method, string titleID, string messageID, string button0ID, int cancelButton = 0, string button1ID = null, string button2ID = null)
	{
		string title    = SafeGetText(titleID);
		string message  = SafeGetText(messageID);
		string button0  = SafeGetText(button0ID);
		string button1  = SafeGetText(button1ID);
		string button2  = SafeGetText(button2ID);
		
		// This works only on Android: it finds the activity class and its static showDialog, whose
		// signature takes five strings, an int, then two strings.
		IntPtr factoryClass    = AndroidJNI.FindClass("com/qualezo/NNT/UnityPlayerNativeActivity");
		
		IntPtr showDialog      = AndroidJNI.GetStaticMethodID(factoryClass, "showDialog", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;ILjava/lang/String;Ljava/lang/String;)V");
		
		// Each null argument is passed as IntPtr.Zero, a Java null, and no local string is created
		// for it.
		IntPtr gameObj = target != null ? AndroidJNI.NewStringUTF(target.name) : IntPtr.Zero;
		IntPtr methodGot = method != null ? AndroidJNI.NewStringUTF(method) : IntPtr.Zero;
		IntPtr titleGot  = title  != null ? AndroidJNI.NewStringUTF(title)  : IntPtr.Zero;
		IntPtr messageGot = message != null ? AndroidJNI.NewStringUTF(message) : IntPtr.Zero;
		IntPtr button0Got  = button0  != null ? AndroidJNI.NewStringUTF(button0)  : IntPtr.Zero;
		IntPtr button1Got  = button1  != null ? AndroidJNI.NewStringUTF(button1)  : IntPtr.Zero;
		IntPtr button2Got  = button2  != null ? AndroidJNI.NewStringUTF(button2)  : IntPtr.Zero;
		
		jvalue[] parms = new jvalue[8];
		parms[0].l = gameObj;
		parms[1].l = methodGot;
		parms[2].l = titleGot;
		parms[3].l = messageGot;
		parms[4].l = button0Got;
		parms[5].i = cancelButton;
		parms[6].l = button1Got;
		parms[7].l = button2Got;
		AndroidJNI.CallStaticVoidMethod(factoryClass, showDialog, parms);
		
		// Local references made above are freed after the call, skipping the zero ones, and the
		// class reference is freed last.
		if (button2Got    != IntPtr.Zero) AndroidJNI.DeleteLocalRef(button2Got);
		if (button1Got    != IntPtr.Zero) AndroidJNI.DeleteLocalRef(button1Got);
		if (button0Got    != IntPtr.Zero) AndroidJNI.DeleteLocalRef(button0Got);
		if (messageGot != IntPtr.Zero) AndroidJNI.DeleteLocalRef(messageGot);
		if (titleGot   != IntPtr.Zero) AndroidJNI.DeleteLocalRef(titleGot);
		if (methodGot  != IntPtr.Zero) AndroidJNI.DeleteLocalRef(methodGot);
		if (gameObj    != IntPtr.Zero) AndroidJNI.DeleteLocalRef(gameObj);
		AndroidJNI.DeleteLocalRef(factoryClass);
	}
	public static void ShowReviewDialog()
	{
	}
}

using UnityEngine;

/// <summary>
/// Build-wide switches of the studio's code.
/// </summary>
public static class JAW
{
	/// <summary>
	/// True in development builds; turns on debug aids such as the FPS counter.
	/// </summary>
	public static bool isDebugBuild
	{
		get { return Debug.isDebugBuild; }
	}
}

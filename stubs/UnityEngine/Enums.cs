// Stand-in for the small Unity 4 enums of the core API (values as Unity numbers them).
using System;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public enum Space
	{
		World = 0,
		Self = 1
	}

	[Flags]
	public enum HideFlags
	{
		DontSave = 4,
		HideAndDontSave = 13
	}

	public enum ThreadPriority
	{
		BelowNormal = 1,
		Normal = 2,
	}

	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		WindowsWebPlayer = 5,
		WindowsEditor = 7
	}

	public enum SystemLanguage
	{
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Polish = 27,
		Portuguese = 28,
		Russian = 30,
		Spanish = 34,
		Turkish = 37
	}
}

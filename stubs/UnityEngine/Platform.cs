// Stand-in for Unity 4's platform services: SystemInfo (a plain desktop machine), AndroidJNI's jvalue (AndroidJNI.cs has the calls) and the legacy Network API (never connected).
using System;

namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static bool supportsImageEffects { get { return true; } }
	}

	public struct jvalue
	{
		public int i;
		public IntPtr l;
	}


	public enum NetworkPeerType
	{
		Disconnected = 0,
	}

	public enum NetworkDisconnection
	{
	}

	public enum NetworkConnectionError
	{
	}

	public struct NetworkPlayer
	{
		public string ipAddress { get { return ""; } }
		public int port { get { return 0; } }
	}

	public class Network
	{
		public static bool isClient { get { return false; } }
		public static bool isServer { get { return false; } }
		public static NetworkPeerType peerType { get { return NetworkPeerType.Disconnected; } }
	}
}

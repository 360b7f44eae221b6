// Stand-in for Unity 4's platform services: SystemInfo (a plain desktop machine), AndroidJNI (no Java VM here: calls do nothing and give null handles) and the legacy Network API (never connected).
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

	public class AndroidJNI
	{
		public static IntPtr FindClass(string name) { return IntPtr.Zero; }
		public static IntPtr GetStaticMethodID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
		public static IntPtr NewStringUTF(string bytes) { return IntPtr.Zero; }
		public static void DeleteLocalRef(IntPtr obj) { }
		public static void CallStaticVoidMethod(IntPtr clazz, IntPtr methodID, jvalue[] args) { }
	}

	public enum NetworkPeerType
	{
		Disconnected = 0,
	}

	public enum NetworkDisconnection
	{
		Disconnected = 12,
	}

	public enum NetworkConnectionError
	{
		NoError = 0,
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

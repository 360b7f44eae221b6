// Stand-in for UnityEngine.Resources (Unity 4): there is no asset store here. Load gives what the host or a test registered under the path with Resources.Register (stand-in only), else null.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Resources
	{
		private static Dictionary<string, Object> s_dicAssets = new Dictionary<string, Object>();

		public static void Register(string path, Object asset)
		{
			s_dicAssets[path] = asset;
		}

		public static Object Load(string path)
		{
			Object cAsset;
			if (s_dicAssets.TryGetValue(path, out cAsset) && cAsset != null)
			{
				return cAsset;
			}
			return null;
		}

		// Nothing to unload; the operation is done at once.
		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation cOperation = new AsyncOperation();
			cOperation.isDone = true;
			return cOperation;
		}
	}
}

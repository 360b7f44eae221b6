// Stand-in for UnityEngine.Resources (Unity 4): there is no asset store here, so Load finds nothing.
namespace UnityEngine
{
	public sealed class Resources
	{
		public static Object Load(string path)
		{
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

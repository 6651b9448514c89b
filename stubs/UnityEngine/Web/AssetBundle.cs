// Stand-in for Unity's UnityEngine.AssetBundle and its load requests (engine not rebuilt): no bundle format is read,
// so a load completes at once with no bundle and no asset.
namespace UnityEngine
{
	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public class AssetBundleRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class AssetBundle : Object
	{
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest r = new AssetBundleCreateRequest();
			r.Finish();
			return r;
		}
		public AssetBundleRequest LoadAssetAsync<T>(string name)
		{
			AssetBundleRequest r = new AssetBundleRequest();
			r.Finish();
			return r;
		}
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	// Unity's cache of downloaded asset bundles: nothing is cached here.
	public static class Caching
	{
		public static bool ClearCache() { return true; }
	}
}

// Stand-in for Unity's UnityEngine.AssetBundle and its load requests (engine not rebuilt): no bundle format is read.
// A load completes at once; it gives a bundle only where the start program supplies one (Supply), else none.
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
		/// <summary>Extra of the stand-in: the bundles the start program supplies by file path (their art is not shipped):
		/// the bundle's assets by name, or null where there is no bundle.</summary>
		public static System.Func<string, System.Func<string, Object>> Supply;
		System.Func<string, Object> assets;

		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			AssetBundleCreateRequest r = new AssetBundleCreateRequest();
			System.Func<string, Object> assets = Supply?.Invoke(path);
			if (assets != null) r.assetBundle = new AssetBundle { assets = assets };
			r.Finish();
			return r;
		}
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
		{
			AssetBundleRequest r = new AssetBundleRequest();
			r.asset = this.assets(name) as T;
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

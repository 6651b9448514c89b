// Stand-in for Steamworks.NET (Steamworks): no Steam client runs here. SteamAPI.Init fails, the app is not subscribed (not owned), no workshop
// item is subscribed or installed, stats and screenshots are not taken.
using System.Text;

namespace Steamworks
{
	public struct AppId_t
	{
		public uint m_AppId;
		public AppId_t(uint value) { this.m_AppId = value; }
		public static readonly AppId_t Invalid = new AppId_t(0);
	}

	public struct PublishedFileId_t
	{
		public ulong m_PublishedFileId;
	}

	public struct SteamUGCDetails_t
	{
		public PublishedFileId_t m_nPublishedFileId;
	}

	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	public static class SteamAPI
	{
		// without a Steam client there is nothing to restart through
		public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return false; }
		public static bool Init() { return false; }
		public static void RunCallbacks() { }
		public static void Shutdown() { }
	}

	public static class SteamApps
	{
		public static bool BIsSubscribed() { return false; }
	}

	public static class SteamClient
	{
		/// <summary>
		/// The hook is ignored here and never called, while Steamworks.NET registers it to receive
		/// the Steam client's warning messages.
		/// </summary>
		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction) { }
	}

	public static class SteamUGC
	{
		public static uint GetNumSubscribedItems() { return 0; }
		public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries) { return 0; }
		public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp)
		{
			punSizeOnDisk = 0; pchFolder = null; punTimeStamp = 0;
			return false;
		}
	}

	public static class SteamUserStats
	{
		public static bool SetAchievement(string pchName) { return false; }
		public static bool StoreStats() { return false; }
	}

	public static class SteamScreenshots
	{
		public static void TriggerScreenshot() { }
	}
}

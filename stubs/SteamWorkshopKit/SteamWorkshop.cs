// Stand-in for the Steam Workshop kit (TorsaNex.Steam): no Steam client runs here, so the browser lists no items, nothing gets installed and
// an upload fails at once with the reason (OnError).
using System;
using System.Collections.Generic;
using Steamworks;
using TorsaNex.Steam.Data;
using UnityEngine;

namespace TorsaNex.Steam
{
	public class ErrorEventArgs
	{
		public ErrorEventArgs(string message) { this.ErrorMessage = message; }
		public string ErrorMessage;
	}

	public class WorkshopItemEventArgs
	{
		public WorkshopItem Item;
	}

	public class WorkshopItemUpdateEventArgs { }

	public class SteamWorkshopMain
	{
		static SteamWorkshopMain instance;
		static SteamWorkshopMain() { Engine.OnReset += () => instance = null; }
		public static SteamWorkshopMain Instance { get { return instance ??= new SteamWorkshopMain(); } }

		public event Action<WorkshopItemUpdateEventArgs> OnUploaded;
		public event Action<ErrorEventArgs> OnError;
		public event Action<WorkshopItemEventArgs> OnInstalled;
		public bool IsDebugLogEnabled;

		/// <summary>
		/// The onUploaded callback is ignored and OnUploaded is never raised here, whereas the
		/// Steam kit reports a finished upload through them.
		/// </summary>
		public void Upload(WorkshopItemUpdate item, Action<WorkshopItemUpdateEventArgs> onUploaded)
		{
			string reason = "Steam is not running: the item '" + item.Name + "' was not uploaded.";
			if (this.IsDebugLogEnabled) Debug.Log("SteamWorkshopMain: " + reason);
			if (this.OnError != null) this.OnError(new ErrorEventArgs(reason));
		}

		/// <summary>
		/// This is fixed at 0 because nothing uploads; the kit reports how far the upload has got.
		/// </summary>
		public float GetUploadProgress(WorkshopItemUpdate item) { return 0f; }
	}
}

namespace TorsaNex.Steam.Data
{
	public class WorkshopItem
	{
		public string Name, InstalledLocalFolder;
		public bool IsInstalled;
		public SteamUGCDetails_t SteamNative;
	}

	public class WorkshopItemUpdate
	{
		public string Name, Description, ContentPath, IconPath;
		public List<string> Tags = new List<string>();
	}
}

namespace TorsaNex.Steam.UI
{
	public class SteamWorkshopUIBrowse : MonoBehaviour
	{
		public event Action<WorkshopItemEventArgs> OnPlayButtonClick;
	}

	public class SteamWorkshopUIUpload : MonoBehaviour
	{
		public event Action<WorkshopItemUpdateEventArgs> OnFinishedUpload;
	}
}

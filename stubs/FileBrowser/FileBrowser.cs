// Stand-in for the file browser UI asset (AldaZa.Steamworks.FileBrowser): no window is shown; its root folder is the Marsform maps folder.
using System.IO;
using UnityEngine;

namespace AldaZa.Steamworks
{
	public class FileBrowser : MonoBehaviour
	{
		string root;
		public string rootPath
		{
			get { return this.root ?? Path.Combine(Path.Combine(Application.persistentDataPath, "Marsform"), "Maps"); }
			set { this.root = value; }
		}

		public void CloseFileBrowser() { }
	}
}

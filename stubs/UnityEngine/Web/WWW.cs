// Stand-in for Unity's UnityEngine.WWW and WWWForm (engine not rebuilt): file:// addresses are read for real;
// the stand-in has no network, so any other request completes at once with a connection error and contacts nothing.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { this.fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
	}

	public class WWW : CustomYieldInstruction
	{
		public string url { get; }
		public string error { get; }
		public byte[] bytes { get; } = new byte[0];
		public string text => System.Text.Encoding.UTF8.GetString(this.bytes);
		public bool isDone => true;
		public override bool keepWaiting => false;

		public WWW(string url) : this(url, (WWWForm)null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = Uri.UnescapeDataString(url.Substring(7));
				if (File.Exists(path)) this.bytes = File.ReadAllBytes(path);
				else this.error = "Couldn't open file " + path;
			}
			else this.error = "Cannot connect to destination host";
		}
		public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(this.bytes); }
	}
}

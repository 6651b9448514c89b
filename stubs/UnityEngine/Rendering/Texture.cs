// Stand-in for Unity's textures and sprites (Texture, Texture2D, RenderTexture, Sprite) (engine not rebuilt): they keep their size; a Texture2D keeps the PNG it loaded, reads its size from it, and encodes a blank PNG of its size once its pixels are replaced.
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, RGBA32, ARGB32 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] png;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear = false) : this(width, height) { }

		public bool LoadImage(byte[] data)
		{
			// Only PNG data is accepted, where Unity also loads JPG; width and height are read
			// from the header and no pixels are decoded.
			if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
			this.width = BigEndian(data, 16); this.height = BigEndian(data, 20); this.png = data;
			return true;
		}
		/// <summary>
		/// The rectangle and destination are ignored and no pixels are copied, unlike Unity;
		/// dropping the kept PNG makes EncodeToPNG give a blank image.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { this.png = null; }
		public void Apply() { }
		public byte[] EncodeToPNG()
		{
			if (this.png != null) return this.png;
			var raw = new MemoryStream();
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true)) z.Write(new byte[(this.width * 4 + 1) * this.height]);
			var o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var ihdr = new byte[13];
			Put(ihdr, 0, this.width); Put(ihdr, 4, this.height); ihdr[8] = 8; ihdr[9] = 6;
			Chunk(o, "IHDR", ihdr); Chunk(o, "IDAT", raw.ToArray()); Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static int BigEndian(byte[] b, int i) { return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]; }
		static void Put(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void Chunk(Stream o, string type, byte[] data)
		{
			var b = new byte[data.Length + 12];
			Put(b, 0, data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint c = 0xFFFFFFFF;
			for (int i = 4; i < b.Length - 4; i++) { c ^= b[i]; for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320 & (uint)-(int)(c & 1)); }
			Put(b, b.Length - 4, (int)~c);
			o.Write(b);
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public int depth;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public sealed class Sprite : Object { }
}

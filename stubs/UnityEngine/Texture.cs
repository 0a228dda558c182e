// Stand-in for the Unity engine (not rebuilt): textures as plain state; nothing is rendered, so pixels stay blank.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
		}

		/// <summary>
		/// The empty body copies nothing, whereas Unity reads the given rectangle of the active
		/// render target into the texture.
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY) { }

		public byte[] EncodeToPNG()
		{
			int channels = format == TextureFormat.RGB24 ? 3 : 4;
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			var header = new byte[13];
			BigEndian(header, 0, (uint)width);
			BigEndian(header, 4, (uint)height);
			header[8] = 8;
			header[9] = (byte)(channels == 3 ? 2 : 6);
			Chunk(png, "IHDR", header);
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + width * channels];
				for (int y = 0; y < height; y++) z.Write(row);
			}
			Chunk(png, "IDAT", pixels.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		public bool LoadImage(byte[] data)
		{
			// Only a PNG header is read: width and height come from IHDR and no pixels are
			// decoded. JPEG data returns false, whereas Unity's LoadImage decodes PNG or JPG.
			if (data == null || data.Length < 24 || data[0] != 137 || Encoding.ASCII.GetString(data, 12, 4) != "IHDR") return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			return true;
		}

		static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			BigEndian(b, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			Buffer.BlockCopy(data, 0, b, 8, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
			}
			BigEndian(b, 8 + data.Length, ~crc);
			s.Write(b);
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture active { get; set; }
	}
}

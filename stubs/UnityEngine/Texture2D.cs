// Stand-in for UnityEngine.Texture2D: an RGBA pixel buffer that encodes to PNG. Nothing is rendered,
// so ReadPixels reads a black screen; LoadImage takes the size from a PNG header.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Texture2D : Texture
	{
		byte[] pixels;

		public Texture2D(int width, int height)
		{
			Resize(width, height);
		}

		/// <summary>
		/// The format and mip chain are ignored and pixels are always four bytes each, unlike
		/// Unity, which keeps the given format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			Resize(width, height);
		}

		void Resize(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 4];
		}

		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int px = destX + x, py = destY + y;
					if (px < width && py < height)
					{
						int i = (py * width + px) * 4;
						pixels[i] = pixels[i + 1] = pixels[i + 2] = 0;
						pixels[i + 3] = 255;
					}
				}
			}
		}

		/// <summary>
		/// Both Apply overloads do nothing here, whereas Unity uploads the pixels to the graphics
		/// card and, when asked, makes the texture unreadable.
		/// </summary>
		public void Apply() { }

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		/// <summary>
		/// The pixels are not decoded and stay zero after the resize, and JPEG data returns false,
		/// unlike Unity, which decodes PNG and JPEG pixels.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			byte[] signature = { 0x89, (byte)'P', (byte)'N', (byte)'G' };
			if (data == null || data.Length < 24 || data[0] != signature[0] || data[1] != signature[1] || data[2] != signature[2] || data[3] != signature[3])
				return false;
			Resize(BigEndian(data, 16), BigEndian(data, 20));
			return true;
		}

		// RGBA, 8 bits a channel, rows from the top, no filtering.
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			for (int y = height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				raw.Write(pixels, y * width * 4, width * 4);
			}
			MemoryStream packed = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true))
				raw.WriteTo(zlib);

			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, width);
			WriteBigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] body = new byte[4 + data.Length];
			Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
			Buffer.BlockCopy(data, 0, body, 4, data.Length);
			byte[] number = new byte[4];
			WriteBigEndian(number, 0, data.Length);
			png.Write(number, 0, 4);
			png.Write(body, 0, body.Length);
			WriteBigEndian(number, 0, (int)Crc32(body));
			png.Write(number, 0, 4);
		}

		static uint Crc32(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return ~crc;
		}

		static int BigEndian(byte[] bytes, int offset)
		{
			return bytes[offset] << 24 | bytes[offset + 1] << 16 | bytes[offset + 2] << 8 | bytes[offset + 3];
		}

		static void WriteBigEndian(byte[] bytes, int offset, int value)
		{
			bytes[offset] = (byte)(value >> 24);
			bytes[offset + 1] = (byte)(value >> 16);
			bytes[offset + 2] = (byte)(value >> 8);
			bytes[offset + 3] = (byte)value;
		}
	}
}

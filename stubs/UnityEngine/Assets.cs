// Stand-in for UnityEngine (headless): textures (pixels in memory, PNG encode and decode),
// materials, shaders and WWW (answered by EngineHost.WebResponder; no network).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
		/// <summary>
		/// The format and mipmap arguments are ignored: every texture stores one full Color per
		/// pixel and has no mip levels, unlike Unity, which keeps the requested format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Allocate(width, height);
		}
		void Allocate(int w, int h)
		{
			base.width = w;
			base.height = h;
			pixels = new Color[w * h];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
		}
		public bool Resize(int width, int height) { Allocate(width, height); return true; }

		/// <summary>
		/// Coordinates out of range are always clamped to the edge here, unlike Unity, which clamps
		/// or repeats them according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y)
		{
			x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1);
			return pixels[y * width + x];
		}
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors) { SetPixels(0, 0, width, height, colors); }
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
		}
		/// <summary>
		/// The mip level is ignored, since this texture has only its base level.
		/// </summary>
		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) { SetPixels(x, y, blockWidth, blockHeight, colors); }
		/// <summary>
		/// Empty here: reads and writes go straight to the pixel array, so there is nothing to
		/// upload as Unity does.
		/// </summary>
		public void Apply() { }

		/// Reads from the active render texture; with nothing rendered, the screen is black.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			RenderTexture rt = RenderTexture.active;
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, rt != null ? rt.color : Color.black);
		}

		/// <summary>
		/// Always writes 8-bit RGBA whatever format was asked for at construction, unlike Unity,
		/// which encodes according to the texture's format.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[height * (width * 4 + 1)];
			int k = 0;
			for (int y = height - 1; y >= 0; y--)
			{
				raw[k++] = 0;
				for (int x = 0; x < width; x++)
				{
					Color32 c = pixels[y * width + x];
					raw[k++] = c.r; raw[k++] = c.g; raw[k++] = c.b; raw[k++] = c.a;
				}
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width); BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8; header[9] = 6;
			WriteChunk(png, "IHDR", header);
			MemoryStream compressed = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(compressed, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
			WriteChunk(png, "IDAT", compressed.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		/// Decodes an 8-bit, non-interlaced PNG (grey, RGB, grey+alpha or RGBA).
		public bool LoadImage(byte[] data)
		{
			// JPG data returns false here, while Unity's LoadImage also decodes JPG.
			if (data == null || data.Length < 8 || data[0] != 137 || data[1] != 80) return false;
			int pos = 8, w = 0, h = 0, colorType = 0;
			MemoryStream idat = new MemoryStream();
			while (pos + 8 <= data.Length)
			{
				int len = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(pos));
				string type = System.Text.Encoding.ASCII.GetString(data, pos + 4, 4);
				if (type == "IHDR") { w = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(pos + 8)); h = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(pos + 12)); colorType = data[pos + 17]; if (data[pos + 16] != 8 || data[pos + 20] != 0) return false; }
				else if (type == "IDAT") idat.Write(data, pos + 8, len);
				else if (type == "IEND") break;
				pos += 12 + len;
			}
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
			if (channels == 0 || w <= 0 || h <= 0) return false;
			idat.Position = 0;
			MemoryStream rawStream = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress)) zs.CopyTo(rawStream);
			byte[] raw = rawStream.ToArray();
			int stride = w * channels;
			byte[] prev = new byte[stride], line = new byte[stride];
			Allocate(w, h);
			for (int y = 0; y < h; y++)
			{
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, line, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? line[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					int p = filter == 1 ? a : filter == 2 ? b : filter == 3 ? (a + b) / 2 : filter == 4 ? Paeth(a, b, c) : 0;
					line[i] = (byte)(line[i] + p);
				}
				for (int x = 0; x < w; x++)
				{
					int o = x * channels;
					byte r = line[o], g = channels >= 3 ? line[o + 1] : r, bl = channels >= 3 ? line[o + 2] : r;
					byte al = channels == 4 ? line[o + 3] : channels == 2 ? line[o + 1] : (byte)255;
					pixels[(h - 1 - y) * w + x] = new Color32(r, g, bl, al);
				}
				byte[] t = prev; prev = line; line = t;
			}
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
		static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] len = new byte[4]; BinaryPrimitives.WriteInt32BigEndian(len, data.Length);
			s.Write(len, 0, 4);
			byte[] typeAndData = new byte[4 + data.Length];
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
			Array.Copy(data, 0, typeAndData, 4, data.Length);
			s.Write(typeAndData, 0, typeAndData.Length);
			byte[] crc = new byte[4]; BinaryPrimitives.WriteUInt32BigEndian(crc, Crc(typeAndData));
			s.Write(crc, 0, 4);
		}
		static uint Crc(byte[] data)
		{
			uint c = 0xffffffff;
			foreach (byte b in data)
			{
				c ^= b;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xedb88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xffffffff;
		}
	}

	/// A render target; with no renderer it holds one clear colour.
	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public Color color = Color.black;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		public Shader(string name) { this.name = name; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
	}

	/// A download: answered on the next frame by EngineHost.WebResponder; with none, or a null
	/// answer, it fails as with no network.
	public class WWW : IDisposable
	{
		internal static readonly List<WWW> pending = new List<WWW>();
		readonly string address;
		int readyFrame;
		bool done;
		byte[] data;

		public WWW(string url)
		{
			address = url;
			readyFrame = Time.frameCount + 1;
			pending.Add(this);
		}
		internal void Tick()
		{
			if (done || Time.frameCount < readyFrame) return;
			done = true;
			pending.Remove(this);
			data = EngineHost.WebResponder != null ? EngineHost.WebResponder(address) : null;
		}
		public bool isDone { get { return done; } }
		/// As in Unity, data that is not an image gives an 8x8 texture (Unity's question mark).
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (data == null || !tex.LoadImage(data)) { Debug.LogError("Could not load the image from " + address); tex.Resize(8, 8); }
		}
		public void Dispose() { pending.Remove(this); }
	}
}

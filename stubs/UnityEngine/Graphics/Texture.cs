// Stand-in for UnityEngine's Texture, Texture2D, Cubemap and their enums: textures hold real RGBA pixels,
// bottom row first as in Unity; image files are decoded/encoded with StbImageSharp/StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14,
		RFloat = 18, RGBAFloat = 20, ETC_RGB4 = 34, ETC2_RGBA8 = 47
	}

	public enum FilterMode { Point, Bilinear, Trilinear }

	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public class Texture : Object
	{
		internal int w, h;
		internal Color32[] pixels = new Color32[0];

		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
		public TextureWrapMode wrapMode { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

		/// <summary>
		/// This always answers IntPtr.Zero; Unity answers the texture's native graphics-API handle.
		/// </summary>
		public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }

		// The pixels the texture shows now (a webcam texture shows the current camera image).
		internal virtual Color32[] Pixels { get { return pixels; } }
		internal virtual int PixelsWidth { get { return w; } }
		internal virtual int PixelsHeight { get { return h; } }

		internal static int Wrap(int i, int n, TextureWrapMode mode)
		{
			if (mode == TextureWrapMode.Clamp || mode == TextureWrapMode.MirrorOnce)
			{
				return i < 0 ? 0 : (i >= n ? n - 1 : i);
			}
			if (mode == TextureWrapMode.Mirror)
			{
				int p = ((i % (2 * n)) + 2 * n) % (2 * n);
				return p < n ? p : 2 * n - 1 - p;
			}
			return ((i % n) + n) % n;
		}

		internal Color Texel(int x, int y)
		{
			int pw = PixelsWidth, ph = PixelsHeight;
			if (pw <= 0 || ph <= 0)
			{
				return Color.clear;
			}
			return Pixels[Wrap(y, ph, wrapMode) * pw + Wrap(x, pw, wrapMode)];
		}

		// Sampling at normalized coordinates (0,0 = bottom-left corner), as a shader's tex2D does.
		internal Color Sample(float u, float v)
		{
			int pw = PixelsWidth, ph = PixelsHeight;
			float x = u * pw - 0.5f, y = v * ph - 0.5f;
			if (filterMode == FilterMode.Point)
			{
				return Texel(Mathf.FloorToInt(x + 0.5f), Mathf.FloorToInt(y + 0.5f));
			}
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.LerpUnclamped(Texel(x0, y0), Texel(x0 + 1, y0), fx);
			Color top = Color.LerpUnclamped(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), fx);
			return Color.LerpUnclamped(bottom, top, fy);
		}
	}

	public class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }
		bool mips;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			Reinitialize(width, height, textureFormat, mipChain);
		}

		public override int width { get { return w; } set { throw new Exception("Texture2D width is read-only"); } }
		public override int height { get { return h; } set { throw new Exception("Texture2D height is read-only"); } }

		bool HasAlpha { get { return format != TextureFormat.RGB24 && format != TextureFormat.RGB565 && format != TextureFormat.DXT1 && format != TextureFormat.ETC_RGB4 && format != TextureFormat.R16 && format != TextureFormat.RFloat; } }

		Color32 Store(Color32 c)
		{
			if (!HasAlpha)
			{
				c.a = 255;
			}
			return c;
		}

		public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			w = width;
			h = height;
			this.format = format;
			mips = hasMipMap;
			pixels = new Color32[width * height];
			Color32 blank = Store(new Color32(205, 205, 205, 205));
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = blank;
			}
			return true;
		}

		public bool Reinitialize(int width, int height) { return Reinitialize(width, height, format, mips); }
		public bool Resize(int width, int height) { return Reinitialize(width, height); }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { return Reinitialize(width, height, format, hasMipMap); }

		public Color GetPixel(int x, int y) { return Texel(x, y); }
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public Color[] GetPixels() { return GetPixels(0, 0, w, h); }

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] r = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					r[j * blockWidth + i] = pixels[(y + j) * w + x + i];
				}
			}
			return r;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < w && y < h)
			{
				pixels[y * w + x] = Store(color);
			}
		}

		public void SetPixels(Color[] colors) { SetPixels(0, 0, w, h, colors); }

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					pixels[(y + j) * w + x + i] = Store(colors[j * blockWidth + i]);
				}
			}
		}

		public void SetPixels32(Color32[] colors)
		{
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = Store(colors[i]);
			}
		}

		/// <summary>
		/// Apply does nothing here because reads take the pixel array directly, so SetPixel changes
		/// show at once; in Unity, changes reach the GPU only through Apply.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		// Copies a rectangle (bottom-left origin) of the active render texture, or of the blank
		// screen when none is active, to (destX, destY) of this texture.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			RenderTexture rt = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y, sw = (int)source.width, sh = (int)source.height;
			for (int j = 0; j < sh; j++)
			{
				for (int i = 0; i < sw; i++)
				{
					int tx = destX + i, ty = destY + j, fx = sx + i, fy = sy + j;
					if (tx < 0 || ty < 0 || tx >= w || ty >= h)
					{
						continue;
					}
					Color32 c = new Color32(0, 0, 0, 255);
					if (rt != null && fx >= 0 && fy >= 0 && fx < rt.w && fy < rt.h)
					{
						c = rt.pixels[fy * rt.w + fx];
					}
					pixels[ty * w + tx] = Store(c);
				}
			}
		}

		// Decodes a PNG/JPG file; the texture takes the image's size. Image rows are top-down,
		// texture rows bottom-up.
		public bool LoadImage(byte[] data, bool markNonReadable = false)
		{
			// markNonReadable is ignored, so the pixels stay readable; in Unity, true frees the
			// CPU copy and later GetPixels calls fail.
			StbImageSharp.ImageResult img;
			try
			{
				img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (format != TextureFormat.RGB24 && format != TextureFormat.RGBA32 && format != TextureFormat.ARGB32)
			{
				format = TextureFormat.RGBA32;
			}
			w = img.Width;
			h = img.Height;
			pixels = new Color32[w * h];
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					int s = ((h - 1 - y) * w + x) * 4;
					pixels[y * w + x] = Store(new Color32(img.Data[s], img.Data[s + 1], img.Data[s + 2], img.Data[s + 3]));
				}
			}
			return true;
		}

		byte[] TopDownBytes(int channels)
		{
			byte[] b = new byte[w * h * channels];
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[(h - 1 - y) * w + x];
					int d = (y * w + x) * channels;
					b[d] = c.r;
					b[d + 1] = c.g;
					b[d + 2] = c.b;
					if (channels == 4)
					{
						b[d + 3] = c.a;
					}
				}
			}
			return b;
		}

		public byte[] EncodeToPNG()
		{
			int ch = HasAlpha ? 4 : 3;
			using (MemoryStream ms = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(ch), w, h, ch == 4 ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
				return ms.ToArray();
			}
		}

		public byte[] EncodeToJPG(int quality = 75)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(3), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, quality);
				return ms.ToArray();
			}
		}
	}

	public class Cubemap : Texture
	{
		Cubemap()
		{
		}

		/// <summary>
		/// Only the size is kept: format and mipChain are ignored and no face pixels exist, unlike
		/// Unity's six-face cubemap.
		/// </summary>
		public Cubemap(int width, TextureFormat format, bool mipChain) { w = width; h = width; }
	}
}

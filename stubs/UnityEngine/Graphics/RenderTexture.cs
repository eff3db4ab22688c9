// Stand-in for UnityEngine's RenderTexture: a pixel buffer GL draws into, the active target, the temporary pool.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, RGB565 = 4, ARGB4444 = 5, DefaultHDR = 9, ARGBFloat = 11 }

	public class RenderTexture : Texture
	{
		static RenderTexture current;
		static readonly List<RenderTexture> pool = new List<RenderTexture>();

		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			w = width;
			h = height;
			this.depth = depth;
			this.format = format;
			pixels = new Color32[width * height];
		}

		public override int width { get { return w; } set { w = value; pixels = new Color32[w * h]; } }
		public override int height { get { return h; } set { h = value; pixels = new Color32[w * h]; } }

		// Setting the active target resets GL's viewport to the whole target, as Unity does.
		public static RenderTexture active
		{
			get { return current; }
			set { current = value; GL.viewport = null; }
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			for (int i = 0; i < pool.Count; i++)
			{
				RenderTexture t = pool[i];
				if (t.w == width && t.h == height && t.depth == depthBuffer && t.format == format)
				{
					pool.RemoveAt(i);
					return t;
				}
			}
			return new RenderTexture(width, height, depthBuffer, format);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null && !pool.Contains(temp))
			{
				pool.Add(temp);
			}
		}

		/// <summary>
		/// Create does nothing here and always answers true, and DiscardContents keeps the pixels;
		/// in Unity, Create makes the texture on the graphics device.
		/// </summary>
		public bool Create() { return true; }
		public void DiscardContents() { }

		internal void Fill(Color32 c)
		{
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = c;
			}
		}
	}
}

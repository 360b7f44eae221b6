// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity 4): sizes and settings are kept, a Texture2D keeps its pixels; nothing is uploaded or drawn.
namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5,
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
	}

	public enum FilterMode
	{
		Bilinear = 1,
	}

	public class Texture : Object
	{
		internal int m_nWidth;
		internal int m_nHeight;

		public int width { get { return m_nWidth; } }
		public int height { get { return m_nHeight; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
	}

	public class Texture2D : Texture
	{
		private Color[] m_acPixels;

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.ARGB32, true, false)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
			: this(width, height, format, mipmap, false)
		{
		}

		/// <summary>
		/// Format, mipmap and linear are ignored, unlike Unity, where the texture keeps the format
		/// it was made with.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			m_nWidth = width;
			m_nHeight = height;
			m_acPixels = new Color[width * height];
		}

		public void SetPixel(int x, int y, Color color)
		{
			m_acPixels[Index(x, y)] = color;
		}

		public Color GetPixel(int x, int y)
		{
			return m_acPixels[Index(x, y)];
		}

		// Coordinates outside the texture wrap or clamp as its wrapMode says.
		private int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat)
			{
				x = ((x % m_nWidth) + m_nWidth) % m_nWidth;
				y = ((y % m_nHeight) + m_nHeight) % m_nHeight;
			}
			else
			{
				x = Mathf.Clamp(x, 0, m_nWidth - 1);
				y = Mathf.Clamp(y, 0, m_nHeight - 1);
			}
			return y * m_nWidth + x;
		}

		// Row after row from the bottom, as Unity lays them out.
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < m_acPixels.Length)
			{
				throw new System.ArgumentException("Array size must be at least width*height");
			}
			System.Array.Copy(colors, m_acPixels, m_acPixels.Length);
		}

		public void Apply()
		{
		}
	}

	public class RenderTexture : Texture
	{
		private bool m_bCreated;

		public RenderTexture(int width, int height, int depth)
			: this(width, height, depth, RenderTextureFormat.ARGB32)
		{
		}

		/// <summary>
		/// Depth and format are ignored here, unlike Unity, where the render texture keeps them.
		/// </summary>
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			m_nWidth = width;
			m_nHeight = height;
		}

		public static RenderTexture active { get; set; }

		public bool generateMips { get; set; }

		public bool Create()
		{
			m_bCreated = true;
			return true;
		}

		public bool IsCreated()
		{
			return m_bCreated;
		}

		public void Release()
		{
			m_bCreated = false;
		}

		/// <summary>
		/// Unity reuses a released temporary texture from a pool where it can; this stub makes a
		/// new one on every call.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			RenderTexture cTexture = new RenderTexture(width, height, depthBuffer);
			cTexture.Create();
			return cTexture;
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
			if (temp != null)
			{
				temp.Release();
			}
		}
	}
}

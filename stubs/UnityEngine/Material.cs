// Stand-in for UnityEngine.Material and UnityEngine.Shader (Unity 4): property values are kept by name and given back; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Shader m_cShader;
		// the renderer whose own copy this is (renderer.material), if any
		internal Renderer m_cOwner;
		private Dictionary<string, float> m_dicFloats = new Dictionary<string, float>();
		private Dictionary<string, Color> m_dicColors = new Dictionary<string, Color>();
		private Dictionary<string, Vector4> m_dicVectors = new Dictionary<string, Vector4>();
		private Dictionary<string, Texture> m_dicTextures = new Dictionary<string, Texture>();
		private Dictionary<string, Vector2> m_dicTextureOffsets = new Dictionary<string, Vector2>();
		private Dictionary<string, Vector2> m_dicTextureScales = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			m_cShader = shader;
		}

		/// <summary>
		/// Internal here, while Unity's Material(Material source) copy constructor is public.
		/// </summary>
		internal Material(Material source)
		{
			m_strName = source.m_strName;
			m_cShader = source.m_cShader;
			m_dicFloats = new Dictionary<string, float>(source.m_dicFloats);
			m_dicColors = new Dictionary<string, Color>(source.m_dicColors);
			m_dicVectors = new Dictionary<string, Vector4>(source.m_dicVectors);
			m_dicTextures = new Dictionary<string, Texture>(source.m_dicTextures);
			m_dicTextureOffsets = new Dictionary<string, Vector2>(source.m_dicTextureOffsets);
			m_dicTextureScales = new Dictionary<string, Vector2>(source.m_dicTextureScales);
		}

		public Shader shader
		{
			get { return m_cShader; }
			set { m_cShader = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return GetTextureOffset("_MainTex"); }
			set { SetTextureOffset("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public void SetFloat(string propertyName, float value) { m_dicFloats[propertyName] = value; }

		public float GetFloat(string propertyName)
		{
			float f;
			return m_dicFloats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		// Unity keeps ints as floats.
		public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
		public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }

		public void SetColor(string propertyName, Color color) { m_dicColors[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return m_dicColors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}

		public void SetVector(string propertyName, Vector4 vector) { m_dicVectors[propertyName] = vector; }

		public void SetTexture(string propertyName, Texture texture) { m_dicTextures[propertyName] = texture; }

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			return m_dicTextures.TryGetValue(propertyName, out t) ? t : null;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_dicTextureOffsets[propertyName] = offset; }

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 v;
			return m_dicTextureOffsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
		}

		public void SetTextureScale(string propertyName, Vector2 scale) { m_dicTextureScales[propertyName] = scale; }

		/// <summary>
		/// Private here, though Unity's Material.GetTextureScale is public.
		/// </summary>
		private Vector2 GetTextureScale(string propertyName)
		{
			Vector2 v;
			return m_dicTextureScales.TryGetValue(propertyName, out v) ? v : new Vector2(1f, 1f);
		}

		/// <summary>
		/// Always true, and no pass is made current; Unity activates the given pass for immediate
		/// GL drawing.
		/// </summary>
		public bool SetPass(int pass)
		{
			return true;
		}
	}

	public class Shader : Object
	{
		private static Dictionary<string, Shader> s_dicShaders = new Dictionary<string, Shader>();
		private static Dictionary<string, float> s_dicGlobalFloats = new Dictionary<string, float>();
		private static Dictionary<string, Color> s_dicGlobalColors = new Dictionary<string, Color>();

		private Shader(string name)
		{
			m_strName = name;
		}

		// The same shader object for a name (there are no shader assets here to miss).
		public static Shader Find(string name)
		{
			Shader cShader;
			if (!s_dicShaders.TryGetValue(name, out cShader) || cShader == null)
			{
				cShader = new Shader(name);
				s_dicShaders[name] = cShader;
			}
			return cShader;
		}

		public static void SetGlobalFloat(string propertyName, float value) { s_dicGlobalFloats[propertyName] = value; }
		public static void SetGlobalColor(string propertyName, Color color) { s_dicGlobalColors[propertyName] = color; }

		public static float GetGlobalFloat(string propertyName)
		{
			float f;
			return s_dicGlobalFloats.TryGetValue(propertyName, out f) ? f : 0f;
		}

		public static Color GetGlobalColor(string propertyName)
		{
			Color c;
			return s_dicGlobalColors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f);
		}
	}
}

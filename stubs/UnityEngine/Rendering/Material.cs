// Stand-in for Unity's UnityEngine.Material: a shader and the property values set on it, read back by
// name or id. A property that was never set reads as the type's default and HasProperty says false.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<int, object> _values;

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			_values = new Dictionary<int, object>();
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			_values = new Dictionary<int, object>(source._values);
		}

		T Get<T>(int id, T unset)
		{
			object value;
			return _values.TryGetValue(id, out value) && value is T ? (T)value : unset;
		}

		/// <summary>
		/// Unity answers HasProperty from the shader, true for its properties even when never set,
		/// and unset floats and colours read as the shader's defaults, not the zero given here.
		/// </summary>
		public bool HasProperty(string name) { return _values.ContainsKey(Shader.PropertyToID(name)); }

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int id, float value) { _values[id] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int id) { return Get(id, 0f); }
		public void SetInt(int id, int value) { SetFloat(id, value); }

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int id, Color value) { _values[id] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int id) { return Get(id, new Color(0f, 0f, 0f, 0f)); }

		public void SetVector(string name, Vector4 value) { _values[Shader.PropertyToID(name)] = value; }

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int id, Texture value) { _values[id] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name), null); }

		// A texture's offset and scale are kept as two more properties beside the texture.
		public void SetTextureOffset(string name, Vector2 value) { _values[Shader.PropertyToID(name + "_ST_Offset")] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(Shader.PropertyToID(name + "_ST_Offset"), Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { _values[Shader.PropertyToID(name + "_ST_Scale")] = value; }
		public Vector2 GetTextureScale(string name) { return Get(Shader.PropertyToID(name + "_ST_Scale"), Vector2.one); }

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
	}
}

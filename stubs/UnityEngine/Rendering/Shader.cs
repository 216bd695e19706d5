// Stand-in for Unity's UnityEngine.Shader: a named shader, and the ids of property names.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, int> _propertyIds = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

		// Every shader name is known to the stand-in, which compiles none: Find gives the one shader of that name.
		public static Shader Find(string name)
		{
			Shader shader;
			if (!_shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader();
				shader.name = name;
				_shaders[name] = shader;
			}
			return shader;
		}

		// The same name gives the same id for the life of the process.
		public static int PropertyToID(string name)
		{
			int id;
			if (!_propertyIds.TryGetValue(name, out id))
			{
				id = _propertyIds.Count + 1;
				_propertyIds[name] = id;
			}
			return id;
		}
	}
}

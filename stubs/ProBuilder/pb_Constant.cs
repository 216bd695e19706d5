// Stand-in for ProBuilder (ProBuilder2.Common): its default material.
using UnityEngine;

namespace ProBuilder2.Common
{
	public enum Axis { Right, Left, Up, Down }

	public static class pb_Constant
	{
		private static Material defaultMaterial;

		public static Material DefaultMaterial
		{
			get
			{
				if (defaultMaterial == null) defaultMaterial = new Material(Shader.Find("Diffuse"));
				return defaultMaterial;
			}
		}
	}
}

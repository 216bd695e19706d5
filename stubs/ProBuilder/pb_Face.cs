// Stand-in for ProBuilder (ProBuilder2.Common): one face of a ProBuilder mesh, the vertices it
// uses, its material and colour.
using UnityEngine;

namespace ProBuilder2.Common
{
	public class pb_Face
	{
		public int[] indices;
		public int[] distinctIndices;
		public Material material;
		public Color color = Color.white;

		public pb_Face(int[] indices, int[] distinctIndices)
		{
			this.indices = indices;
			this.distinctIndices = distinctIndices;
		}
	}
}

// Stand-in for ProBuilder (ProBuilder2.Common): an editable mesh of faces. ToMesh and the
// refreshes write its vertices, triangles and face colours into a Unity mesh; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace ProBuilder2.Common
{
	public class pb_Object : MonoBehaviour
	{
		public Vector3[] vertices = new Vector3[0];
		public pb_Face[] faces = new pb_Face[0];
		public Mesh msh;

		public void SetFaceMaterial(pb_Face[] targetFaces, Material material)
		{
			foreach (pb_Face face in targetFaces)
				face.material = material;
		}

		public void SetFaceColor(pb_Face face, Color color)
		{
			face.color = color;
		}

		public void ToMesh()
		{
			if (msh == null) msh = new Mesh();
			List<int> triangles = new List<int>();
			foreach (pb_Face face in faces)
				triangles.AddRange(face.indices);
			msh.vertices = vertices;
			msh.triangles = triangles.ToArray();
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter != null) filter.sharedMesh = msh;
		}

		public void Refresh()
		{
			RefreshColors();
		}

		public void RefreshColors()
		{
			if (msh == null) return;
			Color32[] colors = new Color32[vertices.Length];
			foreach (pb_Face face in faces)
				foreach (int i in face.distinctIndices)
					colors[i] = face.color;
			msh.colors32 = colors;
		}
	}
}

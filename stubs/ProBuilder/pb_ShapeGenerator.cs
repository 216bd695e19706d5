// Stand-in for ProBuilder (ProBuilder2.Common): builds shapes as new ProBuilder objects.
using UnityEngine;

namespace ProBuilder2.Common
{
	public static class pb_ShapeGenerator
	{
		/// <summary>
		/// A plane width by height, centred on its origin and facing the axis, cut into
		/// (widthCuts + 1) by (heightCuts + 1) quads of four vertices each.
		/// </summary>
		public static pb_Object PlaneGenerator(float width, float height, int widthCuts, int heightCuts, Axis axis, bool smooth)
		{
			int w = widthCuts + 1, h = heightCuts + 1;
			float cw = width / w, ch = height / h;
			Vector3[] vertices = new Vector3[w * h * 4];
			pb_Face[] faces = new pb_Face[w * h];

			for (int y = 0, f = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++, f++)
				{
					float x0 = x * cw - width * 0.5f, y0 = y * ch - height * 0.5f;
					int v = f * 4;
					vertices[v + 0] = OnAxis(x0, y0, axis);
					vertices[v + 1] = OnAxis(x0 + cw, y0, axis);
					vertices[v + 2] = OnAxis(x0, y0 + ch, axis);
					vertices[v + 3] = OnAxis(x0 + cw, y0 + ch, axis);
					faces[f] = new pb_Face(new int[] { v, v + 1, v + 2, v + 1, v + 3, v + 2 }, new int[] { v, v + 1, v + 2, v + 3 });
				}
			}

			GameObject go = new GameObject("Plane");
			pb_Object pb = go.AddComponent<pb_Object>();
			pb.vertices = vertices;
			pb.faces = faces;
			pb.ToMesh();
			return pb;
		}

		private static Vector3 OnAxis(float a, float b, Axis axis)
		{
			switch (axis)
			{
				case Axis.Up:
				case Axis.Down:
					return new Vector3(a, 0, b);
				case Axis.Right:
				case Axis.Left:
					return new Vector3(0, b, a);
				default:
					return new Vector3(a, b, 0);
			}
		}
	}
}

// Stand-in for Unity's UnityEngine.Mesh, MeshFilter and CombineInstance: vertex data kept as arrays;
// bounds and combining are computed, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];

		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
		}

		public Vector2[] uv { get; set; }
		public Vector2[] uv2 { get; set; }
		public Color32[] colors32 { get; set; }
		/// <summary>
		/// triangles keeps the caller's array itself, with no index check and no bounds update,
		/// while Unity copies it, rejects indices beyond the vertices and recalculates bounds on
		/// assignment.
		/// </summary>
		public int[] triangles { get; set; } = new int[0];
		public Bounds bounds { get; set; }

		public void Clear()
		{
			_vertices = new Vector3[0];
			uv = null;
			uv2 = null;
			colors32 = null;
			triangles = new int[0];
		}

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = _vertices[0], max = _vertices[0];
			foreach (var v in _vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			var b = new Bounds();
			b.SetMinMax(min, max);
			bounds = b;
		}

		public void CombineMeshes(CombineInstance[] combine)
		{
			CombineMeshes(combine, true, true);
		}

		// Puts the meshes into this one as one submesh (there are no submeshes here), each moved by its
		// matrix when useMatrices is set.
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			// uv, uv2 and colors32 keep their old arrays and mergeSubMeshes is never read, while
			// Unity combines those channels too and keeps submeshes apart when merging is off.
			var vertices = new List<Vector3>();
			var triangles = new List<int>();
			foreach (var part in combine)
			{
				if (part.mesh == null)
				{
					continue;
				}
				int start = vertices.Count;
				foreach (var v in part.mesh._vertices)
				{
					vertices.Add(useMatrices ? Transformed(part.transform, v) : v);
				}
				foreach (var t in part.mesh.triangles)
				{
					triangles.Add(start + t);
				}
			}
			_vertices = vertices.ToArray();
			this.triangles = triangles.ToArray();
			RecalculateBounds();
		}

		static Vector3 Transformed(Matrix4x4 m, Vector3 v)
		{
			return new Vector3(
				m.m00 * v.x + m.m01 * v.y + m.m02 * v.z + m.m03,
				m.m10 * v.x + m.m11 * v.y + m.m12 * v.z + m.m13,
				m.m20 * v.x + m.m21 * v.y + m.m22 * v.z + m.m23);
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;

		public Mesh sharedMesh
		{
			get { return _mesh; }
			set { _mesh = value; _ownsMesh = false; }
		}

		// The first read makes this filter's own copy of a shared mesh, as Unity does.
		[System.NonSerialized] bool _ownsMesh;

		public Mesh mesh
		{
			get
			{
				if (!_ownsMesh)
				{
					var copy = new Mesh();
					if (_mesh != null)
					{
						copy.name = _mesh.name + " Instance";
						copy.vertices = _mesh.vertices;
						copy.uv = _mesh.uv;
						copy.uv2 = _mesh.uv2;
						copy.colors32 = _mesh.colors32;
						copy.triangles = _mesh.triangles;
						copy.bounds = _mesh.bounds;
					}
					_mesh = copy;
					_ownsMesh = true;
				}
				return _mesh;
			}
			set
			{
				_mesh = value;
				_ownsMesh = true;
			}
		}
	}
}

// Stand-in for Unity's UnityEngine.UI.VertexHelper: the vertex list a Graphic fills for its mesh.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexHelper
	{
		readonly List<Vector3> _positions = new List<Vector3>();

		public void Clear()
		{
			_positions.Clear();
		}
	}
}

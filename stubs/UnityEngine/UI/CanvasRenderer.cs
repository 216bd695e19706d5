// Stand-in for Unity's UnityEngine.CanvasRenderer: holds the mesh a UI element hands it to draw.
namespace UnityEngine
{
	public class CanvasRenderer : Component
	{
		Mesh _mesh;

		public void SetMesh(Mesh mesh)
		{
			_mesh = mesh;
		}
	}
}

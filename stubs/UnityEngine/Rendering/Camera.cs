// Stand-in for Unity's UnityEngine.Camera: its settings kept as values, and points carried between
// world, viewport and screen as an orthographic camera looking along +z from its position would
// (its rotation is not applied). Nothing is rendered.
namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	[System.Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1
	}

	public class Camera : Behaviour
	{
		public float depth { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public DepthTextureMode depthTextureMode { get; set; }
		public Rendering.OpaqueSortMode opaqueSortMode { get; set; }
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;

		// Half the height of the view in world units, Unity's default orthographic size.
		const float OrthographicSize = 5f;

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (var camera in FindObjectsOfType<Camera>())
				{
					if (camera.isActiveAndEnabled && camera.gameObject.tag == "MainCamera")
					{
						return camera;
					}
				}
				return null;
			}
		}

		internal float halfHeight
		{
			get { return OrthographicSize; }
		}

		internal float halfWidth
		{
			get { return OrthographicSize * Screen.width / Mathf.Max(1, Screen.height); }
		}

		public Vector3 ViewportToWorldPoint(Vector3 viewport)
		{
			var origin = transform.position;
			return new Vector3(origin.x + (viewport.x - 0.5f) * 2f * halfWidth, origin.y + (viewport.y - 0.5f) * 2f * halfHeight, origin.z + viewport.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 world)
		{
			var origin = transform.position;
			return new Vector3((world.x - origin.x) / (2f * halfWidth) + 0.5f, (world.y - origin.y) / (2f * halfHeight) + 0.5f, world.z - origin.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen)
		{
			return ViewportToWorldPoint(new Vector3(screen.x / Screen.width, screen.y / Screen.height, screen.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 world)
		{
			var viewport = WorldToViewportPoint(world);
			return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
		}
	}

	public class Light : Behaviour
	{
	}

	public static class Graphics
	{
		// Copies the image through the material's shader: nothing is drawn here.
		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}
	}

	public enum FogMode
	{
		ExponentialSquared = 3
	}
}

namespace UnityEngine.Rendering
{
	public enum OpaqueSortMode
	{
		Default = 0,
		FrontToBack = 1
	}

	public enum AmbientMode
	{
		Skybox = 0
	}
}

// Stand-in for 2D Toolkit (tk2d): the state every sprite keeps (collection, sprite id, colour,
// scale) and the mesh it builds from its sprite's bounds. Nothing is drawn.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor
	{
		LowerLeft, LowerCenter, LowerRight,
		MiddleLeft, MiddleCenter, MiddleRight,
		UpperLeft, UpperCenter, UpperRight,
	}

	private static readonly tk2dSpriteDefinition emptyDefinition = new tk2dSpriteDefinition();

	[SerializeField] private tk2dSpriteCollectionData collection;
	[SerializeField] private int _spriteId;
	[SerializeField] private Color _color = Color.white;
	[SerializeField] private Vector3 _scale = Vector3.one;

	/// <summary>
	/// When set, the built mesh gets a second set of uvs running 0 to 1 over the quad.
	/// </summary>
	public bool SetUv2;

	protected Mesh mesh;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set
		{
			collection = value;
			UpdateMaterial();
			Build();
		}
	}

	public int spriteId
	{
		get { return _spriteId; }
		set
		{
			if (value == _spriteId) return;
			_spriteId = value;
			UpdateMaterial();
			UpdateGeometry();
		}
	}

	public Color color
	{
		get { return _color; }
		set
		{
			_color = value;
			UpdateColors();
		}
	}

	public Vector3 scale
	{
		get { return _scale; }
		set
		{
			if (value == _scale) return;
			_scale = value;
			UpdateGeometry();
		}
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return GetCurrentSpriteDef(); }
	}

	/// <summary>
	/// Without a collection, or with an id out of its range, an empty definition.
	/// </summary>
	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		if (collection != null && collection.IsValidSpriteId(_spriteId))
			return collection.spriteDefinitions[_spriteId];
		return emptyDefinition;
	}

	/// <summary>
	/// The sprite's bounds in local space, with the sprite's scale applied.
	/// </summary>
	public Bounds GetBounds()
	{
		Bounds b = GetCurrentSpriteDef().GetBounds();
		return new Bounds(Vector3.Scale(b.center, _scale), Vector3.Scale(b.size, _scale));
	}

	protected virtual void Awake()
	{
		Build();
	}

	public virtual void Build()
	{
		if (mesh == null)
		{
			mesh = new Mesh();
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter != null) filter.mesh = mesh;
		}
		UpdateMaterial();
		UpdateGeometry();
	}

	/// <summary>
	/// Puts the collection's material on the renderer.
	/// </summary>
	protected virtual void UpdateMaterial()
	{
		Renderer r = GetComponent<Renderer>();
		if (r != null && collection != null && collection.material != null)
			r.sharedMaterial = collection.material;
	}

	protected virtual void UpdateGeometry()
	{
		if (mesh == null) return;
		Bounds b = GetBounds();
		Vector3 min = b.center - b.size * 0.5f;
		Vector3 max = b.center + b.size * 0.5f;
		mesh.vertices = new Vector3[] { new Vector3(min.x, min.y, 0), new Vector3(max.x, min.y, 0), new Vector3(min.x, max.y, 0), new Vector3(max.x, max.y, 0) };
		mesh.uv = GetCurrentSpriteDef().uvs;
		if (SetUv2) mesh.uv2 = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		mesh.triangles = new int[] { 0, 3, 1, 2, 3, 0 };
		UpdateColors();
	}

	protected virtual void UpdateColors()
	{
		if (mesh == null || mesh.vertices == null) return;
		Color32[] colors = new Color32[mesh.vertices.Length];
		for (int i = 0; i < colors.Length; i++) colors[i] = _color;
		mesh.colors32 = colors;
	}
}

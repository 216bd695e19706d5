// Stand-in for Unity's UnityEngine.Renderer and its kinds (MeshRenderer, SpriteRenderer, TrailRenderer):
// materials, sorting and colour kept as values; nothing is drawn. SpriteMask too.
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] _materials = new Material[0];
		[System.NonSerialized] bool _ownsMaterials;	// a copy made by Instantiate makes its own instances again

		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set
			{
				_materials = value != null ? (Material[])value.Clone() : new Material[0];
				_ownsMaterials = false;
			}
		}

		// The first read gives this renderer its own copies of the shared materials, as Unity does.
		public Material[] materials
		{
			get
			{
				if (!_ownsMaterials)
				{
					for (int i = 0; i < _materials.Length; i++)
					{
						if (_materials[i] != null)
						{
							var copy = new Material(_materials[i]);
							copy.name = _materials[i].name + " (Instance)";
							_materials[i] = copy;
						}
					}
					_ownsMaterials = true;
				}
				return (Material[])_materials.Clone();
			}
			set
			{
				_materials = value != null ? (Material[])value.Clone() : new Material[0];
				_ownsMaterials = true;
			}
		}

		public Material material
		{
			get
			{
				var all = materials;
				return all.Length > 0 ? all[0] : null;
			}
			set { materials = new[] { value }; }
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteMask : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		// The sprite's rectangle in world units, placed by its pivot and scaled by the transform.
		public override Bounds bounds
		{
			get
			{
				if (sprite == null)
				{
					return base.bounds;
				}
				var scale = transform.lossyScale;
				float ppu = sprite.pixelsPerUnit;
				var size = new Vector3(sprite.rect.width / ppu * scale.x, sprite.rect.height / ppu * scale.y, 0f);
				var offset = new Vector3((sprite.rect.width * 0.5f - sprite.pivot.x) / ppu * scale.x, (sprite.rect.height * 0.5f - sprite.pivot.y) / ppu * scale.y, 0f);
				return new Bounds(transform.position + offset, new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), 0f));
			}
		}
	}
}

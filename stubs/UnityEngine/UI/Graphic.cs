// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: the base of the UI elements that
// draw. Nothing is drawn; colour, material and the raycast flag are kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		Color _color = Color.white;
		Material _material;
		bool _raycastTarget = true;

		public virtual Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		public virtual bool raycastTarget
		{
			get { return _raycastTarget; }
			set { _raycastTarget = value; }
		}

		public virtual Material material
		{
			get { return _material; }
			set { _material = value; }
		}

		public RectTransform rectTransform
		{
			get { return transform as RectTransform; }
		}

		public CanvasRenderer canvasRenderer
		{
			get { return GetComponent<CanvasRenderer>(); }
		}

		public virtual void SetMaterialDirty()
		{
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}
}

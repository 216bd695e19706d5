// Stand-in for Vectrosity (Vectrosity): a line through a list of points, drawn on a canvas. It
// keeps its points, colours, width and material on its own object; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous }

	public enum Joins { Weld }

	public class VectorLine
	{
		public string name;
		public List<Vector3> points3;
		public float lineWidth;
		public Joins joins;
		public Color color = Color.white;
		public Material material;
		public bool smoothColor;
		public bool active = true;
		public List<Color32> colors = new List<Color32>();

		private readonly GameObject go;

		public VectorLine(string name, List<Vector3> points, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			points3 = points;
			lineWidth = width;
			this.joins = joins;
			go = new GameObject(name);
			rectTransform = go.AddComponent<RectTransform>();
		}

		public RectTransform rectTransform { get; private set; }

		public int layer
		{
			get { return go.layer; }
			set { go.layer = value; }
		}

		public void SetCanvas(Canvas canvas)
		{
			rectTransform.SetParent(canvas.transform, false);
		}

		/// <summary>
		/// One colour a segment.
		/// </summary>
		public void SetColors(List<Color32> segmentColors)
		{
			colors = new List<Color32>(segmentColors);
		}

		public void Draw3D()
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			if (line == null) return;
			Object.Destroy(line.go);
			line = null;
		}
	}
}

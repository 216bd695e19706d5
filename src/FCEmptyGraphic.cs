/*
 * An invisible UI graphic: each mesh rebuild clears all vertices, so nothing draws.
 */
using UnityEngine;
using UnityEngine.UI;

public class FCEmptyGraphic : Graphic
{
  protected override void OnPopulateMesh(VertexHelper vh)
  {
    vh.Clear();
  }
}

/*
 * A tk2dSprite whose UpdateMaterial does nothing, so the material set through SetMaterial is kept.
 * It gives its four-vertex quad a second UV set spanning 0 to 1. Build and UpdateGeometry reapply
 * these UV2s after the base sprite rebuilds the mesh.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[AddComponentMenu("2D Toolkit/Sprite/tk2dSpriteMask")]
[RequireComponent(typeof(MeshRenderer))]
public class tk2dSpriteMask : tk2dSprite
{
  protected override void UpdateMaterial()
  {
  } // UpdateMaterial

  public void SetMaterial(Material mat)
  {
    GetComponent<Renderer>().sharedMaterial = mat;
  } // SetMaterial

  public override void Build()
  {
    base.Build();
    SetUv2s();
  } // Build

  protected override void UpdateGeometry()
  {
    base.UpdateGeometry();
    SetUv2s();
  } // UpdateGeometry

  void SetUv2s()
  {
    if (mesh == null)
      return;
    if(mesh.uv.Length != 4)
    {
      ZENLANIX.Debug.LogError("tk2dSpriteMask: tried to set uv2, but mesh.uv.Length is not 4! " + mesh.uv.Length);
      return;
    }

    mesh.uv2 = new Vector2[4] { new Vector2(0, 0), new Vector2(1f, 0), new Vector2(0, 1f), new Vector2(1f, 1f) };
  } // SetUv2s
} // tk2dSpriteMask

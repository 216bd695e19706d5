using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Mesh/Combine Children")]
public class CombineChildren : MonoBehaviour
{
  void Start()
  {
    // We use only the Matrix and don't update the whole transform because that would propagate
    // scale to the clild, by putting the parent transform.worldToLocalMatrix into combined we
    // will combined in this game objects parent transform local space.
    // This makes realtive translation / rotation between combined meshes work and since 
    // we use the inverse matrix for the transform the combined object will be in the same spot
    // as the original meshes.
    // It is important to do this first as we'll soon reparent the children for simplicity.
    Matrix4x4 myTransform = transform.worldToLocalMatrix;

    Dictionary<string, List<CombineInstance>> combines = new Dictionary<string, List<CombineInstance>>();
    Dictionary<string, Material> materials = new Dictionary<string, Material>();

    MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();

    foreach (MeshRenderer meshRenderer in meshRenderers)
    {
      foreach (Material mat in meshRenderer.sharedMaterials)
      {
        // Materials are grouped by name, so different materials sharing a name are merged under
        // the first one found.
        if (mat != null && !combines.ContainsKey(mat.name))
        {
          combines.Add(mat.name, new List<CombineInstance>());
          materials.Add(mat.name, mat);
        }
      }
    }

    MeshFilter[] filters = GetComponentsInChildren<MeshFilter>();
    foreach (MeshFilter filter in filters)
    {
      if (filter.sharedMesh == null)
        continue;

      Renderer curRenderer = filter.GetComponent<Renderer>();

      if (curRenderer == null || curRenderer.sharedMaterial == null)
        continue;


      // Multi-material renderers are skipped and left as they are.
      if (curRenderer.sharedMaterials.Length > 1)
        continue;

      CombineInstance ci = new CombineInstance();
      ci.mesh = filter.sharedMesh;
      ci.transform = myTransform * filter.transform.localToWorldMatrix;

      // Every kept renderer's material name was registered above, so this lookup finds its list.
      combines[curRenderer.sharedMaterial.name].Add(ci);

      // Destroy other renderers
      Destroy(curRenderer);
    }

    foreach (Material m in materials.Values)
    {
      GameObject go = new GameObject("Combined mesh");
      go.transform.parent = transform;
      go.transform.localPosition = Vector3.zero;
      go.transform.localRotation = Quaternion.identity;
      go.transform.localScale = Vector3.one;

      MeshFilter mfFilter = go.AddComponent<MeshFilter>();
      // Merges into one submesh and bakes the matrices into the vertices.
      mfFilter.mesh.CombineMeshes(combines[m.name].ToArray(), true, true);
      MeshRenderer goRenderer = go.AddComponent<MeshRenderer>();
      goRenderer.material = m;
    }
  }
}

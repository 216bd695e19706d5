/*
 * On start, merges the meshes of every MeshFilter in this object and its children into one new
 * mesh on this object's MeshFilter, using each one's world matrix. It deactivates each source
 * object, which includes this one, and then reactivates this object.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]

public class BasicMeshCombine : MonoBehaviour
{

  void Start()
  {
    MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();
    CombineInstance[] combineInstance = new CombineInstance[meshFilters.Length];

    for (int i = 0; i < meshFilters.Length; i++)
    {
      combineInstance[i].mesh = meshFilters[i].sharedMesh;
      combineInstance[i].transform = meshFilters[i].transform.localToWorldMatrix;
      meshFilters[i].gameObject.active = false;

    }
    transform.GetComponent<MeshFilter>().mesh = new Mesh();
    transform.GetComponent<MeshFilter>().mesh.CombineMeshes(combineInstance);
    transform.gameObject.active = true;
  }//Start
}//END CLASS

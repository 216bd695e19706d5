using UnityEngine;

using ProBuilder2.Common;

/// <summary>
/// Drifts this object over a generated plane along a Perlin-noise path and tints the plane face
/// nearest to it blue each frame.
/// </summary>
public class HighlightNearestFace : MonoBehaviour
{
    pb_Object target;
    pb_Face nearest;

    public float travel = 50f;
    public float speed = .2f;

    void Start()
    {
        // The plane is travel by travel units split into 25 by 25 segments, so the drifting
        // point's 0 to travel range covers it.
        target = ProBuilder2.Common.pb_ShapeGenerator.PlaneGenerator(travel, travel, 25, 25, Axis.Up, false);

        // initialize mesh 'color'
        target.SetFaceMaterial(target.faces, pb_Constant.DefaultMaterial);

        // because the procedural plane is generated at 0,0,0 we'll offset the object position to center
        target.transform.position = new Vector3(travel * .5f, 0f, travel * .5f);

        // update the mesh
        target.ToMesh();
        target.Refresh();

        Camera cam = Camera.main;
        cam.transform.position = new Vector3(25f, 40f, 0f);
        cam.transform.localRotation = Quaternion.Euler(new Vector3(65f, 0f, 0f));
    }

    void Update()
    {
        float ti = Time.time * speed;
        // PerlinNoise gives about 0 to 1, so x and z stay near 0 to travel, with y held 2 above.
        // The +1 offset keeps z from tracking x.
        Vector3 pos = new Vector3(Mathf.PerlinNoise(ti, ti) * travel, 2f, Mathf.PerlinNoise(ti + 1f, ti + 1f) * travel);
        transform.position = pos;

        if (target == null)
        {
            Debug.LogWarning("Missing the ProBuilder Mesh target!");
            return;
        }

        // Face centers are in the plane's local space, so the point is converted before the
        // distance test.
        Vector3 p = target.transform.InverseTransformPoint(this.transform.position);

        // first step: set the current color of the nearest face back to white
        if (nearest != null)
            target.SetFaceColor(nearest, Color.white);

        // second step: get the face nearest the origin
        int c = target.faces.Length;
        float n = Mathf.Infinity;

        // Seeded with the first face; faces must not be empty, or this index throws.
        nearest = target.faces[0];

        for (int i = 0; i < c; i++)
        {
            float d = Vector3.Distance(p, FaceCenter(target, target.faces[i]));

            if (d < n)
            {
                n = d;
                nearest = target.faces[i];
            }
        }

        // third step: assign some color to the nearest face.
        target.SetFaceColor(nearest, Color.blue);

        // Tell ProBuilder that we've finished our changes.  This will apply any changes
        // to the UV or vertex color array to the mesh.  If you want your changes to appear
        // while you're still modifying the object, simply call this method again to refresh.
        target.RefreshColors();
    }

    Vector3 FaceCenter(pb_Object pb, pb_Face face)
    {
        Vector3[] vertices = pb.vertices;

        // by using distinct indexes (thereby ignoring overlaping vertices)
        // we can find the central point of this face.
        Vector3 p = Vector3.zero;

        foreach (int i in face.distinctIndices)
        {
            p.x += vertices[i].x;
            p.y += vertices[i].y;
            p.z += vertices[i].z;
        }

        // A quad with 4 distinct corners sums them and divides by 4.
        float div = (float)face.distinctIndices.Length;

        p.x /= div;
        p.y /= div;
        p.z /= div;

        return p;
    }
}

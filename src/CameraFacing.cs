using UnityEngine;

/// <summary>
/// Keeps this object turned the way the given camera looks, so text shown in a 3D scene reads
/// straight on; with no camera set it uses the main camera.
/// </summary>
public class CameraFacing : MonoBehaviour
{
    private Camera _camera;

    public void SetCamera(Camera cam)
    {
        _camera = cam;
    }

    void LateUpdate()
    {
        Camera cam = _camera != null ? _camera : Camera.main;
        if (cam != null)
        {
            transform.rotation = cam.transform.rotation;
        }
    }
}

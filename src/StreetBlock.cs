/*
 * Builds a street segment on wake. It instantiates the block mesh as a child on the below-scene
 * layer, finds its road end and road renderer by child name, and sets the block's yaw to 180. Turn
 * blocks also get a turn marker at the mesh's x and the road end's z.
 */
using UnityEngine;

public class StreetBlock : MonoBehaviour
{
    public GameObject _wholeBlockMesh;
    public MeshRenderer _roadMesh;
    public Transform _t;
    public Transform _endPoint;
    public bool _isHillBlock;
    public bool _isTurnBlock;
    public Transform _turnPoint;
    [HideInInspector] public bool _turned;
    [HideInInspector] public float _signMod = 1;

    private void Awake()
    {
        Transform wholeBlockTransform = FCUtils.InstantiateAsChild(_wholeBlockMesh.transform, _t, true);
        HelperMethods.ChangeLayer(wholeBlockTransform.gameObject, "3DSceneBelow");
        _endPoint = wholeBlockTransform.FindChild("endRoad");
        _roadMesh = wholeBlockTransform.FindChild("road").GetComponent<MeshRenderer>();
        _t.eulerAngles = new Vector3(0.0f, 180.0f, 0.0f);
        if (_isTurnBlock)
        {
            GameObject turnPointParent = new GameObject();
            turnPointParent.transform.SetParent(_t);
            // The marker sits at ground height (y 0), and StreetBlockController compares its
            // coordinate against the camera to decide when to turn.
            turnPointParent.transform.position = new Vector3(wholeBlockTransform.position.x, 0.0f, _endPoint.position.z);
            _turnPoint = turnPointParent.transform;
        }
    }
}

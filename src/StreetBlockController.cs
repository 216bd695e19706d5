/*
 * Scrolls an endless street past the camera by moving a chain of StreetBlock instances each frame.
 * When the below-scene camera can no longer see the oldest block, that block is destroyed and a
 * random block is attached to the newest one's end. Hill and turn blocks wait in a special list
 * until the camera passes them. Then a coroutine either eases the camera's height over the hill,
 * or rotates the camera and re-lays the street on the new heading while movement is paused.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;

public class StreetBlockController : MonoBehaviour
{
	/// <summary>
	/// Each turn yaws the street and camera by this amount times the turn block's _signMod, so a
	/// left turn is -90.
	/// </summary>
	private const float TURN_DEGREES = 90.0f;

    public Transform _t;
	public StreetBlock[] _streetBlocks;
	public StreetBlock[] _hillBlocks;
	public Transform[] _rightTurnBlocks;
	public Transform[] _leftTurnBlocks;
	public float _normalSpeed;
	public float _freeSpinsSpeed;
	public int _activeBlocksMax;
    /// <summary>
    /// Obstacles that move with the street; each one is dropped from the list once its collision
    /// check fires.
    /// </summary>
    [HideInInspector] public List<StreetObstacle> _extraObjects;
    
    private float _currentSpeed;
    /// <summary>
    /// The yaw given to newly spawned blocks; each DoTurn adds ±90 to its y.
    /// </summary>
    private Vector3 _currentForwardAngle = Vector3.zero;
	private List<StreetBlock> _activeStreetBlocks;	
    /// <summary>
    /// Index of the newest block, whose end point the next block attaches to. _backBlockIndex stays
    /// 0, so the oldest block is the one culled.
    /// </summary>
    private int _frontBlockIndex;
    private int _backBlockIndex;
    /// <summary>
    /// While true, Update does nothing, which freezes the street during a turn; _turning stops a
    /// second DoTurn from running alongside.
    /// </summary>
    private bool _paused;
    private bool _turning;
    private List<StreetBlock> _specialBlocks;


	private void Awake()
	{
        _extraObjects = new List<StreetObstacle>();
        _frontBlockIndex = _activeBlocksMax - 1;
        _backBlockIndex = 0;
        _currentSpeed = _normalSpeed;
		_activeStreetBlocks = new List<StreetBlock>();
        _specialBlocks = new List<StreetBlock>();
        InitBlocks();
        // Needs _activeBlocksMax of at least 1, or this index is -1.
        _currentForwardAngle = _activeStreetBlocks[_frontBlockIndex]._t.eulerAngles;
        SlotMachine.instance.OnStartFreeSpins += OnFreeSpinsStart;
        SlotMachine.instance.OnEndFreeSpins += OnFreeSpinsEnd;
    }

    private void OnDestroy()
    {
        SlotMachine.instance.OnStartFreeSpins -= OnFreeSpinsStart;
        SlotMachine.instance.OnEndFreeSpins -= OnFreeSpinsEnd;
    }

    /// <summary>
    /// Builds the starting chain of _activeBlocksMax random plain blocks, each placed on the
    /// previous block's end point so the road is continuous.
    /// </summary>
    private void InitBlocks()
	{
        Transform a = FCUtils.InstantiateAsChild(_streetBlocks[Random.Range(0, _streetBlocks.Length)].transform, _t, true);
        _activeStreetBlocks.Add(a.GetComponent<StreetBlock>());
        for (int i = 1; i < _activeBlocksMax; i++)
		{
            Transform newTransform = FCUtils.InstantiateAsChild(_streetBlocks[Random.Range(0, _streetBlocks.Length)].transform, _t, true);
            newTransform.position = _activeStreetBlocks[i - 1]._endPoint.position;
			_activeStreetBlocks.Add(newTransform.GetComponent<StreetBlock>());
		}
	}

	private void Update()
	{
        if (!_paused)
        {
            float speed = _currentSpeed * Time.deltaTime;
            for (int i = 0, iLength = _activeStreetBlocks.Count; i < iLength; i++)
            {
                Vector3 newPos;
                // Turned blocks move along their right axis signed by _signMod and others along
                // their forward axis; the offset is subtracted from the position.
                if (_activeStreetBlocks[i]._turned)
                    newPos = _activeStreetBlocks[i]._t.right * speed * _activeStreetBlocks[i]._signMod;
                else
                    newPos = _activeStreetBlocks[i]._t.forward * speed;
                newPos.y = 0;
                _activeStreetBlocks[i]._t.localPosition -= newPos;
            }
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera3DController.instance._3DSceneBelow);
            StreetBlock backBlock = _activeStreetBlocks[_backBlockIndex];
            // Only the back block is tested, so at most one block is culled per frame.
            if (!GeometryUtility.TestPlanesAABB(planes, backBlock._roadMesh.bounds))
            {
                Destroy(backBlock.gameObject);
                _activeStreetBlocks.Remove(backBlock);
                // Removing index 0 shifts the list down, so the front index drops to stay on the
                // newest block and rises again when a replacement is appended. With max 5 it goes
                // 4, 3, 4.
                _frontBlockIndex--;
                // After AddTurnBlock pushes the count past the max, culls shrink the chain without
                // replacement. For example, 6 blocks with max 5 cull down to 5 and spawn nothing.
                if (_activeStreetBlocks.Count < _activeBlocksMax)
                {
                    Transform t = FCUtils.InstantiateAsChild(_streetBlocks[Random.Range(0, _streetBlocks.Length)]._t, _t, true);
                    t.position = _activeStreetBlocks[_frontBlockIndex]._endPoint.position;
                    // New blocks take the current heading, so they continue the street after a
                    // turn.
                    t.eulerAngles = _currentForwardAngle;
                    StreetBlock block = t.GetComponent<StreetBlock>();
                    _activeStreetBlocks.Add(block);
                    if (block._isHillBlock)
                        _specialBlocks.Add(block);
                    _frontBlockIndex++;
                }
            }

            // Hit obstacles are gathered here and removed after the loop, so indices stay valid
            // while iterating.
            List<StreetObstacle> destroyedObstacles = new List<StreetObstacle>();
            if (_extraObjects.Count != 0)
            {
                for (int i = 0, iLength = _extraObjects.Count; i < iLength; i++)
                {
                    _extraObjects[i]._t.localPosition = new Vector3(_extraObjects[i]._t.localPosition.x,
                            _extraObjects[i]._t.localPosition.y, _extraObjects[i]._t.localPosition.z - speed);
                    // Obstacles move only along local z. Once an obstacle's world z drops below
                    // its _collisionPoint's z, which the code adding it must assign, its hit
                    // reaction fires once and it leaves the list.
                    if (_extraObjects[i]._t.position.z < _extraObjects[i]._collisionPoint.position.z)
                    {
                        _extraObjects[i].OnCollideWithTaxi();
                        destroyedObstacles.Add(_extraObjects[i]);
                    }
                }
                if (destroyedObstacles.Count > 0)
                    for (int i = 0, iLength = destroyedObstacles.Count; i < iLength; i++)
                        _extraObjects.Remove(destroyedObstacles[i]);
            }

            if (_specialBlocks.Count > 0)
            {
                bool pos;
                // The axis is 0, 1 or 2 for x, y or z; pos says which direction along that axis
                // counts as behind the camera.
                int cameraForwardAxis = GetAxis(TaxiController.instance._cameraRoot.forward, out pos);
                float cameraForwardAmount = TaxiController.instance._cameraRoot.position[cameraForwardAxis];
                List<StreetBlock> turnedBlocks = new List<StreetBlock>();
                for (int i = 0, iLength = _specialBlocks.Count; i < iLength; i++)
                {

                    // A special point triggers once its coordinate along the camera's forward axis
                    // is behind the camera's own coordinate.
                    if (pos) //Camera's forward is positive along an axis
                    {
                        if (_specialBlocks[i]._isTurnBlock)
                        {
                            if (_specialBlocks[i]._turnPoint.position[cameraForwardAxis] < cameraForwardAmount)
                            {
                                StartCoroutine(DoTurn(_specialBlocks[i]));
                                turnedBlocks.Add(_specialBlocks[i]);
                                // Each break lets at most one special block trigger per frame; a
                                // block that is both turn and hill turns and skips the hill check.
                                break;
                            }
                        }
                        if (_specialBlocks[i]._isHillBlock)
                        {
                            if (_specialBlocks[i]._t.position[cameraForwardAxis] < cameraForwardAmount)
                            {
                                StartCoroutine(ChangeCameraPosForHill(_specialBlocks[i], cameraForwardAxis, pos));
                                turnedBlocks.Add(_specialBlocks[i]);
                                break;
                            }
                        }
                    }
                    else //Camera's forward is negative along an axis
                    {
                        if (_specialBlocks[i]._isTurnBlock)
                        {
                            if (_specialBlocks[i]._turnPoint.position[cameraForwardAxis] > cameraForwardAmount)
                            {
                                StartCoroutine(DoTurn(_specialBlocks[i]));
                                turnedBlocks.Add(_specialBlocks[i]);
                                break;
                            }
                        }
                        if (_specialBlocks[i]._isHillBlock)
                        {
                            if (_specialBlocks[i]._t.position[cameraForwardAxis] > cameraForwardAmount)
                            {
                                StartCoroutine(ChangeCameraPosForHill(_specialBlocks[i], cameraForwardAxis, pos));
                                turnedBlocks.Add(_specialBlocks[i]);
                                break;
                            }
                        }
                    }
                }
                if (turnedBlocks.Count > 0)
                    for (int i = 0, iLength = turnedBlocks.Count; i < iLength; i++)
                        _specialBlocks.Remove(turnedBlocks[i]);
            }
        }
	}

    private void OnFreeSpinsStart(int freeSpins)
    {
        _currentSpeed = _freeSpinsSpeed;
    }

    private void OnFreeSpinsEnd(double winnings)
    {
        _currentSpeed = _normalSpeed;
    }

    /// <summary>
    /// Returns at once if a turn is already running. Otherwise it starts the camera rotation, adds
    /// the signed turn to the heading and pauses the street. It then re-lays every block from index
    /// 1 onward on the new heading, each chained to the previous end point, while block 0 is left
    /// as it was. After the camera's turn time it marks the block turned and resumes.
    /// </summary>
    public IEnumerator DoTurn(StreetBlock turnBlock)
    {
        if (_turning)
            yield break;
        _turning = true;
        float taxiTurnTime = TaxiController.instance.Turn(turnBlock._signMod * TURN_DEGREES);
        _currentForwardAngle +=  new Vector3(0.0f, turnBlock._signMod * TURN_DEGREES, 0.0f);
        _paused = true;
        int startIndex = _backBlockIndex + 1;
        int changedBlocksCount = _activeStreetBlocks.Count;
        for (int i = startIndex; i < changedBlocksCount; i++)
        {
            _activeStreetBlocks[i]._t.eulerAngles = _currentForwardAngle;
            _activeStreetBlocks[i]._t.position = _activeStreetBlocks[i - 1]._endPoint.position;
        }
        yield return new WaitForSeconds(taxiTurnTime);
        turnBlock._turned = true;
        _paused = false;
        _turning = false;
    }

    /// <summary>
    /// Appends a random turn block at the front block's end with the front block's rotation and
    /// makes it the new front. Its _signMod is +1 for right and -1 for left, and it is queued so
    /// Update turns when the camera passes its turn point.
    /// </summary>
    public void AddTurnBlock(bool turnRight)
    {
        Transform[] blocks = turnRight ? _rightTurnBlocks : _leftTurnBlocks;
        Transform t = FCUtils.InstantiateAsChild(blocks[Random.Range(0, blocks.Length)], _t, true);
        StreetBlock block = t.GetComponent<StreetBlock>();
        t.position = _activeStreetBlocks[_frontBlockIndex]._endPoint.position;
        t.eulerAngles = _activeStreetBlocks[_frontBlockIndex]._t.eulerAngles;
        _activeStreetBlocks.Add(block);
        _frontBlockIndex = _activeStreetBlocks.Count - 1;
        block._signMod = turnRight ? 1 : -1;
        _specialBlocks.Add(block);        
    }

    /// <summary>
    /// Moves the camera root's height in step with how close the hill's end point is along the
    /// forward axis, and tilts the camera down 10 degrees on downhill blocks. Example: a 20-unit
    /// hill rising 4 with 5 units left gives percent 0.25, so the camera sits at start + 3.
    /// </summary>
    private IEnumerator ChangeCameraPosForHill(StreetBlock hillBlock, int cameraForwardAxis, bool pos)
    {
        float totalDistance = Mathf.Abs(hillBlock._endPoint.position[cameraForwardAxis] - hillBlock._t.position[cameraForwardAxis]);
        float totalHeight = hillBlock._endPoint.position.y - hillBlock._t.position.y;
        Transform cameraRoot = TaxiController.instance._cameraRoot;
        if (totalHeight < 0)
            cameraRoot.DORotate(new Vector3(-10.0f, cameraRoot.eulerAngles.y, 0.0f), 0.2f);
        float cameraStartY = cameraRoot.position.y;
        float cameraPos = cameraRoot.position[cameraForwardAxis];
        // The loop also stops if the hill block has been destroyed, because a destroyed Unity
        // object compares equal to null.
        while (hillBlock != null)
        {
            float distance = hillBlock._endPoint.position[cameraForwardAxis] - cameraPos;
            if ((pos && distance > 0) || (!pos && distance < 0))
            {
                float percent = Mathf.Abs(distance)/totalDistance;
                cameraRoot.position = new Vector3(cameraRoot.position.x, cameraStartY + ((1 - percent) * totalHeight), cameraRoot.position.z);
                yield return 1;
            }
            else
            {
                // Once past the end, the height snaps to the full rise and any downhill tilt is
                // levelled.
                cameraRoot.position = new Vector3(cameraRoot.position.x, cameraStartY + totalHeight, cameraRoot.position.z);
                if (totalHeight < 0)
                    cameraRoot.DORotate(new Vector3(0.0f, cameraRoot.eulerAngles.y, 0.0f), 0.2f);
                break;
            }
        }
    }

    /// <summary>
    /// Returns the first of x and y whose rounded component is ±1, and falls back to z otherwise.
    /// Example: (0.1, 0, -0.99) gives axis 2 with pos false.
    /// </summary>
    private int GetAxis(Vector3 forwardVector, out bool pos)
    {
        if (Mathf.Abs(Mathf.Round(forwardVector.x)) == 1)
        {
            if (Mathf.Round(forwardVector.x) > 0)
                pos = true;
            else
                pos = false;
            return 0;
        }
        else if (Mathf.Abs(Mathf.Round(forwardVector.y)) == 1)
        {
            if (Mathf.Round(forwardVector.y) > 0)
                pos = true;
            else
                pos = false;
            return 1;
        }
        else
        {
            if (Mathf.Round(forwardVector.z) > 0)
                pos = true;
            else
                pos = false;
            return 2;
        }
    }
}

using UnityEngine;

//Coin class, flies around a lot from place to place
public class TreasureCoin : MonoBehaviour 
{
	//Coin type
	public enum Type {Star, Coin, Tournament};

	//Coin state
	public enum State {MovingToOrbit, Orbit, MovingToDestination};

	//Which visual style are we using?
	public enum VisualStyle { ThreeD, Sprite };

	//All set in inspector
	public VisualStyle _visualStyle;
	public Transform _topT;
	public Transform _middleT;
	public Transform _bottomT;
	public GameObject _go;
	public Vector3 _arcVector;
	public float _arcFloat;
	public float _time;
	public bool _orbiting;
	public float _arcVectorSpeed;
	public State _state;
	public Vector3 _orbitPos;
	public float _orbitRads;
	public Vector3 _bottomRotVec;
	public float _scaleDif;
	/// <summary>
	/// Largest per-axis spin, in degrees per second, for 3D coins; each StartMoving picks new
	/// random values.
	/// </summary>
	public float _rotationMaxSpeed = 150;

	//Internal vars used
	[HideInInspector] public bool _visible;
	[HideInInspector] public Vector3 _rotation;
	[HideInInspector] public Quaternion _bottomRot;
	Transform _t;
	/// <summary>
	/// Sprite coins overwrite this with a random integer between -5000 and 4999 degrees per second.
	/// </summary>
	float _rotationSpeed = 500.0f;

	//Speed at which to animate sprites for
	float _timeForSprite = 0.125f;
	public Sprite[] _sprites;
	public SpriteRenderer _art;

	//Internal vars used
	Transform _artT;
	int _spriteFrame;
	float _timeSinceSpriteChange;

	//Called on Awake for inital setup
	void Awake()
	{
		//Save the transform
		_t = transform;
		if (_go == null)
		{
			_go = gameObject;
		}

		//Hide it
		_go.SetActive(false);
		// Coins start hidden and are shown only by StartMoving; _visible tracks this so Hide skips
		// coins already hidden.
		_visible = false;

		//If we are 3D
		switch (_visualStyle)
		{
		case VisualStyle.ThreeD:
			//Bottom rot
			_bottomRot = _bottomT.rotation;

			//Return its position to zero
			_topT.localPosition = Vector3.zero;
			_middleT.localPosition = Vector3.zero;
			_bottomT.localPosition  = Vector3.zero;

			//Random rotation
			_rotation = new Vector3(Random.Range(0, _rotationMaxSpeed), Random.Range(0, _rotationMaxSpeed), Random.Range(0, _rotationMaxSpeed));
			break;
		case VisualStyle.Sprite:
			//Save art T
			_artT = _art.transform;

			//Set the rotation
			_artT.localRotation = Quaternion.Euler(0, 0, Random.Range(0, 360));

			//Modify rotation speed
			_rotationSpeed = Random.Range(-5000, 5000);
			// Each sprite coin starts at a random angle and spin, so a batch of coins doesn't turn
			// in step.
			break;
		}
	}

	//Start moving function
	public void StartMoving(bool inJackpot = false)
	{
		//Show
		_go.SetActive(true);
		_visible = true;

		switch (_visualStyle)
		{
		case VisualStyle.ThreeD:
			//Not orbiting
			_orbiting = false;

			//Random rotation
			_rotation = new Vector3(Random.Range(0, _rotationMaxSpeed), Random.Range(0, _rotationMaxSpeed), Random.Range(0, _rotationMaxSpeed));

			//Set its rotation
			_bottomT.rotation = _bottomRot;
			// Reset to the saved rotation before adding the tilt, so the tilt doesn't pile up
			// across reuses.
			_bottomT.Rotate(_bottomRotVec.x, _bottomRotVec.y, _bottomRotVec.z, Space.Self);

			//Middle T rotation
			_middleT.localPosition  = Vector3.zero;

			//Scale the coin a little for more variation
			float scale = 1.0f + Random.Range(-_scaleDif, _scaleDif);
			// With _scaleDif 0.2 the scale lands between 0.8 and 1.2.
			transform.localScale = new Vector3(scale, scale, scale);

			//Make the arc
			if (inJackpot)
			{
				//arc downwards
				_arcFloat = Random.Range(-80.0f, -120.0f);

				//Kick them to the side somewhat
				_arcVector = _middleT.up * Random.Range(-30.0f, 30.0f);

				//Randomise vector spee=
				_arcVectorSpeed =  Random.Range(0.5f, 2);
			}
			else
			{
				_arcVector = _middleT.up * Random.Range(-100.0f, 100.0f);
			}
			break;
		case VisualStyle.Sprite:
			//Modify rotation speed
			_rotationSpeed = Random.Range(-5000, 5000);

			//Random starting frame
			_spriteFrame = Random.Range(0, _sprites.Length);
			// Needs at least one sprite, since the starting frame indexes _sprites directly.
			_art.sprite = _sprites[_spriteFrame];
			break;
		}
	}

	//Hide the coin
	public void Hide()
	{
		if (_visible)
		{
			//Hide
			_go.SetActive(false);
			_visible = false;
		}
	}

	void Update()
	{
		switch (_visualStyle)
		{
		case VisualStyle.ThreeD:
			//Rotate the bottom
			_bottomT.Rotate(_rotation * Time.deltaTime, Space.World);
			break;
		case VisualStyle.Sprite:
			//Rotate it
			Vector3 eulerRot = _artT.localEulerAngles;
			eulerRot.z += _rotationSpeed * Time.deltaTime;
			_artT.localEulerAngles = eulerRot;

			//Time since change
			_timeSinceSpriteChange += Time.deltaTime;

			//If time has elapsed, change sprites
			if (_timeSinceSpriteChange > _timeForSprite)
			{
				//Reset timer
				_timeSinceSpriteChange = 0;

				//Increase sprite frame
				_spriteFrame++;

				//Reset
				if (_spriteFrame >= _sprites.Length)
				{
					// Frames loop in order, changing every 0.125 seconds, which is eight frames a
					// second.
					_spriteFrame = 0;
				}

				//Change the frame
				if (_spriteFrame >= 0 && _spriteFrame < _sprites.Length)
				{
					_art.sprite = _sprites[_spriteFrame];
				}
			}
			break;
		}
	}
}

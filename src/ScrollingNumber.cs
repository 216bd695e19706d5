using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//This class creates a scrolling number graphic
public class ScrollingNumber : MonoBehaviour 
{
	//How many seconds do we expect between updates
	//(this is overkill, we update maybe 1 second behind to be better accurate
	//but its a safe thing to have extra time if the update is late.
	private const float UPDATE_TIME = 10.0f;

	//The digit that the reels are made up of
	public tk2dTextMesh _digit;

	//The height and width of the digit
	public float _digitHeight;
	/// <summary>
	/// Horizontal step between reels; every fourth reel is pushed a further quarter width to leave
	/// room for a comma.
	/// </summary>
	public float _digitWidth;

	//The max length, how many digits will numbers scroll through at max?
	public int _maxLength;

	//The minimum and maximum change in the number per second
	public float _minimumIncreaseRate;
	/// <summary>
	/// Clamp range for _digitsPerSecond, which is set from the gap between two processed numbers
	/// divided by the seconds between them.
	/// </summary>
	public float _maxIncreaseRate;

	//For testing, run through a list of numbers
	public bool _testNumber;

	//How fast the reels will spin (in digits per second) at the slowest and fastest points
	public float _slowSpeed;
	/// <summary>
	/// Only _slowSpeed is read, as a floor on each higher reel's speed so a carried digit still
	/// rolls visibly.
	/// </summary>
	public float _fastSpeed;

	//How fast the reels will spin depending on the current increase rate
	public float _digitsPerSecond = 50000;

	//The target digits, per-reel, of what we are going to display
	List<int> _targetDigits;

	//Arrays per-reel to hold the current digit and the base digit
	List<int> _currentDigits;
	/// <summary>
	/// Holds the sliding child of each reel, not the base; the base is reached through
	/// transform.parent to show or hide the reel.
	/// </summary>
	List<GameObject> _baseDigits;

	//How much distance is left to move, per-reel
	List<float> _distanceToMove;

	//Are the reels active and going to specific numbers?
	bool _active;

	//What is the max target number?
	double _maxNumber;

	//As not to get stuck on the same number forever with the queuing system
	//we use a safety timer to reset the queue
	float _safetyTimer;

	//When we process a lot of the same number, processing very quickly, slowly increase the
	//length of time the system waits before going to this was number
	float _numberOfSameNumbersProcessed;

	//Timer for when the last number was on display
	float _lastProcessedNumberTime;

	//The last number was on display
	double _lastProcessedNumber;

	//Queued numbers
	double _queuedNumber;
	/// <summary>
	/// A number that arrives before _queuedNumberTime is held here and replayed from Update once
	/// that time passes; later arrivals overwrite earlier ones.
	/// </summary>
	double _queuedNumberTime;

	//Are we locked?
	bool _locked;

	//Full reel height
	float _fullReelHeight;

	//Powers of ten array
	double[] POWERS_OF_TEN = new double[] {1, 10, 100, 1000, 10000, 100000, 1000000, 10000000, 100000000, 1000000000, 10000000000, 100000000000};

	//Starting amounts for testing the system
	double[] TEST_DATA = new double[] {100, 100000, 1000000, 10000000, 100000000, 1000000000};

	//Called on creation
	void Awake()
	{
		//Nullify
		_active = false;
		// The full reel is the digit height times UPDATE_TIME, so it spans ten digits only while
		// that constant stays at 10.
		_locked = false;

		//The full reel height
		_fullReelHeight = _digitHeight * UPDATE_TIME;

		//Reset this number
		_numberOfSameNumbersProcessed = 0;

		//Null the number to ensure it starts setting immediately
		_lastProcessedNumber = 0;
		// A time of zero marks "nothing shown yet", which makes the first ProcessNewNumber call
		// set the display instantly.
		_lastProcessedNumberTime = 0;

		//No queue
		_queuedNumberTime = 0;

		//Create the numbers and the comma
		CreateNumbers();
	}

	//Create the max length number of digit reels
	void CreateNumbers()
	{
		//No multiples of objects
		_baseDigits = new List<GameObject>();

		//Nullify the digit counting arrays
		_targetDigits = new List<int>();
		_currentDigits = new List<int>();
		_distanceToMove = new List<float>();

		//Width modifier for comma
		float widthModifier = 0;
		// Each comma shifts every later reel left by a quarter digit width.
		float submod = _digitWidth / 4;

		//Loop through the max length
		for (int i = 0; i < _maxLength; i++)
		{
			//Create a the game object for the digit
			GameObject newBase = new GameObject();

			//Set its parent
			newBase.transform.parent = transform;
			// Two levels per reel: the base is toggled on or off, the child slides vertically
			// through the digit strip.
			newBase.transform.localPosition = Vector3.zero;

			//Create a slider gameobject to animate
			GameObject newItem = new GameObject();

			//Set its parent
			newItem.transform.parent = newBase.transform;
			newItem.name = "Digit " + i;
			// Reels start at the template digit's world position and are then offset leftward,
			// reel 0 being the units digit.
			newItem.transform.position = _digit.transform.position;

			//Loop through eleven times (a leading 9, then 0-9)
			for (int j = -1; j <= 9; j++)
			{
				//Create the object
				tk2dTextMesh newObject = Instantiate(_digit);

				//Set the parent and the local position
				newObject.transform.parent = newItem.transform;
				// Digits stack downward from 0 at the origin, with an extra 9 one step above it so
				// the wrap from 9 back to 0 looks continuous.
				newObject.transform.localPosition = Vector3.zero;

				//Translate it up or down
				newObject.transform.Translate(0, -_digitHeight * j, 0);

				//Set the number text (0-9)
				newObject.text = (j == -1) ? "9" : j.ToString();

				//Commit text changes, update the text mesh
				newObject.Commit();
				newObject.gameObject.SetActive(true);
			}

			//Translate the new digit from the right to the left into position
			newItem.transform.Translate(-i * _digitWidth - widthModifier, 0, 0);

			//If there is a comma here
			if ((i + 1) % 3 == 1 && i > 1)
			{
				//Create a comma object
				tk2dTextMesh newObject = Instantiate(_digit);

				//Set the comma transform parent equal to the base
				newObject.transform.parent = newBase.transform;

				//Position the comma
				newObject.transform.position = newItem.transform.position;
				// The comma sits half a digit right of this reel, between it and the lower reel;
				// it is parented to the base so it hides with the reel.
				newObject.transform.Translate(_digitWidth / 2.2f, 0, 0);

				//Set the text to be a comma
				newObject.text = ",";

				//Commit difference and enable
				newObject.Commit();
				newObject.gameObject.SetActive(true);

				//Modify the width modifier, and change new item to fit the comma
				widthModifier += submod;
				// Comma before reels 3, 6, 9 and so on; for example with width 40 reel 3 sits at x
				// = -130 instead of -120.
				newItem.transform.Translate(-submod, 0, 0);
			}

			//Add base to base digits
			_baseDigits.Add(newItem);

			//Increase distance to move for this
			_distanceToMove.Add(0);
			_targetDigits.Add(0);
			// All per-reel lists share index i and length _maxLength, and index i also matches
			// POWERS_OF_TEN[i].
			_currentDigits.Add(0);
		}
	}

	//Start function
	void Start()
	{
		//If we are doing a test, start the delayed setting
		if (_testNumber)
		{
			// Test mode feeds the fixed TEST_DATA values so the roll can be watched without live
			// totals.
			StartCoroutine(DelayedStartCor() );
		}
	}

	//The delayed starting coroutine
	IEnumerator DelayedStartCor()
	{
		//Wait for a second
		yield return new WaitForSeconds(1.0f);

		//Loop through the test data
		for (int i = 0; i < TEST_DATA.Length; i++)
		{
			//wait for a couple of seconds
			yield return new WaitForSeconds(5);

			//Process the next number
			ProcessNewNumber(TEST_DATA[i]);
		}

		//Second number test
		yield return new WaitForSeconds(UPDATE_TIME);

		//Loop through the test data
		for (int i = 0; i < TEST_DATA.Length; i++)
		{
			//wait for a couple of seconds
			yield return new WaitForSeconds(2);

			//Process the next number
			ProcessNewNumber(TEST_DATA[i] + 50000);
		}

	}

	//Get current number
	double GetCurrentNumber()
	{
		//Get current number
		double current = 0;
		for (int i = 0; i < _currentDigits.Count; i++)
		{
			// Reads back the value the reels are showing; for digits [5,2,1] it gives 5 + 20 + 100
			// = 125.
			current += _currentDigits[i] * POWERS_OF_TEN[i];
		}

		//Return the number
		return current;
	}

	//Lock the output to a number
	public void Lock(double number)
	{
		//Lock
		_locked = true;

		//Not active
		_active = false;

		//Set the number
		_maxNumber = number;

		//Stop
		Stop();
	}

	//Unlock
	public void Unlock()
	{
		//Unlock
		_locked = false;

		//Safety timer for at least 20 seconds
		_safetyTimer = Time.time + 20;
	}

	//Process a new number
	public void ProcessNewNumber(double number)
	{
		//If we are locked, don't process
		if (_locked)
		{
			// While locked, incoming numbers are dropped and not queued, so nothing is replayed
			// after Unlock.
			return;
		}

		//Too long
		if (number.ToString().Length > _maxLength)
		{
			FC.Debug.LogError ("Scrolling number has exceeded max length! " + number.ToString());
			// Length of the default double string is used as a digit count, so any non-digit
			// character in that string also counts.
			return;
		}

		//Set the current time
		float currentTime = Time.time;

		//If this is the first number, set the display to this number instantly
		if (_lastProcessedNumberTime == 0)
		{
			// First number: jump straight to it, with no rate worked out and no scrolling.
			SetNumber(number);
		}
		else
		{
			//Get current number
			double current = GetCurrentNumber();

			//Safety timer
			_safetyTimer = Time.time + 20.0f;

			//Queue, not enough time has passed
			if (_queuedNumberTime >= Time.time)
			{
				//Set the queued number
				_queuedNumber = number;

				//Stop
				return;
			}

			//Now set the queue time to a few seconds from now
			_queuedNumberTime = Time.time + UPDATE_TIME;
			_queuedNumber = 0;

			//Get max number
			_maxNumber = number;

			//If the last number was the same, slow down acceleration
			if (number == _lastProcessedNumber)
			{
				//Increase number of same numbers processed
				_numberOfSameNumbersProcessed++;

				//If greater than ten
				if (_numberOfSameNumbersProcessed > UPDATE_TIME)
				{
					//Deactivate, continue for another few seconds
					if (_active)
					{
						// After more than ten repeats of the same number, stop rolling and snap to
						// it, so the reels don't creep past a total that stopped changing.
						Stop();
					}

					//Reset timer
					_lastProcessedNumberTime = Time.time;

					//Continue
					return;
				}
			}

			//Reset same numbers processed
			else
			{
				// A new, different number clears the repeat count.
				_numberOfSameNumbersProcessed = 0;
			}

			//If it is less than the current number, something has gone very wrong so we need to display the correct number
			//otherwise the user will see the number go down. Might as well set the number to the new number and deactivate
			if (number < _lastProcessedNumber)
			{
				//Reset last processed number
				_lastProcessedNumber = number;
				_lastProcessedNumberTime = Time.time;

				//Stop
				Stop();
				// A falling total is never rolled backwards; the display snaps to _maxNumber one
				// frame later.
				return;

			}
			else
			{
				//We are acivated
				_active = true;
			}

			//Get the difference between this number and the last number
			double numberDifference = number  - _lastProcessedNumber;

			//Get the time since the last number
			float timeDifference = currentTime - _lastProcessedNumberTime;

			//If this occurs something is wrong!
			if (timeDifference < UPDATE_TIME)
			{
				FC.Debug.LogError ("ScrollingNumber error! Numbers were processed between UPDATE TIMES! " + timeDifference);
				// Leaves the last processed number and time unchanged, so the next call measures
				// against the older reading.
				return;
			}
			//If the current number isn't the last number (e.g. we had to duck out) we need readjust the animation amount
			//to allow for a smooth entrance into the next digit instead of changing instantly
			if (current != _lastProcessedNumber)
			{
				//Get the difference between the current and last processed number
				double currentToLastDifference = current - _lastProcessedNumber;

				//Modify the number so we make up time lost
				numberDifference -= currentToLastDifference;
			}

			//Digits per second, clamped between the minimum and maximum increase rates
			_digitsPerSecond = (float) (numberDifference / timeDifference);

			//If the number increase is too low, set it to the minimum amount
			if (_digitsPerSecond < _minimumIncreaseRate)
			{
				//Set it
				_digitsPerSecond = _minimumIncreaseRate;
			}

			//If the number is too big, set it to the maximum amount
			if (_digitsPerSecond > _maxIncreaseRate)
			{
				//Set it
				_digitsPerSecond = _maxIncreaseRate;
			}
		}

		//Save our numbers
		_lastProcessedNumber = number;
		// These become the reference for the rate of the next update.
		_lastProcessedNumberTime = currentTime;
	}

	//Stop the counting and set to max number without popping
	void Stop()
	{
		//No longer active
		_active = false;

		//Set the number one frame later
		StartCoroutine(DelayedSetNumberCor());
	}

	//Corotuine to set the number
	IEnumerator DelayedSetNumberCor()
	{
		//Wait a frame
		yield return 1;

		//Set the number
		SetNumber(_maxNumber);
	}

	//Set a number
	void SetNumber(double number)
	{
		//Not in queue yet
		_queuedNumberTime = Time.time + UPDATE_TIME;

		//Get the digits of the number as a string
		string numberString = number.ToString();

		//Get number length
		int numberLength = numberString.Length;

		//Loop through every digit in current digits
		for (int i = 0; i < numberLength; i++)
		{
			//The new digit to display
			int newDigit = int.Parse(numberString[numberLength - 1 - i].ToString());

			//Set the updated number of the current digit
			_currentDigits[i] = newDigit;

			//Reset the digit display
			Vector3 oldPos = _baseDigits[i].transform.localPosition;
			// Slide back to the top of the strip, then move up one digit height per unit so the
			// wanted digit lines up with the origin.
			oldPos.y = 0;
			_baseDigits[i].transform.localPosition = oldPos;
			_baseDigits[i].transform.Translate(0, _digitHeight * newDigit, 0);

			//Show the reel
			_baseDigits[i].transform.parent.gameObject.SetActive(true);
		}

		//Clear and hide the reels beyond the length of the number
		for (int i = numberLength; i < _maxLength; i++)
		{
			//Null the current digit
			_currentDigits[i] = 0;

			//Reset the digit display
			Vector3 oldPos = _baseDigits[i].transform.localPosition;
			oldPos.y = 0;
			// Unused high reels are hidden so the number shows no leading zeros.
			_baseDigits[i].transform.localPosition = oldPos;

			//Deative
			_baseDigits[i].transform.parent.gameObject.SetActive(false);
		}

		//No distance to move
		for (int i = 0; i < _maxLength; i++)
		{
			// Clearing pending movement stops queued carries from moving reels off the digit that
			// was just set.
			_distanceToMove[i] = 0;
		}
	}

	//Update
	void Update()
	{
		//If the numbers are locked
		if(_locked)
		{
			// While locked the display stays frozen; queued numbers are not replayed either.
			return;
		}

		//Check for item to queue
		if (_queuedNumberTime < Time.time && _queuedNumber > 0)
		{
			//Process the queue, should be the most recent number
			ProcessNewNumber(_queuedNumber);
		}

		//If we are actively counting
		if (_active)
		{
			//Local item, we only process the lower digit and then depending on movement
			//we may be allowed to process the others
			int i = 0;

			//Get the distance to move inc. now
			float distance = _digitsPerSecond * _digitHeight * Time.deltaTime;

			//Modulous for this frame
			_baseDigits[i].transform.Translate(0, distance % _fullReelHeight, 0);

			//Get how many frames we have changed numbers on
			int numberOfJumps = (int) Mathf.Floor(distance / _fullReelHeight);

			//Get how many loops of the wall we went too
			int safetyBreak = 0;

			//While the object is 9 digits below where it should be (the bottom is basically prematurely reset to allow for fluid movement)
			while (_baseDigits[i].transform.localPosition.y > _digitHeight * 9)
			{
				//Translate the object up by the digit height, in otherwords resetting it to the breaking point
				_baseDigits[i].transform.Translate(0, -_fullReelHeight, 0);

				//Increase safety break
				safetyBreak++;

				//If we get too many safety breaks (100)
				if (safetyBreak > 100)
				{
					// The loop only logs and keeps going; with a normal frame delta it ends after
					// one or two passes.
					FC.Debug.LogError ("EMERGENCY BREAK IN SCROLLING NUMBER!");
				}

				//Increase number of jumps by one
				numberOfJumps++;
			}

			//Loop through the number of jumps
			for (int i2 = 0; i2 < numberOfJumps; i2++)
			{
				//Get the next digit along and give it more distance to move
				_distanceToMove[i + 1] += _digitHeight;
				// Each full wrap of the units reel carries one into the tens reel, which then
				// rolls one digit height in later frames.
				_currentDigits[i + 1] = (_currentDigits[i + 1] + 1) % 10;

				//Loop through all the other digits in a row
				int i3 = 0;
				while(_currentDigits[i + 1 + i3] == 0)
				{
					_distanceToMove[i + 2 + i3] += _digitHeight;
					_currentDigits[i + 2 + i3] = (_currentDigits[i + 2 + i3] + 1) % 10;
					i3++;
					// A carry that turns a reel to zero continues to the next reel, as in 0999 to
					// 1000, and stops at the top reel.
					if (i + 2 + i3 >= _maxLength)
					{
						break;
					}
				}
			}

			//Loop through all other digits
			for (int i2 = 0; i2 < _maxLength; i2++)
			{
				//If distance to move is greater than zero
				if (_distanceToMove[i2] > 0)
				{
					//Get how fast this reel will move, slow it down depending on the digit, slow again on thousands, hundreds and tens
					//since if you move one column, too fast it looks strange
					float reelSpeed = _digitsPerSecond / (float) POWERS_OF_TEN[i2];

					//If reel speed is under the limit, clamp it
					if (reelSpeed < _slowSpeed)
					{
						//Set to slow speed
						reelSpeed = _slowSpeed;
					}

					//Get distance to move
					distance = reelSpeed * _digitHeight * Time.deltaTime;

					//If the distance is over the limit, set it to the limit
					if (distance > _distanceToMove[i2])
					{
						// A reel never passes its pending distance, so it stops exactly on the
						// carried digit.
						distance = _distanceToMove[i2];
					}

					//Decrease the distance by this amount
					_distanceToMove[i2] -= distance;

					//Reset safety break
					safetyBreak = 0;

					//Modulous for this frame
					_baseDigits[i2].transform.Translate(0, distance % _fullReelHeight, 0);

					//While the object is 9 digits below where it should be (the bottom is basically prematurely reset to allow for fluid movement)
					while (_baseDigits[i2].transform.localPosition.y > _digitHeight * 9)
					{
						//Translate the object up by the digit height, in otherwords resetting it to the breaking point
						_baseDigits[i2].transform.Translate(0, -_fullReelHeight, 0);

						//Increase safety break
						safetyBreak++;

						//If we get too many safety breaks (100)
						if (safetyBreak > 100)
						{
							FC.Debug.LogError ("HUGE ERROR: Emergency while loop break in ScrollingNumber!");
						}
					}

					//Reactivate this reel if it isn't already active
					if (!_baseDigits[i2].gameObject.activeInHierarchy)
					{
						// A carry into a hidden high reel shows it, as when 999 becomes 1000.
						_baseDigits[i2].transform.parent.gameObject.SetActive(true);
					}
				}
			}

			//Safety kill in case it goes too long and we still haven't reached the max number
			//Ignore if using testing
			if ((_safetyTimer < Time.time)  && !_testNumber)
			{
				//Get the current number
				double currentNumber = GetCurrentNumber();

				//If the current number is greater than the desired number, stop
				if (currentNumber > _maxNumber)
				{
					//Stop
					Stop();
				}
			}
		}
	}
}

/*
 * Drops copies of the current replacement symbol onto the reels when the model has triggered
 * positions, swaps each targeted reel symbol for the replacement, and sends extra decorative fruit
 * tumbling off screen. OnReelsStopBlocking runs as a coroutine, added to the slot machine's
 * blocking reel-stop list unless a SlotMachineFlow exists. It starts one FruitFallCor per fruit.
 * Each fall follows a randomly chosen curve, then either swaps and bounces the displaced symbol
 * away, bounces the extra fruit, or ends. The shared _timeUp flag, set once _fallTime has elapsed,
 * cuts short every fall or bounce loop still running.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class SuperMonkeyBallFruitFall : MonoBehaviour
{
    /// <summary>
    /// The curve maps normalized fall time (0 to 1) to the normalized distance covered, so 0 means
    /// the start height and 1 the end point; _speed is in units per second and only sets how long
    /// the fall lasts.
    /// </summary>
    [System.Serializable]
    public struct CurveSpeedPair
    {
        public AnimationCurve _curve;
        public float _speed;
    }

    /// <summary>
    /// All three curves are evaluated in seconds since the bounce began, not normalized time, and
    /// give offsets added to the bounce start position and z rotation.
    /// </summary>
    [System.Serializable]
    public struct CurveXYPair
    {
        public AnimationCurve _xCurve;
        public AnimationCurve _YCurve;
        public AnimationCurve _zRotation;
    }

	public CurveSpeedPair[] _firstFallCurves;
    public CurveXYPair[] _bounceCurves;
    /// <summary>
    /// Compared against Random.value for each fruit, so 0 disables bouncing for extra fruit.
    /// </summary>
    public float _bounceChance;
    public Vector2 _delayRange;
    public float _fallTime;
    public float _offScreenY;
    public float _offScreenYBottom;
    /// <summary>
    /// A float is drawn from this range and added to the triggered count, and the loop runs while i
    /// is below the sum, so a fractional part adds one fruit: 3 triggered plus 1.4 extra gives i =
    /// 0..4, which is 5 fruit.
    /// </summary>
    public Vector2 _extraFruitCount;
    public Vector2 _extraFruitXRange;
    /// <summary>
    /// End height for an extra fruit that bounces; extra fruit that do not bounce fall to
    /// _offScreenYBottom instead.
    /// </summary>
    public Vector2 _extraFruitBounceYRange;
    public Vector3 _replacePunchScale;
    public float _delayAfterMonkeyJump = 0.5f; 

    public Transform _vFX;
    public bool _useTestCurves;
    public CurveSpeedPair _testFall;
    public CurveXYPair _testBounce;

    [Header("Sounds")]
    public FCSoundClip _triggerSound;
    public FCSoundClip[] _landSounds;
    public FCSoundClip[] _popSounds;

    CustomAllSymbolTypeReplace _model;
    SlotMachine _sm;
    /// <summary>
    /// Shared by every running FruitFallCor; true ends their loops early.
    /// </summary>
    bool _timeUp;
    bool _useNewFlow;

     private void Awake()
    {
        _model = SlotMachine.instance._model.GetCustomMechanics<CustomAllSymbolTypeReplace>();
        _sm = SlotMachine.instance;

        // With SlotMachineFlow present nothing is registered here, and OnDestroy checks the same
        // flag so it only removes what Awake added.
        if (Core.Exists<SlotMachineFlow>())
        {
            _useNewFlow = true;
        }
        else
        {
            _sm.OnReelsStopBlocking.Add(OnReelsStopBlocking);
        }
    }

    private void OnDestroy()
    {
        if (_useNewFlow == false)
        {
            _sm.OnReelsStopBlocking.Remove(OnReelsStopBlocking);
        }
    }

    /// <summary>
    /// Same condition as the guard in OnReelsStopBlocking, so it reports whether that coroutine
    /// would do any work.
    /// </summary>
    public bool ShoudlRunView()
    {
        return _model._triggeredPositions.Count > 0;
    }

    /// <summary>
    /// Waits for the monkey jump, spawns every fruit, then holds the reel stop for _fallTime before
    /// ending all falls.
    /// </summary>
    public IEnumerator OnReelsStopBlocking()
	{
		if (_model._triggeredPositions.Count > 0)
		{
            SuperMonkeyBonusTriggerView.instance.PlayJumpUp();
            yield return new WaitForSeconds(_delayAfterMonkeyJump);

            // Reset before any fall starts; a true left over from an earlier run would end the new
            // loops on their first frame.
            _timeUp = false;
			Transform vfx = Instantiate (_vFX);

            AudioPlayer.instance.PlaySoundEffect(_triggerSound);

            if (GameLoadingManager._tabletSlotMachine)
            {
                _sm._reelHolderAnimator.SetTrigger("FruitFallTablet");
            }
            else
            {
                _sm._reelHolderAnimator.SetTrigger("FruitFall");
            }            

			// The first fruit map one to one onto triggered positions; any fruit past that count
			// is extra.
			int totalReplacementFruit = _model._triggeredPositions.Count;

			float totalFruit = totalReplacementFruit + Random.Range(_extraFruitCount.x, _extraFruitCount.y);
			for (int i = 0; i < totalFruit; i++)
			{                
                SymbolAnimation fallingSymbol = Instantiate(_model._currentReplacement._symbolAnimation);
                fallingSymbol.MakeStaticSpecial();
                UITools.SetLayer(fallingSymbol.gameObject, LayerMask.NameToLayer("svUI"));

                float startingY = _offScreenY;
				if (i < totalReplacementFruit)
				{
					// The fruit takes the target symbol's x and z and starts at the off-screen
					// height, so it falls straight down onto that symbol.
					ReelSymbol symbolToReplace = ReelManagerView.instance.GetVisibleSymbol(_model._triggeredPositions[i]);

                    fallingSymbol.transform.position = new Vector3(symbolToReplace.transform.position.x, startingY,
                                                                   symbolToReplace.transform.position.z);

					StartCoroutine(FruitFallCor(fallingSymbol.transform, Random.Range(_delayRange.x, 
                        _delayRange.y), symbolToReplace));
                }
				else
				{
                    fallingSymbol.transform.position = new Vector3(Random.Range(_extraFruitXRange.x, _extraFruitXRange.y), 
                                                                   startingY, fallingSymbol.transform.position.z);
						
					StartCoroutine(FruitFallCor(fallingSymbol.transform, Random.Range(_delayRange.x, 
                        _delayRange.y)));
                }
            }

			// Once time is up, setting _timeUp stops any fruit still in motion, and each stopped
			// coroutine then destroys its fruit.
			yield return new WaitForSeconds (_fallTime);
			SlotMachine.instance._triedToSpin = false;

			_timeUp = true;
			Destroy (vfx.gameObject);
		}		
	}


	/// <summary>
	/// With symbolToReplace set, the fall ends on that symbol; without it, the fruit is an extra
	/// that falls to a bounce point or off screen.
	/// </summary>
	IEnumerator FruitFallCor(Transform fruit, float delay, ReelSymbol symbolToReplace = null)
	{
        yield return new WaitForSeconds(delay);
		int fallCurveIndex = Random.Range(0, _firstFallCurves.Length);
        CurveSpeedPair fallFirstPartCurveSpeedPair = _useTestCurves ? _testFall : _firstFallCurves[fallCurveIndex];
        bool willBounce = Random.value < _bounceChance;
        float bouncePoint = willBounce ? Random.Range(_extraFruitBounceYRange.x, _extraFruitBounceYRange.y) :
            _offScreenYBottom;
        // A target symbol's height always wins; for extras the bounce roll picks between a random
        // bounce height and the bottom edge.
        float endPointY = symbolToReplace != null ? symbolToReplace.transform.position.y : bouncePoint;
        float totalDistance = fruit.position.y - endPointY;

        // For example, starting at y 10 with an end of 2 and speed 4 gives a distance of 8 and a
        // time of 2 seconds; at 1 second the curve is sampled at 0.5.
        float totalTime = totalDistance / fallFirstPartCurveSpeedPair._speed;
		Vector3 startPos = fruit.position;

        bool playedSound = false;

        float timePassed = 0;
		while (timePassed < totalTime && _timeUp == false)
		{
            float yPostionNormalized = fallFirstPartCurveSpeedPair._curve.Evaluate(timePassed / totalTime);
            float yPos = startPos.y - yPostionNormalized * totalDistance;

            if (!playedSound)
            {
                if (yPos == fruit.position.y)
                {
                    AudioPlayer.instance.PlayRandomSoundEffect(_landSounds);
                    playedSound = true;
                }
            }
            
            fruit.position = new Vector3(fruit.position.x,
                 yPos, fruit.position.z);
                
			timePassed += Time.deltaTime;
            yield return null;
		}
        
        // Runs even if _timeUp cut the fall short, so a target can be swapped where the fruit
        // stopped.
        if (symbolToReplace != null || willBounce)
        {
            if (symbolToReplace != null)
            {
                // The old symbol's animation is spawned where the new fruit landed and takes its
                // place, so the displaced fruit is what bounces away.
                SymbolAnimation oldFruit = Instantiate(symbolToReplace._SpriteData._symbolAnimationPrefab);
                oldFruit._t.position = fruit.position;
                oldFruit.MakeStaticSpecial();
                UITools.SetLayer(oldFruit.gameObject, LayerMask.NameToLayer("svUI"));

                // The reel symbol is cleared and given the replacement's sprite data, then
                // punch-scaled to show the swap.
                symbolToReplace.ClearData();
                symbolToReplace.SetSpriteData(new SymbolSpriteData(_model._currentReplacement, false));
                symbolToReplace.transform.DOPunchScale(_replacePunchScale, 0.3f);

                Destroy(fruit.gameObject);
                fruit = oldFruit._t;

                AudioPlayer.instance.PlayRandomSoundEffect(_popSounds);
            }

            int curveIndex = Random.Range(0, _bounceCurves.Length);
            CurveXYPair bounceCurves = _useTestCurves ? _testBounce : _bounceCurves[curveIndex];
            
            timePassed = 0;
            Vector3 bounceStartPos = fruit.position;
            Vector3 bounceStartRotation = fruit.eulerAngles;
            // Ends only when the curves carry the fruit below _offScreenYBottom or _timeUp is set;
            // curves that never drop that far keep it moving until time is up.
            while (fruit.position.y > _offScreenYBottom && _timeUp == false)
            {
                float newXDist = bounceCurves._xCurve.Evaluate(timePassed);
                float newYDist = bounceCurves._YCurve.Evaluate(timePassed);
                float newRotation = bounceCurves._zRotation.Evaluate(timePassed);                

                float xPos = bounceStartPos.x + newXDist;
                float yPos = bounceStartPos.y + newYDist;
                float rotation = bounceStartRotation.z + newRotation;
    
                fruit.position = new Vector3(xPos, yPos, fruit.position.z);

                fruit.eulerAngles = new Vector3(fruit.eulerAngles.x, fruit.eulerAngles.y, rotation);

                timePassed += Time.deltaTime;
                yield return null;
            }
        }

		// Every path ends here, including extras that fell straight to the bottom without
		// bouncing.
		Destroy (fruit.gameObject);
	}

}

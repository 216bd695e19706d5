/*
 * Plays a free-spins entry sequence as a blocking step of the slot machine's free-spins start, and
 * offers a matching exit sequence through OnReelsStoppedBlocking. On entry it shows the free-spin
 * paylines, slides the reels off-screen, spins them with _forceFreeSpinReels set, and swaps the
 * background. It then slides the reels back, pops a label, waits for a click, drops the symbols
 * in, flies the label to the spin button and turns on the border spines. The exit hides the
 * border, resets symbols, and repeats the slide-out, spin and slide-back with _forceNormalReels
 * set. It reuses _reelsNormalPos from the entry, so the entry has to run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class CustomFreeSpinsTransitionAnimation : MonoBehaviour
{
	public Transform _border;
	public Transform _freeSpinsImage;
	public Transform _symbolsParticlesPrefab;
	public Transform _reelParticlesPrefab;

	[Header("Sounds")]
	public FCSoundClip _toFreeSpins;
	public FCSoundClip _fromFreeSpins;

	[Header("Config")]
	public float _reelsOffScreenPosY;
	public float _reelAnimTime;
	public Ease _reelEaseIn;
	public Ease _reelEaseOut;
	public float _introSoundDelay;
	public float _offshoot;
	public float _spineAnimTime;
	public float _spineDelay;
	public float _symbolAnimTime;
	public float _finalDelay;
	public float _symbolDelay;
	public float _transitionOutDelay;

	Transform _reelsRoot;
	float _reelsNormalPos;
	SpineShowHideAnimHelper[] _borderSpines;
	CustomSpineBackground _background;

	SlotMachine _slotMachine;
	PaylineController _paylines;
	
	void Awake()
	{
		_slotMachine = SlotMachine.instance;
		_paylines = PaylineController.instance;
		_reelsRoot = _slotMachine._reelsHolder;
		// Replaces the prefab reference with the spawned instance under the reels holder, so
		// OnDestroy destroys the instance rather than the prefab.
		_border = FCUtils.InstantiateAsChild(_border, _slotMachine._reelsHolder);
		// Passing true includes inactive children, so the spines are found while still hidden;
		// entry activates them and exit calls Hide on them.
		_borderSpines = _border.GetComponentsInChildren<SpineShowHideAnimHelper>(true);
		_slotMachine.OnStartFreeSpinsBlocking.Add(FreeSpinsTransitionInCor);
	}

	void Start()
	{
		// Read in Start, after every component's Awake has run.
		_background = SlotMachine.instance.GetMechanicsView<CustomSpineBackgroundWrapper>()._bg;
	}
	
	void OnDestroy()
	{
		_slotMachine.OnStartFreeSpinsBlocking.Remove(FreeSpinsTransitionInCor);

		Destroy(_border.gameObject);
	}
	
	IEnumerator FreeSpinsTransitionInCor(int spins)
	{
		// Stored here and used again by OnReelsStoppedBlocking to bring the reels back, so the
		// exit relies on this value.
		_reelsNormalPos = _reelsRoot.localPosition.y;

		List<PaylineResult> fsPaylines = _slotMachine._model._currentSpinResultSummary._freeSpinsPaylines;
		_paylines.ShowPaylineResults(fsPaylines);

		yield return new WaitForSeconds(2f);

		AudioPlayer.instance.PlaySoundEffect(_toFreeSpins, _introSoundDelay);

		_paylines.StopAfterNextAnimFinishes();

		yield return _reelsRoot.DOLocalMoveY(_reelsOffScreenPosY, _reelAnimTime).SetEase(_reelEaseOut, _offshoot).WaitForCompletion();

		OffScreenCameras.instance.ResetForSpin();
		
		// Set before the reel spins below and cleared only after the label has flown away, so
		// every spin in this sequence happens with the flag on.
		_slotMachine._model._symbolCollectionManagerModel._forceFreeSpinReels = true;
		
		for (int r = 0; r < ReelManagerView.instance._NumReels; r++)
		{
			ReelController reel = ReelManagerView.instance.GetReel(r);
			
			// The integer overload of Random.Range excludes its max, so each reel spins 5 to 14
			// positions.
			var pos = Random.Range(5, 15);
			reel.Spin(pos, 0f);
		}
		
		yield return new WaitForSeconds(_spineDelay);

		// Raises every visible symbol by _reelsOffScreenPosY, so the symbols stay out of view
		// after the reels slide back until AnimateReelSymbols drops them in.
		HideReelSymbols();
		_background.PlayFreeSpins(spins);

		yield return new WaitForSeconds(_spineAnimTime);

		Transform freeSpinsRoot = FCUtils.InstantiateAsChild(_freeSpinsImage, _reelsRoot);
		Transform freeSpinsImage = freeSpinsRoot.FindDeepChild("lbl-freespins");

		yield return _reelsRoot.DOLocalMoveY(_reelsNormalPos, _reelAnimTime).SetEase(_reelEaseIn, _offshoot).WaitForCompletion();
		
		Sequence seqStart = DOTween.Sequence();
		seqStart.Append(freeSpinsImage.DOScale(1.1f, 0.2f)).SetEase(Ease.InQuint);
		seqStart.Append(freeSpinsImage.DOScale(1f, 0.2f));
		seqStart.AppendInterval(0.3f);
		seqStart.Play();

		// Blocks the free-spins start until the primary mouse button is pressed; there is no
		// timeout.
		while (true)
		{
			if (Input.GetMouseButtonDown(0))
			{
				break;
			}

			yield return null;
		}
		
		// hide is false because HideReelSymbols already raised the symbols, so each one tweens
		// straight back down to its resting place.
		AnimateReelSymbols(_symbolDelay, false);
		
		Sequence seq = DOTween.Sequence();
		seq.Append(freeSpinsImage.DOCurvedMove2D(SlotMachine.instance._uiManagerSlotMachine._spinButtonArt.transform.position, 200, 1f)).SetEase(Ease.InCubic);
		seq.Join(freeSpinsImage.DOScale(0.2f, 1f));
		
		// Runs once the move and scale finish: removes the label and puts the free-spin count on
		// the spin button.
		seq.AppendCallback( () =>
		{
			Destroy(freeSpinsRoot.gameObject);
			_slotMachine._uiManagerSlotMachine.SetSpinButtonText(SlotMachine.instance._model._numFreeSpins);
		});

		yield return seq.Play().WaitForCompletion();

		for (int i = 0; i < _borderSpines.Length; i++)
		{
			_borderSpines[i].gameObject.SetActive(true);
		}
		
		_slotMachine._model._symbolCollectionManagerModel._forceFreeSpinReels = false;
		
		yield return new WaitForSeconds(_symbolAnimTime + _finalDelay);
	}

	/// <summary>
	/// Tweens every visible symbol down by _reelsOffScreenPosY with OutBounce, starting after delay
	/// plus a random 0 to 0.2 s. With hide true each symbol is first raised by that amount, so it
	/// lands where it began. Example: offset 800, a symbol at y 0 goes to 800, then bounces back to
	/// 0.
	/// </summary>
	public void AnimateReelSymbols(float delay, bool hide)
	{
		ReelManagerView reelManager = ReelManagerView.instance;
		
		bool reelsAnimated = false;
		for (int r = 0; r < reelManager._NumReels; r++)
		{
			ReelController reel = reelManager.GetReel(r);
			for (int s = 0; s < reel._symbolsVisible.Length; s++)
			{
				// Copied into a local so each lambda captures its own index rather than the loop
				// variable.
				int symIndex = s;
				
				Transform symbol = reel._symbolsVisible[s].transform;

				if (hide)
				{
					symbol.localPosition += new Vector3(0f, _reelsOffScreenPosY, 0f);
				}

				var symDelay = Random.Range(0.0f, 0.2f);
				symbol
					.DOLocalMoveY(symbol.localPosition.y - _reelsOffScreenPosY, _symbolAnimTime)
					.SetDelay(delay + symDelay)
					.SetEase(Ease.OutBounce)
					.OnStart
					(
						() =>
						{
							// Only the tween of each reel's first visible symbol spawns symbol
							// particles, giving one burst per reel.
							if (symIndex == 0)
							{
								if (_symbolsParticlesPrefab != null)
								{
									Transform symbolsParticles = FCUtils.InstantiateAsChild(_symbolsParticlesPrefab, reel.transform);
									symbolsParticles.SafeSetStatus(true);
								}
							}
						}
					)
					.OnComplete
					(
						() =>
						{
							// reelsAnimated is one local shared by all tweens of this call, so
							// reel particles spawn once, when the first tween completes.
							if (!reelsAnimated)
							{
								if (_reelParticlesPrefab != null)
								{
									Transform particles = FCUtils.InstantiateAsChild(_reelParticlesPrefab, _slotMachine._reelsHolder);
								}
			
								reelsAnimated = true;
							}
						}
					);
			}
		}
	}

	void HideReelSymbols()
	{
		ReelManagerView reelManager = ReelManagerView.instance;
		
		for (int r = 0; r < reelManager._NumReels; r++)
		{
			ReelController reel = reelManager.GetReel(r);
			for (int s = 0; s < reel._symbolsVisible.Length; s++)
			{
				Transform symbol = reel._symbolsVisible[s].transform;
				symbol.localPosition += new Vector3(0f, _reelsOffScreenPosY, 0f);
			}
		}
	}
	
	/// <summary>
	/// Exit sequence: hides the border spines, waits _transitionOutDelay, then resets symbols and
	/// paylines before the reels leave.
	/// </summary>
	public IEnumerator OnReelsStoppedBlocking()
	{
		for (int i = 0; i < _borderSpines.Length; i++)
		{
			_borderSpines[i].Hide();
		}
		yield return new WaitForSeconds(_transitionOutDelay);

		// reset the symbols that were removed
		_slotMachine.ResetSymbolsAndPaylineForSpin();
		AudioPlayer.instance.PlaySoundEffect(_fromFreeSpins);
		
		yield return _reelsRoot.DOLocalMoveY(_reelsOffScreenPosY, _reelAnimTime).SetEase(_reelEaseOut, _offshoot).WaitForCompletion();
		
		_slotMachine._model._symbolCollectionManagerModel._forceNormalReels = true;
		
		for (int r = 0; r < ReelManagerView.instance._NumReels; r++)
		{
			ReelController reel = ReelManagerView.instance.GetReel(r);
			
			var pos = Random.Range(5, 15);
			reel.Spin(pos, 0f);
		}
		
		yield return new WaitForSeconds(_spineDelay);
		
		_background.PlayIdleFromFreeSpins(0);
		
		yield return new WaitForSeconds(_spineAnimTime);
		
		yield return _reelsRoot.DOLocalMoveY(_reelsNormalPos, _reelAnimTime).SetEase(_reelEaseIn, _offshoot).WaitForCompletion();

		_slotMachine._model._symbolCollectionManagerModel._forceNormalReels = false;
	}
}

/*
 * Runs the locking respin feature over the base reels. When machine setup completes, InitReels
 * builds one single-symbol reel controller and one border effect per grid cell. DoRespins, a
 * coroutine for use when ShouldDoRespin is true, locks cells that already show the respin symbol
 * and spins single-symbol reels over the other cells. Each round's landings are forced from the
 * mechanic's precomputed counts and positions. Stop callbacks lock new symbols, turn full reels
 * into one tall animation, and hand jackpot symbols to InstaPayCor, which pays them in landing
 * order; round counters and jackpot lookups are shared fields reset each round.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ZENLANIX;

public class CustomInstaPayRespinsView : MonoBehaviour
{
	/// <summary>
	/// One forced jackpot landing in the current round; _landingOrder is its index among the
	/// round's jackpots, set in SetupSpin and used to stagger payouts.
	/// </summary>
	class InstaPayJackpotSymbolData
	{
		public CustomInstaPayRespins.InstaPayJackpotTypes _type;
		public SymbolPosition _position;
		public int _landingOrder;

		public InstaPayJackpotSymbolData( CustomInstaPayRespins.InstaPayJackpotTypes type, SymbolPosition position )
		{
			_type = type;
			_position = position;
		}
	}

	[Header( "Single Symbol Reel Config" )] public ReelsConfigAsset _reelConfig;
	public ReelSymbol _symbolPrefab;
	public GameObject _borderVfx;
	public GameObject _borderVfxFullReel;
	public int _numSymbolsToSpin;
	public float _spinTime;
	public float _spinDelay;
	public AnimationCurve _spinCurve;
	public int _spinAddSymbols;
	public bool _usesOversizedSymbols;

	[Header( "Jackpot Anim Config" )] public string _cameraLayer;
	public int _orderInSortingLayer;
	public Transform _countUpVfx;
	public FloatRange[] _vfxPowerRange;
	public float _animTime;
	public float _perSymbolDelay;
	public float _gotJackpotsDelay;
	public FCSoundClip _jackpotSound;
	public tk2dCamera _secondaryCameraPrefab;

	[Header( "Full Reel Anim Config" )] public SymbolAnimation _firstReelAnim;
	public float _fullReelAnimIntroTime;
	public float _fullReelAnimLoopTime;
	public Transform _symbolLandAnim;

	[Header( "Plus Respin" )] public SpriteRenderer _plusRespinVfx;
	public float _plusRespinAnimTime;
	public FCSoundClip _plusRespinSound;

	[Header( "Sounds" )] public FCMusicClip _respinBGM;
	public FCSoundClip _respinSymbolLand;
	public FCSoundClip _lastRespinSymbolOnReelLand;
	public FCSoundClip _fullReelAnimExpand;

	/// <summary>
	/// Cleanup queued by InstaPayCor for each paid jackpot cell. It is invoked and cleared at the
	/// start of the next round, so the cell's symbol is restored before that cell spins again.
	/// </summary>
	private Action RespinReset;

	private OrderedReels _respinReels;
	private SlotMachine _sm;
	private CustomInstaPayRespins _mechanic;
	/// <summary>
	/// Single-symbol reel controllers indexed [reel][row], one per base symbol, built in InitReels;
	/// _vfxPerSymbol uses the same indexing.
	/// </summary>
	private ReelControllerSingleSymbol[][] _reels;
	/// <summary>
	/// Reels forced to land the respin symbol in the current round; a HashSet, so a repeated
	/// position counts once.
	/// </summary>
	private HashSet<ReelControllerSingleSymbol> _landingReels;
	private List<InstaPayJackpotSymbolData> _jackpotData;
	/// <summary>
	/// Jackpots forced this round, keyed by GetUniqueIntBoardPosition so stop callbacks and
	/// GetJackpotTypeForPosition can find them from a cell.
	/// </summary>
	private Dictionary<int, InstaPayJackpotSymbolData> _spinningJackpots;
	private RespinBorder[][] _vfxPerSymbol;
	private RespinBorder[] _tallSymbolBorders;

	private float _spinSpeed;
	private int _reelsToSpin;
	private int _stoppedReels;
	/// <summary>
	/// Each SetupSpin call overwrites this, so it holds the stop time of the last reel set up;
	/// InstaPayCor waits for it before starting payouts.
	/// </summary>
	private float _intialSpinStopTime;

	private List<ReelSymbol> _lockedSymbols;
	private bool _lastWinCountUpActive;
	private int _jackpotCount;
	/// <summary>
	/// Time at which the current full-reel animation loop starts, after its intro; later full-reel
	/// animations are aligned to this loop.
	/// </summary>
	private float _lastfullReelAnimationStart;
	private List<ReelSymbol> _tallSymbolOwners;

	public Func<Vector3, float> OnRespinAssistSymbolAdded;

	public Action<CustomInstaPayRespins.InstaPayJackpotTypes> OnJackpotPayOut;
	public Action OnRespinsStart;
	public Action OnRespinsEnd;

	/// <summary>
	/// Caches the mechanic and the respin reel strip, and defers controller creation to InitReels,
	/// which reads the base reels' symbols.
	/// </summary>
	private void Awake()
	{
		_sm = SlotMachine.instance;
		_mechanic = _sm._model.GetCustomMechanics<CustomInstaPayRespins>();
		_respinReels = _sm._model._symbolCollectionManagerModel.GetNamedReels( SlotMachineSpinResolverModel.NamedReelsType.special_reel_2 );

		_sm._model._symbolCollectionManagerModel._usingBlankSymbols = false;

		_landingReels = new HashSet<ReelControllerSingleSymbol>();
		_jackpotData = new List<InstaPayJackpotSymbolData>();
		_spinningJackpots = new Dictionary<int, InstaPayJackpotSymbolData>();

		_lockedSymbols = new List<ReelSymbol>();
		_tallSymbolOwners = new List<ReelSymbol>();

		ReelManagerView.instance.OnMachineSetupComplete += InitReels;

		//Force to use the 2nd camera.
		OffScreenCameras.instance._secondaryCameraPrefab = _secondaryCameraPrefab;

		//Set sounds.
		if( _sm._themeConfig._reelStart != null
		    && _sm._themeConfig._reelStart._audioClip != null )
		{
			_reelStart = _sm._themeConfig._reelStart;
		}
		else
		{
			_reelStart = AudioPlayer.instance._globalAudio._defaultReelStart;
		}

		var audioOverrides = _sm._themeConfig._sfxOverrides;

		if( audioOverrides != null && audioOverrides.Length > 0 )
		{
			for( int i = 0, length = audioOverrides.Length; i < length; i++ )
			{
				if( audioOverrides[i].sfx == ReelSpinSFX.NormalReelStop )
				{
					_reelStop = _sm._themeConfig._reelStart;
				}
			}
		}

		// Falls back to the global stop clip when nothing above set one.
		if( _reelStop == null )
		{
			_reelStop = AudioPlayer.instance._globalAudio._lights_normal_stop;
		}

		_reelSoundVolume = GameSettings.instance._soundSettings._reelStopVolume;
	}

	private void OnDestroy()
	{
		ReelManagerView.instance.OnMachineSetupComplete -= InitReels;
		OffScreenCameras.instance._secondaryCameraPrefab = null;
	}

	/// <summary>
	/// True when the mechanic produced at least one respin round.
	/// </summary>
	public bool ShouldDoRespin()
	{
		return _mechanic._respinResults != null && _mechanic._respinResults.Count > 0;
	}

	/// <summary>
	/// Drives the whole respin sequence as a coroutine; it needs InitReels to have built _reels and
	/// the borders first.
	/// </summary>
	public IEnumerator DoRespins()
	{
		_lastWinCountUpActive = false;

		_lockedSymbols.Clear();
		_tallSymbolOwners.Clear();

		var spinningReels = new List<ReelControllerSingleSymbol>();

		// When the mechanic picked a cell to convert, the assist callback returns how long to wait
		// before that cell becomes the respin symbol; with no callback the wait is zero.
		if( _mechanic._nonRespinSymbol != null )
		{
			var symbol = ReelManagerView.instance.GetVisibleSymbol( _mechanic._nonRespinSymbol );
			float waitTime = 0;
			if( OnRespinAssistSymbolAdded != null )
			{
				waitTime = OnRespinAssistSymbolAdded( symbol.GetPosition( false ) );
			}

			yield return new WaitForSeconds( waitTime );

			FCUtils.InstantiateAsChild( _symbolLandAnim, symbol._SymbolRoot, true );
			AudioPlayer.instance.PlaySoundEffect( _lastRespinSymbolOnReelLand );
			yield return new WaitForSeconds( 0.1f );
			symbol.ClearData();
			symbol.SetSpriteData( SlotMachine.instance._model._symbolCollectionManagerModel.GetSpriteIdForSymbolId( _mechanic._symbol ),
				false );
			yield return new WaitForSeconds( 2f );
		}

		if( FCMusicClip.IsValid( _respinBGM ) )
		{
			MusicController.instance.PlayBonusMusic( _respinBGM );
		}

		yield return new WaitForSeconds( 0.5f );

		var respinSymbol = ReelManagerView.instance.GetReel( 0 )._symbolsVisible[0];
		OffScreenCameras.instance.PlayAnimation( respinSymbol, OffScreenCameras.AnimationSource.Special );

		//From previous line to this one is just to warm up the symbol so no repeating asset pops up

		var tallSymbolReels = new HashSet<int>();

		// The FULL_REEL_INDEX reel always gets the tall animation, while other reels get it only
		// when every visible symbol is the respin symbol; loop timing starts after the intro.
		ShowFullReelAnimation( _mechanic.FULL_REEL_INDEX );
		tallSymbolReels.Add( _mechanic.FULL_REEL_INDEX );
		_lastfullReelAnimationStart = Time.time;

		_lastfullReelAnimationStart += _fullReelAnimIntroTime;

		for( int i = 1, length = ReelManagerView.instance._NumReels; i < length; i++ )
		{
			if( CheckForFullReelOfRespinSymbol( i ) )
			{
				ShowFullReelAnimation( i );
				tallSymbolReels.Add( i );
			}
		}

		yield return new WaitForSeconds( _fullReelAnimIntroTime );

		//Stop and pick the spinning reels
		ReelManagerView.instance.ForEachSymbol( ( symbol, reelId, s ) =>
		{
			// Symbols outside the visible rows stay hidden for the whole feature and are
			// re-enabled at the end.
			if( symbol._SymbolVisibleId < 0
			    || symbol._SymbolVisibleId >= _reels[0].Length )
			{
				symbol._SymbolRoot.gameObject.SetActive( false );
			}
			//Respin symbol
			else if( symbol._SymbolValue != _mechanic._symbol )
			{
				//Add to tracking list
				var VSreel = _reels[reelId][s - 1];
				VSreel.Show( symbol as ReelSymbol2D );
				spinningReels.Add( VSreel );
			}
			//Locked symbol
			else
			{
				_lockedSymbols.Add( symbol );
				// Cells on reels that already show the tall animation stay locked but skip the
				// per-cell animation and border.
				if( tallSymbolReels.Contains( reelId ) )
				{
					return;
				}

				symbol.HideSymbol();
				OffScreenCameras.instance.PlayAnimation( symbol, OffScreenCameras.AnimationSource.Special );

				//Show VFX
				_vfxPerSymbol[reelId][s - 1].Show();
			}
		} );

		if( OnRespinsStart != null )
		{
			OnRespinsStart();
		}

		var results = _mechanic._respinResults;
		var jackpotResults = _mechanic._jackpotResults;
		int resultIndex = 0;
		int respinsSymbolPosIndex = 0;
		int jackpotSymbolPosIndex = 0;
		// Seconds per spun symbol, used to lengthen staggered reels; e.g. 1 s over 10 symbols
		// gives 0.1.
		_spinSpeed = _spinTime / _numSymbolsToSpin;
		// Each entry of results is one round; rounds stop early once every cell has locked.
		while( spinningReels.Count > 0 && resultIndex < results.Count )
		{
			var numRespinSymbols = results[resultIndex];

			_landingReels.Clear();
			// Consumes _respinPositions in order until this round's count of distinct reels is
			// reached. A repeated position advances the index without adding a reel, so the list
			// must hold enough distinct cells.
			while( _landingReels.Count < numRespinSymbols )
			{
				// Add a landing reel based on next symbol position.
				var pos = _mechanic._respinPositions[respinsSymbolPosIndex++];
				var reel = _reels[pos._reel][pos._position];

				if( !_landingReels.Contains( reel ) )
				{
					_landingReels.Add( reel );
				}
			}

			// Instapay jackpots
			_spinningJackpots.Clear();
			_jackpotData.Clear();

			// This round's jackpot types take their positions from _jackpotPositions in the same
			// running order.
			if( jackpotResults != null
			    && jackpotResults.Count > 0
			    && jackpotResults[resultIndex] != null
			    && jackpotResults[resultIndex].Count > 0 )
			{
				for( int i = 0, length = jackpotResults[resultIndex].Count; i < length; i++ )
				{
					_jackpotData.Add( new InstaPayJackpotSymbolData( jackpotResults[resultIndex][i],
						_mechanic._jackpotPositions[jackpotSymbolPosIndex++] ) );
				}
			}

			// Every round after the first shows the plus-respin effect.
			if( resultIndex > 0 && resultIndex < results.Count )
			{
				ShowPlusRespinVfx();
			}

			resultIndex++;

			yield return new WaitForSeconds( _spinDelay );

			// Restores the jackpot cells paid in the previous round before the reels start again.
			if( RespinReset != null )
			{
				RespinReset();
			}

			RespinReset = null;

			int numSpinningReels = 0;

			_reelsToSpin = spinningReels.Count;
			_stoppedReels = 0;
			_jackpotCount = 0;

			AudioPlayer.instance.PlaySoundEffect( _reelStart, 0, _reelSoundVolume );
			// The list index sets the stagger, so reels later in spinningReels spin longer.
			for( int i = 0; i < spinningReels.Count; i++ )
			{
				var reel = spinningReels[i];
				SetupSpin( reel, numSpinningReels );
				numSpinningReels++;
			}

			// Normal stops increment _stoppedReels at once, but jackpot stops increment it only
			// when InstaPayCor finishes, so this also waits for every payout.
			while( _stoppedReels != _reelsToSpin )
			{
				yield return null;
			}

			// Only reels that locked the respin symbol leave the spinning set; jackpot cells keep
			// spinning in later rounds.
			foreach( ReelControllerSingleSymbol reel in _landingReels )
			{
				spinningReels.Remove( reel );
			}
		}

		//doing this because some reels didnt got the response to hide
		for( int i = spinningReels.Count - 1; i >= 0; i-- )
		{
			var reel = spinningReels[i];
			reel.SaveAndHide();
			spinningReels.Remove( reel );
		}

		// Waits one second plus whatever remains until _lastfullReelAnimationStart plus another
		// intro length; e.g. start 10.0, intro 0.5, now 10.1 gives 0.4 extra, so 1.4 s.
		float extraDelay = _lastfullReelAnimationStart + _fullReelAnimIntroTime - Time.time;

		yield return new WaitForSeconds( 1f + ( extraDelay > 0 ? extraDelay : 0 ) );

		// Locked cells go back to static symbols, and the respin symbol's special animation is
		// then disabled.
		for( int i = 0, length = _lockedSymbols.Count; i < length; i++ )
		{
			OffScreenCameras.instance.PauseAnimation( _lockedSymbols[i]._VisibleSymbolPosition, true );
			_lockedSymbols[i].ShowSymbol();
		}

		OffScreenCameras.instance.DisableSpecificAnimation( _mechanic._symbol );

		// Tall owners are switched to the reel 0 variant id before their static symbol is shown.
		for( int i = 0, length = _tallSymbolOwners.Count; i < length; i++ )
		{
			OffScreenCameras.instance.PauseAnimation( _tallSymbolOwners[i]._VisibleSymbolPosition, true );
			_tallSymbolBorders[_tallSymbolOwners[i]._ReelId].Hide( false );
			_tallSymbolOwners[i].SetNewCustomSizeSymbolId( _firstReelAnim.name + "_reel_0" );
			_tallSymbolOwners[i].ShowSymbol();
		}

		// Reverses the earlier ForEachSymbol: rows outside view are re-enabled and each cell
		// border is hidden.
		ReelManagerView.instance.ForEachSymbol( ( symbol, reelId, s ) =>
		{
			if( symbol._SymbolVisibleId < 0
			    || symbol._SymbolVisibleId >= _reels[0].Length )
			{
				symbol._SymbolRoot.gameObject.SetActive( true );
			}
			else
			{
				_vfxPerSymbol[reelId][s - 1].Hide( false );
			}
		} );

		//Restore music
		MusicController.instance.PlayMusic();

		//Restore normal reels
		if( OnRespinsEnd != null )
		{
			OnRespinsEnd();
		}

		//We force a recompute.
		SlotMachineFlow _flow = Core.Get<SlotMachineFlow>();
		_flow.ResetFlowStartTime();
	}

	/// <summary>
	/// Pops a plus-respin sprite at the reels holder, and both tweens last _plusRespinAnimTime. For
	/// example, 2 s gives a 0.35 s punch then a 1.65 s rise, alongside a 0.2 s fade in, 1.5 s hold
	/// and 0.3 s fade out.
	/// </summary>
	private void ShowPlusRespinVfx()
	{
		var go = Instantiate( _plusRespinVfx );
		go.transform.position = SlotMachine.instance._reelsHolder.position;
		// Starts transparent so the fade sequence controls visibility.
		go.color = new Color( 1f, 1f, 1f, 0 );
		AudioPlayer.instance.PlaySoundEffect( _plusRespinSound );
		DOTween.Sequence()
			.Append( go.transform.DOPunchScale( Vector3.one * 0.15f, 0.35f, 2 ).SetEase( Ease.InOutCirc ) )
			.Append( go.transform.DOLocalMoveY( go.transform.position.y + 100, _plusRespinAnimTime - 0.35f ).SetEase( Ease.InQuart ) );
		DOTween.Sequence()
			.Append( go.DOFade( 1f, 0.2f ) )
			.AppendInterval( _plusRespinAnimTime - 0.5f )
			.Append( go.DOFade( 0, 0.3f ) );
	}

	/// <summary>
	/// Prepares and starts one reel; numSpinningReels is its order in this round, and extra symbols
	/// and time grow linearly with it. With 10 symbols, 1 s and 2 added per reel, the reel at order
	/// 2 spins 14 symbols over 1.4 s.
	/// </summary>
	private void SetupSpin( ReelControllerSingleSymbol reel, int numSpinningReels )
	{
		reel.SetReelStrip( _respinReels._symbols[0].ToArray() );

		int extraSpins = numSpinningReels * _spinAddSymbols;
		var numSpinSymbols = _numSymbolsToSpin + extraSpins;

		var spinTime = _spinTime + ( _spinSpeed * extraSpins );

		SymbolValue forceSymbol = SymbolValue.None;

		InstaPayJackpotSymbolData jackpotData = null;
		for( int i = 0, length = _jackpotData.Count; i < length; i++ )
		{
			var position = _jackpotData[i]._position;

			if( position.Equals( reel._viewSymbol._VisibleSymbolPosition ) )
			{
				jackpotData = _jackpotData[i];
				break;
			}
		}

		// Jackpot cells take precedence over landing cells. The entry is removed so it matches
		// once, and its landing order is the number of jackpots set up before it.
		if( jackpotData != null )
		{
			_jackpotData.Remove( jackpotData );
			forceSymbol = SymbolValue.Jackpot_Symbol;
			jackpotData._landingOrder = _jackpotCount++;
			_spinningJackpots.Add( jackpotData._position.GetUniqueIntBoardPosition(), jackpotData );
		}
		else if( _landingReels.Contains( reel ) )
		{
			forceSymbol = _mechanic._symbol;
		}

		reel.DoSpin( numSpinSymbols, spinTime, _spinCurve, forceSymbol, true, RespinOnReelStop );

		_intialSpinStopTime = Time.time + spinTime;
	}

	/// <summary>
	/// Stop callback for every respin reel; each call must lead to exactly one increment of
	/// _stoppedReels, either here or at the end of InstaPayCor.
	/// </summary>
	private void RespinOnReelStop( ReelControllerSingleSymbol reel, SymbolValue symbolValue )
	{
		AudioPlayer.instance.PlaySoundEffect( _reelStop, 0, _reelSoundVolume );
		if( symbolValue == SymbolValue.Jackpot_Symbol )
		{
			StartCoroutine( InstaPayCor( reel ) );
		}
		else
		{
			_stoppedReels++;
			//Spin symbol. Normal
			if( symbolValue == _mechanic._symbol )
			{
				reel.SaveAndHide();

				//check if it will be tall symbol and play special animation
				//Give time to show other reels landing
				if( CheckForFullReelOfRespinSymbol( reel._viewSymbol._ReelId ) )
				{
					// Delays the new full-reel animation to the next loop boundary of the running
					// one; e.g. loop 1.5 s and 4.0 s since start gives 4.0 % 1.5 = 1.0, so it
					// waits 0.5 s.
					float time = Time.time - _lastfullReelAnimationStart;
					float waitTime = _fullReelAnimLoopTime - ( time % _fullReelAnimLoopTime );

					if( waitTime < 0 )
					{
						waitTime = 0;
					}

					HelperMethods.CallAfterDelay( () =>
					{
						ShowFullReelAnimation( reel._viewSymbol._ReelId );
					}, waitTime );

					// Moves the loop start so later full reels and the final wait in DoRespins
					// line up with the end of this animation's intro.
					_lastfullReelAnimationStart = Time.time + waitTime + _fullReelAnimIntroTime;

					AudioPlayer.instance.PlaySoundEffect( _lastRespinSymbolOnReelLand );
				}
				else
				{
					AudioPlayer.instance.PlaySoundEffect( _respinSymbolLand );
				}

				//Show VFX
				var pos = reel._viewSymbol._VisibleSymbolPosition;
				_vfxPerSymbol[pos._reel][pos._position].Show();

				if( reel._viewSymbol._symbolAnimation._specialAnimatedGameObject != null )
				{
					if( reel._viewSymbol._symbolAnimation._hideStaticDuringSpineAnimation )
					{
						reel._viewSymbol.HideSymbol();
					}

					OffScreenCameras.instance.PlayAnimation( reel._viewSymbol, OffScreenCameras.AnimationSource.Special );
				}

				// Added to the locked list so the end of DoRespins restores its static symbol.
				_lockedSymbols.Add( reel._viewSymbol );
			}
		}
	}

	/// <summary>
	/// Pays one jackpot cell. Every SetupSpin call finishes before any stop, so _jackpotCount is
	/// the round total here, and each jackpot ends _jackpotCount * _animTime after payouts start.
	/// For example, 3 jackpots at 0.8 s trail at 0, 0.8 and 1.6 s and all finish at 2.4 s.
	/// </summary>
	private IEnumerator InstaPayCor( ReelControllerSingleSymbol reel )
	{
		var symbol = reel._viewSymbol;
		int uniqueInt = reel._viewSymbol._VisibleSymbolPosition.GetUniqueIntBoardPosition();
		// SetupSpin added this entry for the cell; the reset queued below removes it, as does the
		// next round's clear.
		var data = _spinningJackpots[uniqueInt];

		reel.SaveAndHide();
		AudioPlayer.instance.PlaySoundEffect( _jackpotSound );
		// Moves the symbol onto the configured camera layer while it animates; RespinReset
		// restores it.
		SetLockedSymbolLayer( symbol._symbolAnimation.gameObject );

		if( symbol._symbolAnimation._specialAnimatedGameObject != null )
		{
			symbol._symbolAnimation.PlaySpecialAnimation1( symbol );
		}

		if( OnJackpotPayOut != null )
		{
			OnJackpotPayOut( data._type );
		}

		while( Time.time < _intialSpinStopTime )
		{
			yield return null;
		}

		// The last-win reset and count-up happen once per DoRespins run, on the first jackpot that
		// gets here.
		if( !_lastWinCountUpActive )
		{
			CreditBalance.instanceLastWin.Reset();
			_sm._uiManagerSlotMachine.SetInformationMessagesAlpha( 1.0f );
			InformationMessages.instance.ForceLastWinCountUp();
			_lastWinCountUpActive = true;
		}

		yield return new WaitForSeconds( data._landingOrder * _animTime );
		TrailToCoinBox( data, symbol.GetPosition( false ), reel._viewSymbol._ReelId );

		yield return new WaitForSeconds( ( _jackpotCount - data._landingOrder ) * _animTime );

		// Deferred to the next round so the jackpot animation stays visible until the reels spin
		// again.
		RespinReset += () =>
		{
			RestoreLockedSymbolLayer( symbol._symbolAnimation.gameObject );
			symbol._symbolAnimation.MakeStatic();
			reel.ShowNoClear();
			_spinningJackpots.Remove( uniqueInt );
		};

		_stoppedReels++;
	}

	/// <summary>
	/// True when every visible symbol on the base reel is the respin symbol; an empty reel also
	/// passes.
	/// </summary>
	private bool CheckForFullReelOfRespinSymbol( int reelId )
	{
		var symbolsVisible = ReelManagerView.instance.GetReel( reelId )._symbolsVisible;

		for( int i = 0, length = symbolsVisible.Length; i < length; i++ )
		{
			if( symbolsVisible[i]._SymbolValue != _mechanic._symbol )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Turns a full reel into one tall animation: the first visible symbol becomes the owner, with
	/// the full-reel prefab and a per-reel id, and the rest are cleared, hidden and pointed at it.
	/// Locked cells on the reel are unlocked first, so the end of DoRespins handles them as tall
	/// owners instead.
	/// </summary>
	private void ShowFullReelAnimation( int reelId )
	{
		ReelSymbol firstSym = null;

		var symbolsVisible = ReelManagerView.instance.GetReel( reelId )._symbolsVisible;

		for( int i = 0, length = symbolsVisible.Length; i < length; i++ )
		{
			var sym = symbolsVisible[i] as ReelSymbol2D;

			if( _lockedSymbols.Contains( sym ) )
			{
				//Just in case the 1st VFX didnt showed the asset for some reason
				OffScreenCameras.instance.PauseAnimation( sym._VisibleSymbolPosition, true );
				sym.ShowSymbol();

				_lockedSymbols.Remove( sym );

				//Hide VFX
				_vfxPerSymbol[reelId][sym._SymbolVisibleId].Hide( false );
			}

			if( i == 0 )
			{
				firstSym = sym;

				var spriteData = new SymbolSpriteData( sym._SpriteData );
				sym.ClearData();

				spriteData._symbolAnimationPrefab = _firstReelAnim;
				spriteData._expandingSymbolAnimation = null;
				spriteData._symbolStaticPrefab = null;

				var newId = _firstReelAnim.name + "_reel_" + reelId;
				sym.SetSpriteData( spriteData, false, null, newId );

				sym._symbolAnimation.name = newId;

				// Every tall animation uses the FULL_REEL_INDEX reel's mask.
				sym._symbolAnimation.SetMaskIdToReel( _mechanic.FULL_REEL_INDEX );

				if( sym._symbolAnimation._specialAnimatedGameObject != null )
				{
					sym.HideSymbol();
					OffScreenCameras.instance.PlayAnimation( sym, OffScreenCameras.AnimationSource.Special, null, null, true, false );
				}
			}
			else
			{
				sym.ClearData();
				sym.SetTallSymbolOwner( firstSym as ReelSymbol2D );
				sym.HideSymbol();
			}
		}

		AudioPlayer.instance.PlaySoundEffect( _fullReelAnimExpand );

		_tallSymbolOwners.Add( firstSym );

		// The full-reel border appears only once the intro time has passed.
		HelperMethods.CallAfterDelay( () =>
		{
			_tallSymbolBorders[reelId].Show();
		}, _fullReelAnimIntroTime );
	}

	/// <summary>
	/// Flies a count-up effect from the jackpot cell to the pays display and credits the win when
	/// it arrives. The prize is symbol value times last bet, e.g. 50 × 2 = 100, and _vfxPowerRange
	/// needs an entry for each reel index.
	/// </summary>
	private void TrailToCoinBox( InstaPayJackpotSymbolData data, Vector3 startPos, int reelId )
	{
		double prizeAmount = _mechanic.GetJackpotSymbolValue( data._type )
		                     * _sm._model._lastBetAmount;

		var trail = Instantiate( _countUpVfx );
		trail.transform.position = startPos;
		var curvePower = UnityEngine.Random.Range( _vfxPowerRange[reelId]._min, _vfxPowerRange[reelId]._max );

		trail.transform.DOCurvedMove2D( _sm._uiManagerSlotMachine._xPaysY.transform.position, curvePower, _animTime )
			.OnComplete( () =>
			{
				CreditBalance.instanceLastWin.AddCredits( prizeAmount, true, false, CreditBalanceModel.Giver.SlotMachineWin );
				Destroy( trail.gameObject );
			} );
	}

	/// <summary>
	/// Reports which jackpot is landing at a cell while it is in _spinningJackpots; otherwise it
	/// falls back to the mechanic's display jackpot.
	/// </summary>
	public CustomInstaPayRespins.InstaPayJackpotTypes GetJackpotTypeForPosition( SymbolPosition position )
	{
		InstaPayJackpotSymbolData jackpotData;
		var uniqueInt = position.GetUniqueIntBoardPosition();

		if( _spinningJackpots.TryGetValue( uniqueInt, out jackpotData ) )
		{
			return jackpotData._type;
		}

		// Safeguard.
		return _mechanic.GetShowJackpotSymbol();
	}

	/// <summary>
	/// Builds the per-cell controllers and borders once the base reels exist; all start hidden or
	/// inactive, and DoRespins shows them cell by cell. Each reel also gets one full-reel border
	/// placed at its first symbol.
	/// </summary>
	private void InitReels()
	{
		Vector2 symbolSize = _sm._themeConfig._SymbolSize;
		_reels = new ReelControllerSingleSymbol[ReelManagerView.instance._NumReels][];
		_vfxPerSymbol = new RespinBorder[ReelManagerView.instance._NumReels][];
		_tallSymbolBorders = new RespinBorder[ReelManagerView.instance._NumReels];

		for( int i = 0; i < _reels.Length; i++ )
		{
			ReelSymbol[] reel = ReelManagerView.instance.GetSymbols( i );
			_reels[i] = new ReelControllerSingleSymbol[reel.Length];
			_vfxPerSymbol[i] = new RespinBorder[reel.Length];

			var go = Instantiate( _borderVfxFullReel );
			go.transform.SetParent( transform );
			go.transform.position = reel[0].transform.position;
			_tallSymbolBorders[i] = go.GetComponent<RespinBorder>();
			_tallSymbolBorders[i].Hide( true );

			for( int j = 0; j < reel.Length; j++ )
			{
				// The same shared config is re-initialised and given the override prefab before
				// each controller is instantiated.
				var reelConfig = _reelConfig._reelsConfig;
				reelConfig.Init();
				reelConfig.SetOverrideSymbolPrefab( _symbolPrefab );

				var controller = Instantiate( reelConfig._ReelPrefab ) as ReelControllerSingleSymbol;
				controller.Init( 0, reelConfig, SlotMachine.instance._uiManagerSlotMachine._reelCanvas, symbolSize.x, reelConfig._ReelPadding );
				var symbol = reel[j];

				// Strip MUST be set before setting up the reel!=
				controller.SetReelStrip( _respinReels._symbols[0].ToArray() );
				controller.SetupReel( reelConfig, symbolSize.x, symbolSize.y );
				controller.SetSymbolSize( symbolSize );

				controller.transform.localScale = SlotMachine.instance._reelsHolder.localScale;
				controller.transform.position = symbol.GetPosition( false );
				controller._usingOversizedSymbols = _usesOversizedSymbols;

				controller.gameObject.SetActive( false );
				_reels[i][j] = controller;

				var vfxGO = Instantiate( _borderVfx );
				vfxGO.transform.SetParent( transform );
				vfxGO.transform.position = symbol.GetPosition( false );
				_vfxPerSymbol[i][j] = vfxGO.GetComponent<RespinBorder>();
				_vfxPerSymbol[i][j].Hide( true );
			}
		}
	}

	/// <summary>
	/// Puts a symbol on the jackpot camera layer and sort order; RestoreLockedSymbolLayer undoes
	/// this with the Symbols layer and order 0.
	/// </summary>
	private void SetLockedSymbolLayer( GameObject symbol )
	{
		HelperMethods.ChangeLayer( symbol, _cameraLayer );
		UITools.SetOrderInLayer( _orderInSortingLayer, symbol );
	}

	private void RestoreLockedSymbolLayer( GameObject symbol )
	{
		HelperMethods.ChangeLayer( symbol, "Symbols" );
		UITools.SetOrderInLayer( 0, symbol );
	}

	/// <summary>
	/// Reel start and stop clips and the volume are chosen in Awake and used for every respin reel.
	/// </summary>
	private FCSoundClip _reelStart;
	private FCSoundClip _reelStop;
	private float _reelSoundVolume;
}

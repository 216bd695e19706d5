/*
 * One row of a tournament leaderboard that shows a LeaderboardRank's rank, score and picture and
 * animates rank moves and score changes. SetData fills the row and, the first time it shows the
 * current player, subscribes to BigWinText so a Win big win replays the player's effect; OnDestroy
 * unsubscribes. PlaySlotMoveAnimation either tweens the row to a target position or starts a Spine
 * move-up animation whose named events drive position and scale tweens. SetScore updates the text
 * and runs one bounce at a time.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

using DG.Tweening;

using Spine;
using Spine.Unity;


public class TournamentSlotUi : MonoBehaviour
{
	/// <summary>
	/// Id shared by every Spine-driven tween; DOTween.Kill with this id and complete true finishes
	/// such tweens on every row before a new move starts.
	/// </summary>
	private const string RANK_TWEEN = "rankup";
	public TextBoxProxy _rankText;
	public TextBoxProxy _coinsText;
	
	public bool _shortenCoins = false;
	public Transform _avatarRoot;
	public Transform _rankRoot;
	public Transform _coinsRoot;
	public Image _playerPicture;
	public RawImage _fbPicture;
	public Image _avatar;

	public string _coinsTextPrefix = string.Empty;
	
	public Vector2 _size = new Vector2(85f, 67.8f);

	public AnimationCurve _bounceCurve;

	public Image _playerBg;

	/// <summary>
	/// Starts true, so a fresh row always writes its score; afterwards true whenever the last shown
	/// entry was another player.
	/// </summary>
	bool _wasOtherPlayer = true;

	public SkeletonAnimation _moveUpAnim;
	public GameObject _bigWinAnimation;
	public GameObject _bigWinAnimationPlayer;

	/// <summary>
	/// Added to the Spine Complete event each time the Spine move starts, when set.
	/// </summary>
	public Spine.AnimationState.CompleteDelegate _onAnimComplete;

	private LeaderboardRank _data;
	private bool _bouncing;
	/// <summary>
	/// Read when the GlobalMoveUp event fires, so the move goes to the latest target.
	/// </summary>
	private Vector3 _finalMovePos;

	private GameObject _currentBigWinAnimation;
	/// <summary>
	/// Keeps the BigWinText subscription to one, and tells OnDestroy whether to remove it.
	/// </summary>
	private bool _addedBigWinCallback;

	private RectTransform _rt;

	public int _currentIndex
	{
		get { return _rt.GetSiblingIndex(); }
	}

	public void Awake()
	{
		_rt = GetComponent<RectTransform>();
		// Rank 0 shows "Loading" and hides the guest picture until data arrives.
		SetRank(0);
	}

	void OnDestroy()
	{
		if (_addedBigWinCallback)
		{
			var bigWinText = Core.Get<BigWinText>();
			if (bigWinText != null)
			{
				bigWinText.OnStart -= OnBigWinStart;
			}
		}
	}

	public void PlaySlotMoveAnimation (Vector3 finalPos, bool rankDown, bool useSpine, System.Action onComplete = null)
	{
		_finalMovePos = finalPos;

		if (!useSpine)
		{
			// Waits half a second, then moves over half a second; a downward move overshoots with
			// OutBack. onComplete runs only on this path.
			DG.Tweening.ShortcutExtensions.DOLocalMove(transform, _finalMovePos, 0.5f, false).SetDelay(0.5f).SetEase(rankDown? Ease.OutBack: Ease.Linear).OnComplete
			(
				delegate()
				{
					if (onComplete != null)
					{
						onComplete();
					}
				}
			);
		}
		else if (_moveUpAnim != null)
		{
			InitSpineAnimation();
		}
	}

	void InitSpineAnimation()
	{
		Spine.AnimationState animState = _moveUpAnim.state;

		if (animState != null)
		{
			// Finishes any running rank tweens so they don't fight the new move.
			DG.Tweening.DOTween.Kill(RANK_TWEEN, true);
			animState.SetAnimation(0, "01_rank_move_UP", false);
			animState.Event += (Spine.AnimationState animationState, int index, Spine.Event e) =>
			{
				if (e.Data.name == "GlobalMoveUp")
				{
					DG.Tweening.ShortcutExtensions.DOLocalMove(transform, _finalMovePos, 0.2f, false).SetId(RANK_TWEEN);
				}

				if (e.Data.name == "AmountScaleIn")
				{
					DG.Tweening.ShortcutExtensions.DOScale(_coinsRoot, new Vector3(1.2f, 1.2f, 1.2f), 0.1f).SetId(RANK_TWEEN);
				}
				if (e.Data.name == "AmountScaleOut")
				{
					DG.Tweening.ShortcutExtensions.DOScale(_coinsRoot, Vector3.one, 0.2f).SetId(RANK_TWEEN);
				}
				if (e.Data.name == "AvatarScaleUp")
				{
					DG.Tweening.ShortcutExtensions.DOScale(_avatarRoot, new Vector3(1.5f, 1.5f, 1.5f), 0.15f).SetId(RANK_TWEEN);
				}
				if (e.Data.name == "AvatarScaleDown")
				{
					DG.Tweening.ShortcutExtensions.DOScale(_avatarRoot, Vector3.one, 0.1f).SetId(RANK_TWEEN);
				}
				if (e.Data.name == "RankPulse")
				{
					// Scales up to 1.2 and back over two yoyo loops of 0.05 seconds each.
					DG.Tweening.ShortcutExtensions.DOScale(_rankRoot, new Vector3(1.2f, 1.2f, 1.2f), 0.05f).SetLoops(2, DG.Tweening.LoopType.Yoyo).SetId(RANK_TWEEN);
				}
			};

			if (_onAnimComplete != null)
			{
				animState.Complete += _onAnimComplete;
			}
		}
	}

	public void PlayBigWinAnim()
	{
		// Deactivating before activating restarts the effect even if it is already showing.
		_currentBigWinAnimation.SetActive(false);
		_currentBigWinAnimation.SetActive(true);
	}

	void OnBigWinStart(BigWinText.CustomBigWin.Message message)
	{
		if (message._source == BigWinText.CustomBigWin.Message.Source.Win)
		{
			PlayBigWinAnim();
		}
    }

	public void SetData (LeaderboardRank data, int index, bool firstLoad = false)
	{
		_data = data;

		SetRank((double)data.r);

		// Another player's score always shows. The current player's shows only on a row that last
		// showed another player (a new row counts as such); on the player's own row SetScore keeps it.
		if (!data.IsCurrentPlayer() || _wasOtherPlayer)
		{
			SetScoreText(data.s);
		}

		_wasOtherPlayer = !data.IsCurrentPlayer();
		// The player background shows only on the current player's row.
		_playerBg.gameObject.SetActive(!_wasOtherPlayer);


		_currentBigWinAnimation = _wasOtherPlayer? _bigWinAnimation: _bigWinAnimationPlayer;

		if (!_wasOtherPlayer && !_addedBigWinCallback)
		{
			var bigWinText = Core.Get<BigWinText>();
			// Subscribes once, on the first SetData that shows the current player; the row keeps
			// reacting to big wins even if later data is another player's.
			bigWinText.OnStart += OnBigWinStart;
			_addedBigWinCallback = true;
		}

		// The guest sprite is always set, even when the downloaded picture is shown instead.
		_playerPicture.sprite = TournamentDataManager.instance.GetGuestSprite(data.g);

		// An empty id shows the guest picture instead.
		if (!string.IsNullOrEmpty(data.f))
		{
			_fbPicture.gameObject.SetActive(true);
			_playerPicture.gameObject.SetActive(false);

			// The download component is added once and reused by later SetData calls.
			var quadSpriteDL = GetComponent<FCQuadSpriteDownload>();
			if (quadSpriteDL == null)
			{
				quadSpriteDL = gameObject.AddComponent<FCQuadSpriteDownload>();
				quadSpriteDL._image = _fbPicture;
			}

			quadSpriteDL.DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(data.f));
		}
		else
		{
			_fbPicture.gameObject.SetActive(false);
			_playerPicture.gameObject.SetActive(true);
		}
	}

	public Transform GetPointsHitTransform()
	{
		return _avatar.transform;
	}

	public bool IsCurrentPlayer ()
	{
		return _data.IsCurrentPlayer();
	}

	public float GetHeight()
	{
		return _size.y;
	}

	public float GetWidth ()
	{
		return _size.x;
	}

	public void SetRank (double rank)
	{
		if (rank > 0)
		{
			// Shown with group separators, as "#1,234" for 1234 in English formats.
			TextBoxProxy.SafeSetText(_rankText, "#" + rank.ToString("N0"));
			FCUtils.SafeSetStatus(_playerPicture, true);
		}
		else
		{
			TextBoxProxy.SafeSetText(_rankText, "Loading");
			FCUtils.SafeSetStatus(_playerPicture, false);
		}
	}

	void SetScoreText (double score)
	{
		// Rounded first, so 1234.6 shows as "1,235", or in short notation when _shortenCoins is
		// set.
		score = System.Math.Round(score);
		string fmt = _shortenCoins ? HelperMethods.ConvertToShortNumberNotationAlways3(score) : score.ToString("N0");
		_coinsText.text = _coinsTextPrefix + fmt;
	}

	public void SetScore (double score, bool bounce = true)
	{
		SetScoreText(score);
		// The text always updates; the bounce is skipped while one is running or when bounce is
		// false.
		if (bounce && !_bouncing && transform != null)
		{
			Transform bounceThisTransform = GameSettings.instance._isSegaOrAtlanta && _coinsRoot != null? _coinsRoot: transform;

			_bouncing = true;

			// lower z so we will be on top
			Vector3 pos = bounceThisTransform.localPosition;
			// Pulled forward to z -10 so the bounce draws above neighbouring rows, then set to -1
			// when it ends.
			pos.z = -10;
			bounceThisTransform.localPosition = pos;

			float duration = GameSettings.instance._isSegaOrAtlanta? 0.2f: 0.5f;

			DG.Tweening.ShortcutExtensions.DOScale(bounceThisTransform, new Vector3(1.3f, 1.3f, 1.0f), duration).SetEase(_bounceCurve).OnComplete
			(
				delegate()
				{
					Vector3 posEnd = bounceThisTransform.localPosition;
					posEnd.z = -1;
					bounceThisTransform.localPosition = posEnd;
					_bouncing = false;
				}
			);
		}
	}

	public void ConnectedToFacebook (string fbId)
	{

	}

	public void SetGuestPicture(string guestPicture)
	{
	}

	public void ShowFacebookIcon (string fbId)
	{
	}

	public LeaderboardRank Data()
	{
		return _data;
	}
}

/*
 * Drives the bonus end screens. Fill writes the multipliers and bonus credits, spawns a cheering
 * copy of the ball's monkey, and half a second later counts up the total with a sound. Show fades
 * and scales the tally in. TallyScreenClicked first skips a running count-up and otherwise moves
 * on to ShowRibbonScreen. ShowRibbonScreen fades the tally out and slides the ribbons in one by
 * one. SetupRibbons ranks the players into the ribbons and hides the unused ones, so it needs to
 * run before the ribbon screen is shown.
 */
using System.Linq;
using DG.Tweening;
using Holoville.HOTween;
using UnityEngine;
using UnityEngine.UI;


public class SuperMonkeyBonusEndScreen : MonoBehaviour
{
	/// <summary>
	/// Each setter changes this same instance and returns it, so calls can be chained.
	/// </summary>
	public class Params
	{
		public Params(double teamMultipler, double bonusCredits, SuperMonkeyBonus3dBall ball)
		{
			_teamMultiplier = teamMultipler;
			_bonusCredits = bonusCredits;
			_ball = ball;
		}

		public Params SetTeamMultiplier(double val)
		{
			this._teamMultiplier = val;
			return this;
		}

		public Params SetBonusCredits(double val)
		{
			this._bonusCredits = val;
			return this;
		}

		public Params SetBall(SuperMonkeyBonus3dBall ball)
		{
			this._ball = ball;
			return this;
		}

		public double _teamMultiplier { get; private set; }
		public double _bonusCredits { get; private set; }
		public SuperMonkeyBonus3dBall _ball { get; private set; }

		/// <summary>
		/// Total equals the ball points plus the team multiplier, times the bonus credits. For
		/// example, (2.5 + 1.5) × 1000 gives 4000. It reads _ball, so it needs a ball.
		/// </summary>
		public double _totalCredits { get { return (_ball._points + _teamMultiplier)*_bonusCredits; } }

		
	}

	public TextBoxProxy _endIndividualText;
	public TextBoxProxy _endTeamText;
	public TextBoxProxy _endBonusText;
	public CreditBalance _endTotalBalance;
	public RectTransform _mainPanel, _banner, _heroPanel;
	public Transform _heroSpawn;
    public FCSoundClip _countUpSfx;
	public float _countUpTime;

	public Transform _tallyRoot;
	public CanvasGroup _tallyCanvas;
	public Transform _ribbonRoot;
	public CanvasGroup _ribbonCanvas;
	public Transform _ribbonStart;
	public float _transitionTime, _ribbonScaleTime;

	public RectTransform _monkeyRoot;
	public SuperMonkeyBonusEndScreenMonkey[] _ribbons;
	public GameObject _showRibbonsButton, _endScreenButton;
	private float _ribbonStartY;

	Params _playerParams;
	private AudioSource _countUpSource;

	private void Start()
	{
		_showRibbonsButton.SetActive(false);
		_endScreenButton.SetActive(false);
	}

	public void Fill(Params parms)
	{
		_playerParams = parms;
		// N1 formats with one decimal place, so 2.5 points shows as "2.5x".
		_endIndividualText.text = parms._ball._points.ToString("N1") + "x";
		_endTeamText.text = parms._teamMultiplier.ToString("N1") + "x";
		_endBonusText.text = "<sprite=0>" + HelperMethods.ConvertToShortNumberNotation(parms._bonusCredits);

		if (parms._ball != null)
		{
			HeroMonkeyController heroMonkey = Instantiate(parms._ball._monkeyAnim);
			heroMonkey.transform.ChangeLayersRecursively("3DSceneOrthographic");
			foreach (Renderer r in heroMonkey.GetComponentsInChildren<Renderer>())
			{
				r.sortingLayerName = "Minigame";
				r.sortingOrder = 6;
			}
			heroMonkey.transform.SetParent(_heroSpawn);
			heroMonkey.transform.localPosition = Vector3.zero;
			heroMonkey.transform.localScale = Vector3.one;
			heroMonkey.PlayIdleNoVine();
			// The cheer starts 0.9 seconds after the idle pose.
			HelperMethods.CallAfterDelay(heroMonkey.PlayBonusCheer, 0.9f);
		}

		_endTotalBalance.Reset();
		StartCoroutine(Brain.CallWithDelay(()=>
		{
			_endTotalBalance.AddCredits(parms._totalCredits, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, _countUpTime);
			_showRibbonsButton.SetActive(true);
			AudioPlayer.instance.PlaySoundEffectForTime(_countUpSfx, _countUpTime, (source) => _countUpSource = source );
		}, 0.5f));
	}

	public void SetupRibbons(SuperMonkeyBonus3d.BonusPlayer[] players, double teamMultiplier)
	{
		_ribbonStartY = _ribbonRoot.localPosition.y;
		// Players are ordered highest first by the value GetAndSaveWinnings returns, and ribbon i
		// gets the i-th ranked player. This needs no more players than ribbons.
		players = players.OrderByDescending(r=>r.GetAndSaveWinnings(teamMultiplier)).ToArray();
		for(int i = 0; i < players.Length; i++)
		{
			SuperMonkeyBonusEndScreenMonkey ribbon = _ribbons[i];
			SuperMonkeyBonus3d.BonusPlayer player = players[i];
			ribbon.Init(player);
		}
		// Leftover ribbons are hidden, and ShowRibbonScreen skips inactive ones.
		for(int i = players.Length; i < _ribbons.Length; i++)
		{
			_ribbons[i].gameObject.SetActive(false);
		}
	}

	public Transform GetPlayerBall()
	{
		for (int i = 0; i < _ribbons.Length; i++)
		{
			SuperMonkeyBonusEndScreenMonkey ribbon = _ribbons[i];
			// Returns the monkey image of the first ribbon that holds the local player, or null if
			// none does.
			if (ribbon._Player != null && ribbon._Player._IsPlayer)
			{
				return ribbon._monkey.transform;
			}
		}
		return null;
	}

	public void Show()
	{
		_tallyRoot.gameObject.SetActive(true);
		_tallyCanvas.alpha = 0;
		_tallyCanvas.DOFade(1, 0.3f);
		// From makes the tally grow from zero up to its current scale.
		_tallyRoot.DOScale(0, 0.3f).From();
		_ribbonRoot.gameObject.SetActive(false);
		gameObject.SetActive(true);
	}

	public void TallyScreenClicked()
	{
		// A click during the count-up stops it and its sound; the next click moves on to the
		// ribbons.
		if (_endTotalBalance._uiIsUpdating)
		{
			_endTotalBalance.StopCreditsAnimation(false);
			if (_countUpSource != null) _countUpSource.Stop();
        }
		else
		{
			_showRibbonsButton.SetActive(false);
			ShowRibbonScreen();
		}
	}

	public void ShowRibbonScreen()
	{
		_ribbonRoot.gameObject.SetActive(true);
		_tallyCanvas.DOFade(0, _transitionTime).OnComplete(() => _tallyRoot.gameObject.SetActive(false));

		_ribbonCanvas.DOFade(1, 0.3f);
		for (int i = 0; i < _ribbons.Length; i++)
		{
			SuperMonkeyBonusEndScreenMonkey ribbon = _ribbons[i];
			if (!_ribbons[i].gameObject.activeSelf) continue;
			ribbon._animRoot.position = _ribbonStart.position;
			// Entry delays step by half a second per ribbon index: 0.5, 1.0, 1.5 and so on. Hidden
			// ribbons still use up their step.
			float animDelay = 0.5f + i * 0.5f;
			ribbon._animRoot.DOLocalMove(Vector3.zero, 0.7f).SetDelay(animDelay);
		}
		// Half a second in, slot machine rendering is turned back on if a machine exists, and the
		// end button appears.
		DOVirtual.DelayedCall(0.5f, () =>
		{
			if (SlotMachine.instance != null) SlotMachine.instance.SetChildRendering(true);
			_endScreenButton.SetActive(true);
		});
	}
}

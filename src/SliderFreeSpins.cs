/*
 * Slides a free-spins banner in and out with HOTween and swaps its text by mode. Awake fixes the
 * show position at the slot machine's middle and the hidden position an offset away, and Start
 * deactivates the object. Show either slides in from hidden or snaps into place if already
 * visible, while Hide slides out and deactivates on completion. A separate label scales up and
 * down, with a glow played after it grows.
 */
using UnityEngine;
using Holoville.HOTween;


public class SliderFreeSpins : UIComponent {

	public enum Mode {
		YouWonFreeSpins,
		YouWonBonusGame,
		FreeSpinsRemaining,
	};

	//default values
	private const string _textDefaultSpinsRemaining = "Free spins remaining: %FREE_SPINS%";
	private const string _textDefaultYouWonFreeSpins = "You won %FREE_SPINS% free spins!";
	private const string _textDefaultYouWonBonusGame = "You won a bonus game!";

	public string _textSpinsRemaining = _textDefaultSpinsRemaining;
	public string _textYouWonFreeSpins = _textDefaultYouWonFreeSpins;
	public string _textYouWonBonusGame = _textDefaultYouWonBonusGame; 

	public TextBoxProxy _text;
	public float _slideInTime = 0.25f;
	public float _slideOutTime = 0.15f;
	public Transform _labelT;
	public ParticleSystem _glowFx;

	public Vector3 _hiddenPosDelta = new Vector3(0, 150, 0);
	protected Vector3 _showPos;
	protected Vector3 _hidePos;
	protected Vector3 _labelLp;

	//static, assigned on awake
	public static SliderFreeSpins instance;

	public override void Awake() {
		base.Awake();

		instance = this;

		// The banner is centered on Brain._slotMachineMiddle, whatever x it started at.
		_startPosition.x = Brain._slotMachineMiddle;
		_showPos = _startPosition;
		// With the default delta the hidden spot is 150 units above the show spot.
		_hidePos = _showPos + _hiddenPosDelta;

		//cache the label's default local position
		if (_labelT != null) {
			_labelLp = _labelT.localPosition;
		}

		//in case something is missing anywhere, provide fallbacks
		if (string.IsNullOrEmpty(_textSpinsRemaining)) {
			_textSpinsRemaining = _textDefaultSpinsRemaining;
		}
		if (string.IsNullOrEmpty(_textYouWonFreeSpins)) {
			_textYouWonFreeSpins = _textDefaultYouWonFreeSpins;
		}
		if (string.IsNullOrEmpty(_textYouWonBonusGame)) {
			_textYouWonBonusGame = _textDefaultYouWonBonusGame;
		}
	}

	private void Start() {
		// Hide then slides to the hidden position and deactivates again when it completes.
		gameObject.SetActive(false);
		Hide();
	}

	public void Show(Mode mode, int amount) {
		switch (mode) {
		case Mode.YouWonBonusGame:
			SetText(_textYouWonBonusGame);
			break;
		case Mode.YouWonFreeSpins:
			SetText(FormatString(_textYouWonFreeSpins, amount));
			break;
		case Mode.FreeSpinsRemaining:
			SetText(FormatString(_textSpinsRemaining, amount));
			break;
		}

		// Any running tween is stopped first, so a pending Hide can't deactivate the banner after
		// this Show.
		HOTween.Kill(_t);
		if (gameObject.activeInHierarchy == false) {
			gameObject.SetActive(true);
			_t.position = _hidePos;
			HOTween.To(_t, _slideInTime, new TweenParms().Prop("position", _showPos));
		} else {
			//quick enough, just snap it to the show position
			_t.position = _showPos;
		}
	}

	public void Hide() {
		// The object is deactivated only once the slide-out finishes, which is what Show checks to
		// decide between sliding and snapping.
		HOTween.To(_t, _slideOutTime, new TweenParms().Prop("position", _hidePos).OnComplete(()=>{
				gameObject.SetActive(false);
		}));
	}

	public void ShowLabel() {
		if (_labelT == null) {
			return;
		}

		// The glow starts only after scaling to one completes; HideLabel stops it at once.
		HOTween.To(_labelT, _slideInTime, new TweenParms().Prop("localScale", Vector3.one).OnComplete(()=>{
			//done scaling. start glow if we have it
			if (_glowFx != null) {
				_glowFx.Play();
			}
		}));
	}

	public void HideLabel() {
		if (_labelT == null) {
			return;
		}

		HOTween.To(_labelT, _slideOutTime, new TweenParms().Prop("localScale", Vector3.zero));
		if (_glowFx != null) {
			_glowFx.Stop();
		}
	}

	private void SetText(string val) {
		if (_text != null) {
			_text.text = val;
		}
	}

	/// <summary>
	/// Replaces every %FREE_SPINS% token: "You won %FREE_SPINS% free spins!" with 10 gives "You won
	/// 10 free spins!"; text without the token is returned as is.
	/// </summary>
	private string FormatString(string input, int freeSpins) {
		string output = input;
		output = output.Replace("%FREE_SPINS%", freeSpins.ToString());
		return output;
	}
}

/*
 * Runs a peg-board bonus in which several balls score. Awake reads the credits and player id,
 * hides the board templates, adds debug buttons and wires the active balls, and Start clones the
 * first board. Peg hit and destroy events go through AddPoints, which raises each ball's own
 * multiplier and a shared team multiplier and spawns floating text. When the despawn count reaches
 * the ball count, FinishBoard advances the round and either clones the next board or, once every
 * ball is out of game, shows the end screen. EndScreenClicked turns the multipliers and credits
 * into the winnings.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SuperMonkeyBonus : MiniGameBase {
  [Header("Setup")]
  public int _debugBoard=0;
  public SuperMonkeyBonusBall[] _balls;
  public SuperMonkeyBallTuning _tuning;
  public Transform _boardRoot;

  [Header("UI")]
  public TextMeshProUGUI _roundText;
  public TextMeshProUGUI _teamMultiplierText;
  public TextMeshProUGUI _bonusCreditsText;
  public TextMeshPro _pointsTextObject;
  public ParticleSystem _collectEffect;
  public event Action _onRoundStart;
  public event Action _onRoundEnd;
  public SuperMonkeyBonusEndScreen _endScreen;
  public Button _debugButton;

  [Header("Sounds")]
  public FCSoundClip[] _defaultPegHitSounds;
  public float _speedMaxPegVolume;
  public float _minPegVolume;

  GameObject _currentBoard;
  int _currentRound;
  int _deathCount;
  double _teamMultiplier;
  double _bonusCredits;
  int _numBalls;
  int _playerId;

  protected override void Awake() {
    // 1000 is the default credits, used in quick play or when no positive credits are found.
    _bonusCredits = 1000;
    _playerId = UnityEngine.Random.Range(0, _numBalls);
    if (!QuickPlay()) {
      base.Awake();
      CustomBonusPoints bonus = SlotMachine.instance._model.GetCustomMechanics<CustomBonusPoints>();
      if ( bonus != null && bonus._credits > 0) {
        _bonusCredits = bonus._credits;
      }
      SuperMonkeyBonusTriggerView ts = SuperMonkeyBonusTriggerView.instance;
      
      if( ts != null ) {
        _playerId = ts.GetPlayerId();
      }

      // Physics settings are switched on here and switched back off in OnDestroy.
      UiManager._needsPhysics = true;
      UiManager.instance.SetPhysicsSettings();
      
    }
    // A 0.008s fixed step gives 125 physics steps per second.
    Time.fixedDeltaTime = 0.008f;
    // Code that reads SuperMonkeyBallTuning.instance gets this bonus's asset.
    SuperMonkeyBallTuning.instance = _tuning;

    _bonusCreditsText.text = ((double)_bonusCredits).ToString("N0");

    // Set up the boards + debug buttons
    for (int i = 0; i < _boardRoot.childCount; i++) {
      // Board children act as hidden templates, and SetupBoard plays on copies of them.
      _boardRoot.GetChild(i).gameObject.SetActive(false);

      Button b = Instantiate(_debugButton);
      b.transform.SetParent(_debugButton.transform.parent);
      b.gameObject.SetActive(true);
      b.GetComponentInChildren<TextMeshProUGUI>().text = "Board " + i;
      // A per-iteration copy, so each button's listener keeps its own board index rather than the
      // shared loop variable.
      int board = i;
      b.onClick.AddListener(() => {
        ShowBoard(board);
      });
    }

    _currentRound = 0;
    _teamMultiplier = 1;
    // Adding zero only refreshes the team multiplier label.
    AddToTeamMultiplier(0);

    // Only active balls are counted, initialised and subscribed to despawn.
    _numBalls = _balls.Count(b => b.gameObject.activeSelf);
    for (int i = 0; i < _balls.Length; i++) {
      if (_balls[i].gameObject.activeSelf) {
        _balls[i].Init(this, i == _playerId);
        _balls[i]._onDespawn += OnBallDespawn;
      }
    }
  }

  protected override void Start() {
    if (!QuickPlay()) {
      base.Start();
    }
    // Clones the board for the current round and fires the round start event after 3 seconds.
    SetupBoard(-1, 3);
  }

  protected override void OnDestroy() {
    base.OnDestroy();
    if( UiManager.instance != null ) {
      UiManager._needsPhysics = false;
      UiManager.instance.SetPhysicsSettings();
    }
  }

  public bool QuickPlay() {
    // Quick play means no Brain exists, so the scene runs standalone without base setup or delays.
    return Brain.instance == null;
  }

  void SetupBoard(int customRound = -1, float roundStartDelay = 0) {
    // A non-negative argument is used as the board child index, and -1 takes the board from the
    // current round info.
    GameObject toCopy = _boardRoot.GetChild(customRound >= 0 ? customRound : GetCurrentRoundInfo()._boardIndex).gameObject;
    _currentBoard = Instantiate(toCopy);
    _currentBoard.transform.SetParent(_boardRoot);
    _currentBoard.transform.localPosition = toCopy.transform.localPosition;
    _currentBoard.SetActive(true);
    foreach (SuperMonkeyBonusPeg peg in _currentBoard.GetComponentsInChildren<SuperMonkeyBonusPeg>()) {
      peg._onHit += OnPegHit;
      peg._onDestroy += OnPegDestroy;
      peg._onHitSounds = _defaultPegHitSounds;
      peg._useSpeedBasedVolume = true;
      peg._speedMaxPegVolume = _speedMaxPegVolume;
      peg._minPegVolume = _minPegVolume;
    }
    
    // Round index 0 of 5 rounds shows "1/5".
    _roundText.text = string.Format("{0}/{1}", _currentRound + 1, _tuning._numRounds);

    if (_onRoundStart != null) {
      if (QuickPlay()) {
        _onRoundStart();
      }
      else {
        HelperMethods.CallAfterDelay(_onRoundStart, roundStartDelay);
      }
    }
  }

  public float GetIndiviualPoints(float pegMod) {
    // Points are the peg mod times the round mod times the global mod: 2 × 1.5 × 0.5 gives 1.5.
    return pegMod * GetCurrentRoundInfo()._pegIndividualMod * _tuning._pegIndividualMod;
  }

  public float GetTeamPoints(float pegMod) {
    return pegMod * GetCurrentRoundInfo()._pegTeamMod * _tuning._pegTeamMod;
  }

  public SuperMonkeyBonusPeg.RoundInfo GetCurrentRoundInfo() {
    // Rounds past the list reuse the last entry: round 7 with 5 entries uses index 4.
    return _tuning._roundInfo[Math.Min(_currentRound, _tuning._roundInfo.Length - 1)];
  }


  void OnPegHit(SuperMonkeyBonusPeg peg, SuperMonkeyBonusBall ball) {
    // Every hit is recorded in the stats, even when the peg pays nothing.
    ball._stats.AddPegHit(peg.GetStatsName());

    SuperMonkeyBonusPegConfig config = peg.GetConfig();

    if (peg.CanCollect(ball)) {
      peg.AddCollect(ball);
      // In the to-all modes only individual points are paid to each ball and team points are zero.
      // The to-all-alive mode takes priority per ball, and dead balls still get paid when to-all
      // is also set.
      if (config._individualToAllAlive || config._individualToAll) {
        for (int i = 0; i < _numBalls; i++) {
          SuperMonkeyBonusBall b = _balls[i];
          if (config._individualToAllAlive && b._isAlive) {
            // Text appears only over the hitting ball, and only while the player's ball is alive.
            AddPoints(config._onHitIndiviualPoints, 0, b, b == ball && _balls[_playerId]._isAlive);
          }
          else if (config._individualToAll) {
            AddPoints(config._onHitIndiviualPoints, 0, b, b == ball);
          }
        }
      }
      else {
        AddPoints(config._onHitIndiviualPoints, config._onHitTeamPoints, ball, ball._isPlayer);
      }
    }

    // The despawn happens whether or not the peg could be collected.
    if (config._despawnPlayer) {
      ball.Despawn(false);
    }
  }

  void OnPegDestroy(SuperMonkeyBonusPeg peg, SuperMonkeyBonusBall ball) {
    SuperMonkeyBonusPegConfig config = peg.GetConfig();
    // Uses the same distribution rules as a hit, with the destroy point values.
    if (config._individualToAllAlive || config._individualToAll) {
      for (int i = 0; i < _numBalls; i++) {
        SuperMonkeyBonusBall b = _balls[i];
        if (config._individualToAllAlive && b._isAlive) {
          AddPoints(config._onDestroyIndividualPoints, 0, b, b == ball && _balls[_playerId]._isAlive);
        }
        else if (config._individualToAll) {
          AddPoints(config._onDestroyIndividualPoints, 0, b, b == ball);
        }
      }
    }
    else {
      AddPoints(config._onDestroyIndividualPoints, config._onDestroyTeamPoints, ball, ball._isPlayer);
    }
  }

  void AddPoints(float individual, float team, SuperMonkeyBonusBall ball, bool showPoints) {
    // Team points raise the shared multiplier, and their text particles fly to (0,7,0).
    float addTeam = GetTeamPoints(team);
    if (addTeam > 0) {
      AddToTeamMultiplier(addTeam);
      SpawnPointsText(ball.transform.position, string.Empty + addTeam.ToString("N1"), _tuning._teamColor,
        new Vector3(0, 7, 0));
    }
    // The ball's team stat is updated even when the amount is zero.
    ball._stats._teamMultiplier += addTeam;

    float addIndividual = GetIndiviualPoints(individual);
    if (addIndividual > 0) {
      ball._stats._individualMultiplier += addIndividual;
      ball.AddToMultiplier(addIndividual);
      if (showPoints) {
        // Individual particles fly back to the ball's start position.
        SpawnPointsText(ball.transform.position, string.Empty + addIndividual.ToString("N1"), ball._pointsTextColor,
          ball._startPos);
      }
    }
  }

  void AddToTeamMultiplier(double mult) {
    _teamMultiplier += mult;
    _teamMultiplierText.text = string.Empty + _teamMultiplier.ToString("N1");
  }

  void SpawnPointsText(Vector3 spawn, string text, Color color, Vector3 endPos) {
    TextMeshPro textObj = Instantiate(_pointsTextObject);
    textObj.text = text;
    textObj.color = color;
    // The text keeps the template's depth so that it renders on the same plane.
    spawn.z = _pointsTextObject.transform.position.z;
    textObj.transform.position = spawn;
    textObj.gameObject.SetActive(true);
    // After 0.75s the text fades over 0.25s, and when the fade starts a tinted particle flies to
    // endPos over 1s and then stops.
    DOTween.ToAlpha(() => textObj.color, c => textObj.color = c, 0, 0.25f).SetDelay(0.75f).OnStart(() => {
      if (_collectEffect != null) {
        ParticleSystem ps = Instantiate(_collectEffect);
        ps.startColor = color;
        ps.transform.position = textObj.transform.position;
        ps.gameObject.SetActive(true);
        ps.transform.DOMove(endPos, 1).SetEase(Ease.InQuad).OnComplete(() => {
          ps.Stop();
        });
      }
      
    });
    // The text rises 1.5 units over 1s and is destroyed when the rise ends.
    textObj.transform.DOMoveY(spawn.y + 1.5f, 1).SetEase(Ease.OutQuad).OnComplete(() => {
      Destroy(textObj.gameObject);
    });
  }

  void OnBallDespawn(SuperMonkeyBonusBall ball, bool outOfGame) {
    _deathCount++;
    // The board ends once every counted ball has despawned.
    if (_deathCount >= _numBalls) {
      FinishBoard();
    }
  }

  void FinishBoard(int overrideRound = -1, int overrideBoardId = -1) {
    // Balls already out of game count as despawned at the start of the next board.
    _deathCount = _balls.Count(b => b._outOfGame);
    GameObject oldBoard = _currentBoard;
    _currentBoard = null;
    if (_onRoundEnd != null) {
      _onRoundEnd();
    }
    _currentRound++;
    // An override round wins, and quick play instead loops round 0 on _debugBoard, or on board 1
    // when that is negative.
    if (overrideRound >= 0) {
      _currentRound = overrideRound;
    }
    else if (QuickPlay()) {
      _currentRound = 0;
      overrideBoardId = _debugBoard >= 0 ? _debugBoard : 1;
    }

    if (!_balls.Any(b => !b._outOfGame)) {
      // The last board is left in place behind the end screen.
      _endScreen.Show();
    }
    else {
      Destroy(oldBoard);
      // Later boards start with no round start delay.
      SetupBoard(overrideBoardId, 0);
    }
  }

  public void Restart() {
    ShowBoard(0);
  }

  public void DebugEndGame() {
    // Passing the round count as the override jumps straight to the end check.
    FinishBoard(_tuning._numRounds);
  }

  public void EndScreenClicked() {
    // For example, a player multiplier of 3, team multiplier of 2.5 and 1000 credits give 7500.
    _totalWinnings = _balls[_playerId].GetMultiplier() * _teamMultiplier * _bonusCredits;
    StartCoroutine(EndGame(0, true));
  }
  
  public void ShowBoard(int boardId) {
    // Active balls are reset before the board is rebuilt at round 0 with the chosen board, and the
    // round end event still fires.
    for (int i = 0; i < _balls.Length; i++) {
      if (_balls[i].gameObject.activeSelf) {
        _balls[i].Reset();
      }
    }

    FinishBoard(0, boardId);
  }
}

/*
 * Hub window that lets the player pick one of several mini-games by button name, hides its panel
 * while the chosen game runs, and ends itself once that game's object has been destroyed.
 */
using UnityEngine;

public class MiniGameSelector : MiniGameBase
{
    [System.Serializable]
    public struct MinigameEntry
    {
        public string _name;
        public GameObject _game;
    }

    public System.Collections.Generic.List<MinigameEntry> _minigames;
    public System.Collections.Generic.List<MiniGameSelectorButton> _buttons;

    public GameObject _mainPanel;

    GameObject _currentGame;
    bool _isGameStarted;

    /// <summary>
    /// Skips setup when the application isn't playing.
    /// </summary>
    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        base.Awake();
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        base.Start();

        foreach (MiniGameSelectorButton msb in _buttons)
        {
            msb.OnClick += OnGameSelect;    
        }
    }

    void Update()
    {
        // Unity reports a destroyed game object as null; _endingGame, set near the start of
        // EndGame, keeps later frames from starting it again.
        if (_isGameStarted 
            && !_endingGame
            && _currentGame == null)
        {
            StartCoroutine(EndGame(0.5f));
        }
    }

    void OnGameSelect(MiniGameSelectorButton button)
    {
        // Ignores clicks while a chosen game is still running.
        if (_currentGame != null)
        {
            return;
        }

        ZENLANIX.Debug.LogError("Game selected: " + button._gameName);

        foreach (var mg in _minigames)
        {
            if (mg._name == button._gameName)
            {
                StartGame(mg._game);
            }
        }
    }

    void StartGame(GameObject game)
    {
        _currentGame = Instantiate(game);
        _isGameStarted = true;

        _mainPanel.SetActive(false);
    }   
}

/*
 * Shows help-text hints for the PachinkoGame on the same object. It subscribes to the game's
 * OnStart and OnBallDrop events. For each event, it shows the first entry in _messages whose event
 * matches and whose ball-count condition holds, so list order sets priority. The chosen text has
 * its brackets stripped and %BALLS% filled in, then goes into the game's help text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// find bonus game state and adds flow hints
public class PachinkoGameFlowHints : MonoBehaviour
{
    private PachinkoGame _game;
    public List<Message> _messages = new List<Message>();

    public enum GameEvent
    {
        OnStart,
        OnBallDrop,
        OnPickForRound
    }

    public enum Condition
    {
        None,
        NumOfBallsEqualTo,
        NumOfBallsGreaterThen,
        NumOfBallsLessThen,
        NumOfBallsInRange,
    }

    [Serializable]
    public class Message
    {
        public GameEvent _gameEvent;
        public string _text;
        public Condition _condition;
        public int _arg1;
        public int _arg2;
    }

    private void Start()
    {
        _game = GetComponent<PachinkoGame>();
        _game.OnStart += OnStart;
        _game.OnBallDrop += OnBallDrop;
    }

    private void OnStart(PachinkoGame game)
    {
        TryShowMessage(GameEvent.OnStart);
    }

    private void OnBallDrop(PachinkoGame game)
    {
        TryShowMessage(GameEvent.OnBallDrop);
    }

    /// <summary>
    /// Stops at the first match and returns it, or returns null when nothing matches.
    /// </summary>
    Message TryShowMessage(GameEvent ev, object arg = null)
    {
        foreach (Message message in _messages)
        {
            if (message._gameEvent == ev && CheckCondition(message, arg))
            {
                FormatAndShowMessage(message, arg);
                return message;
            }
        }

        return null;
    }

    void FormatAndShowMessage(Message msg, object arg)
    {
        string formatted = FormatString(msg, arg);
        DoShowMessage(formatted);
    }

    void DoShowMessage(string input)
    {
        _game._helpText.text = input;
    }

    bool CheckCondition(Message msg, object arg)
    {
        if (msg._condition == Condition.None)
            return true;

        switch (msg._condition)
        {
            case Condition.NumOfBallsEqualTo:
                // The remaining-ball count is truncated to an int before comparing.
                return (int)_game._ballsRemaining == msg._arg1;
            case Condition.NumOfBallsGreaterThen:
                return (int)_game._ballsRemaining > msg._arg1;
            case Condition.NumOfBallsLessThen:
                return (int)_game._ballsRemaining < msg._arg1;
            case Condition.NumOfBallsInRange:
                // The range includes _arg1 but excludes _arg2. With 3 and 6, counts 3, 4 and 5
                // match, but 6 does not.
                return (int)_game._ballsRemaining >= msg._arg1 && (int)_game._ballsRemaining < msg._arg2;
            default:
                ZENLANIX.Debug.LogError("Message condition not supported.");
                return false;
        }
    }

    string FormatString(Message msg, object arg)
    {
        string formatted = msg._text;

        // Brackets are removed before the placeholder is replaced. With 7 balls left, "[%BALLS%]
        // left" becomes "7 left".
        formatted = formatted.Replace("[", string.Empty).Replace("]", string.Empty);

        // On a ball drop, this shows the count after the ball was spent.
        formatted = formatted.Replace("%BALLS%", _game._ballsRemaining.ToString("N0"));

        return formatted;
    }
}

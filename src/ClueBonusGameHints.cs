/*
 * Shows configured hint texts on a ClueBonusGame on the same object by subscribing to its start
 * and chest-pick events. Each configured entry whose event matches is cloned and routed to the
 * hint label or the middle text, which that game also shows on its hint label. Entries are applied
 * in list order, so when several match the same event the last one's text stays visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClueBonusGameHints : MonoBehaviour
{
    [Serializable]
    public class EventParams
    {
        public GameEvent gameEvent;

        public ClueBonusGameModel.Prize prizeType;

        public int counter;

        public int arg1;

        public string text;

        public AnimatedTextBox animatedTextBox;

        /// <summary>
        /// Copies every field but replaces the text.
        /// </summary>
        public EventParams CloneWithText(string text)
        {
            return new EventParams
            {
                gameEvent = gameEvent,
                prizeType = prizeType,
                counter = counter,
                arg1 = arg1,
                text = text,
                animatedTextBox = animatedTextBox
            };
        }
    }

    public enum GameEvent
    {
        OnStart,
        OnPick
    }

    public enum AnimatedTextBox
    {
        Hint,
        Middle
    }

    private ClueBonusGame _game;

    public List<EventParams> _params = new List<EventParams>();

    private void Awake()
    {
        _game = GetComponent<ClueBonusGame>();
        // Without a ClueBonusGame on this object, nothing is subscribed and no hints are shown.
        if (_game == null)
        {
            Debug.LogError("Game not found.");
            return;
        }
        _game.OnChestPick += OnChestPick;
        _game.OnStart += OnStart;
    }

    public void OnChestPick(ClueBonusGame game, ProgressivePickChest chest, ClueBonusGameModel.Prize prize)
    {
        foreach (EventParams item in _params)
        {
            // Every entry except OnStart, which means OnPick entries, is shown on each pick,
            // whatever the prize.
            switch (item.gameEvent)
            {
                case GameEvent.OnStart:
                    break;

                default:
                    ShowHint(item.CloneWithText(item.text));
                    break;
            }
        }
    }

    public void OnStart(ClueBonusGame game)
    {
        foreach (EventParams item in _params)
        {
            // Every entry except OnPick, which means OnStart entries, is shown when the round
            // starts.
            switch (item.gameEvent)
            {
                case GameEvent.OnPick:
                    break;

                default:
                    ShowHint(item.CloneWithText(item.text));
                    break;
            }
        }
    }

    private void ShowHint(EventParams param)
    {
        string text = param.text;
        switch (param.animatedTextBox)
        {
            case AnimatedTextBox.Hint:
                _game.SetHintText(text);
                break;
            
            case AnimatedTextBox.Middle:
                _game.ShowMiddleText(text);
                break;
        }
    }
}

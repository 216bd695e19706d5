/*
 * Shows a one-off slider that announces an upcoming level reward. ShowSlider picks the
 * free-max-bet, pinata or theme layout from the entry's type, fills the text templates and turns
 * on the matching art. It then plays either a Spine animation or a tweened slide along local X.
 * After the hold time, Hide plays the exit, and DisableAndReset switches every reward visual off
 * again so the next show starts from a clean layout.
 */
using UnityEngine;
using DG.Tweening;
using System;
using UnityEngine.UI;
using Spine;

public class NextRewardSlider : MonoBehaviour
{
    /// <summary>
    /// Tokens replaced in the unlock strings. For example, a _pinataUnlock of "Reach %LEVEL% for
    /// %REWARD%" with level 12 and pinata name "Gold" becomes "Reach 12 for NEW GOLD PINATA".
    /// </summary>
    public const string LEVEL_REPLACE = "%LEVEL%";
    public const string REWARD_REPLACE = "%REWARD%";
    public const string COLOR_REPLACE = "%COLOR%";

    public Transform _root;
    public GameObject _freeMaxBetImage;
    public Image _pinataImage;
    public GameObject _themeRoot;
    public RawImage _themeImage;
    public GameObject _themeLoadingSpinner;
    public TextBoxProxy _bottomText;
    public TextBoxProxy _topText;

    [Header("Animation Tuning")]
    public float _offScreenPos;
    public float _animInTime;
    public float _animOutTime;
    public Ease _animationEase;
    public float _holdTime;
    public float _delay;

    [Header("Spine Config")]
    public SkeletonAnimation _spineAnimation;
    public string _spineAnimInName;
    public string _spineAnimOutName;
    public float _spineAnimOutTime;

    [Header("Font Colors")]
    public string _bottomColor;
    public string _topColor;

    [Header("Unlock Strings")]
    public string _freeMaxBetUnlock;
    public string _pinataUnlock;
    public string _themeUnlock;

    /// <summary>
    /// Captured in Awake from the root's local X as laid out in the scene, so the scene must place
    /// the root at its visible position.
    /// </summary>
    private float _onScreenPos;
    private FCQuadSpriteDownload _themeImageDownload;

    private void Awake()
    {
        _onScreenPos = _root.localPosition.x;
        // With Spine, only the animation moves the content; without it, the root starts off screen
        // so the slide-in tween has a start point.
        if (_spineAnimation == null)
        {
            _root.localPosition = new Vector3(_offScreenPos, _root.localPosition.y, _root.localPosition.z);
        }
        _root.gameObject.SetActive(false);

        // Reuses a child download component if one exists; otherwise it adds one and points it at
        // _themeImage.
        _themeImageDownload = GetComponentInChildren<FCQuadSpriteDownload>();
        if (_themeImageDownload == null)
        {
            _themeImageDownload = gameObject.AddComponent<FCQuadSpriteDownload>();
            _themeImageDownload._image = _themeImage;
        }
    }

    public void ShowSlider(NextRewardSliderManager.NextRewardEntry entry)
    {
        switch (entry._type)
        {
            case NextRewardSliderManager.RewardType.FreeMaxBet:
                ShowFreeMaxBet(entry._level);
                break;
            case NextRewardSliderManager.RewardType.Pinata:
                ShowPinata(entry._level, entry._pinataRank);
                break;
            case NextRewardSliderManager.RewardType.Theme:
                ShowTheme(entry._level, entry._themeId);
                break;
            default:
                ZENLANIX.Debug.LogError("NextRewardSlider.ShowSlider: No show logic for reward type: " + entry._type);
                break;
        }
    }

    private void ShowFreeMaxBet(int level)
    {
        string bottomString = _freeMaxBetUnlock.Replace(LEVEL_REPLACE, level.ToString());

        SetText(bottomString);

        _freeMaxBetImage.SetActive(true);

        PlaySlideAnimation();
    }

    private void ShowPinata(int level, int rank)
    {
        string bottomString = _pinataUnlock.Replace(LEVEL_REPLACE, level.ToString());
        // rank indexes both the footprint's pinata name array and its sprite array, so both must
        // have an entry for every rank used.
        string pinataString = GameSettings.instance._footprint._pinataNames[rank];
        bottomString = bottomString.Replace(REWARD_REPLACE, "NEW " + pinataString.ToUpper() + " PINATA");

        SetText(bottomString);

        _pinataImage.gameObject.SetActive(true);
        _pinataImage.sprite = GameSettings.instance._footprint._pinataSprites[rank];

        PlaySlideAnimation();
    }

    private void ShowTheme(int level, string themeId)
    {
        string bottomString = _themeUnlock.Replace(LEVEL_REPLACE, level.ToString());
        SlotMachineLobbyConfig lobbyConfig = GameSettings.instance.GetThemeLobbyConfig(themeId);
        bottomString = bottomString.Replace(REWARD_REPLACE, lobbyConfig._name.ToUpper());

        SetText(bottomString);

        _themeRoot.SetActive(true);
        // The loading spinner stays visible until the icon finishes loading, and then this handler
        // swaps it for the image.
        _themeImageDownload.OnLoad += () =>
        {
            _themeLoadingSpinner.SetActive(false);
            _themeImage.gameObject.SetActive(true);
        };
        _themeImageDownload.DownloadAndReplaceInternalTextureCacheToDisk(TournamentDataManagerModel.IconFilenameForTheme(themeId), DownloadRequestSource.NextRewardSlider);

        PlaySlideAnimation();
    }

    private void PlaySlideAnimation()
    {
        if (_spineAnimation != null)
        {
            // Spine path: both timers start now, so with _delay 0.5 and _holdTime 3 the slider
            // appears at 0.5s and Hide runs at 3.5s.
            HelperMethods.CallAfterDelay(() =>
            {
                _root.gameObject.SetActive(true);
                // If the state is still null here, the root is shown without the in animation
                // being started.
                if (_spineAnimation.state != null)
                {
                    _spineAnimation.state.SetAnimation(0, _spineAnimInName, false);
                }
            }, _delay);

            HelperMethods.CallAfterDelay(Hide, _holdTime + _delay);
        }
        else
        {
            _root.gameObject.SetActive(true);
            // Tween path: the hold timer starts only after the slide-in completes, so Hide runs
            // _delay + _animInTime + _holdTime after this call.
            _root.DOLocalMoveX(_onScreenPos, _animInTime).SetEase(_animationEase).SetDelay(_delay).OnComplete(() =>
            {
                HelperMethods.CallAfterDelay(Hide, _holdTime);
            });
        }
    }

    /// <summary>
    /// Both text boxes get the same text, differing only in which color string replaces %COLOR%.
    /// </summary>
    private void SetText(string text)
    {
        _bottomText.text = text.Replace(COLOR_REPLACE, _bottomColor);
        _topText.text = text.Replace(COLOR_REPLACE, _topColor);
    }

    private void Hide()
    {
        if (_spineAnimation != null)
        {
            _spineAnimation.state.SetAnimation(0, _spineAnimOutName, false);
            // DisableAndReset waits _spineAnimOutTime so the out animation can finish while the
            // root is still visible.
            HelperMethods.CallAfterDelay(() =>
            {
                DisableAndReset();
            }, _spineAnimOutTime);
        }
        else
        {
            _root.DOLocalMoveX(_offScreenPos, _animOutTime).OnComplete(DisableAndReset);
        }
    }

    /// <summary>
    /// Switches off all reward-specific art and turns the spinner back on, so whichever reward type
    /// is shown next has only its own art active.
    /// </summary>
    private void DisableAndReset()
    {
        _root.gameObject.SetActive(false);
        _freeMaxBetImage.SetActive(false);
        _pinataImage.sprite = null;
        _pinataImage.gameObject.SetActive(false);
        _themeImage.texture = null;
        _themeImage.gameObject.SetActive(false);
        _themeLoadingSpinner.SetActive(true);
        _themeRoot.SetActive(false);
    }
}

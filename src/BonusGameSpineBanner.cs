/*
 * Shows a reward banner built from a Spine skeleton, an optional credit count-up and an optional
 * coin fountain. Awake queues the idle animation behind whatever the skeleton is playing. With
 * _autoClose set, it also switches to the hide animation after _idleAnimTime. Show reveals the
 * count-up, and after _closeButtonDelay it reveals the close button and the fountain. Close takes
 * two steps: while the count-up is still running, a call only finishes it, and a later call hides
 * everything and raises _onClose once a skeleton animation completes. The sound source that Awake
 * captures is what Close fades out.
 */
using DG.Tweening;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Plays a spine animation, then plays the idle animation for the specified amount of time before playing the last animation.
/// </summary>
public class BonusGameSpineBanner : MonoBehaviour
{
    public float _countUpTime = 5f;
    public SkeletonAnimation _skeleton;
    public string _idleAnimName;
    public string _hideAnimName;
    public CreditBalance _countUp;
    public GameObject _closeButton;
    public FCSoundClip _sound;
    public FCSoundClip _closeSound;

    [HeaderAttribute("Config")]
    public float _closeButtonDelay;
    public bool _showCoinFountain;
    public bool _scaleCountUp;
    public bool _autoClose;
    public float _idleAnimTime;
    public float _closeSoundDelay;
    
    public Action _onClose;

    private GameObject _coinFountain;
    private AudioSource _source;


    private void Awake()
    {
        // Delay 0 queues idle after the current entry on track 0; it loops only when the banner
        // does not close itself.
        _skeleton.state.AddAnimation(0, _idleAnimName, !_autoClose, 0);
        if (_autoClose)
        {
            HelperMethods.CallAfterDelay(delegate
            {
                // SetAnimation replaces the idle entry at once, so with _autoClose the idle plays
                // for about _idleAnimTime seconds.
                _skeleton.state.SetAnimation(0, _hideAnimName, false);

                if (FCSoundClip.IsValid(_closeSound))
                    AudioPlayer.instance.PlaySoundEffect(_closeSound, _closeSoundDelay);
            }
            , _idleAnimTime);
        }

        if(FCSoundClip.IsValid(_sound))
        {
            // The callback stores the playing source so Close can fade it; if it never runs,
            // _source stays null and Close skips the fade.
            AudioPlayer.instance.PlaySoundEffect(_sound, 0, 1f, delegate (AudioSource source)
            {
                _source = source;
            });
        }
    }

    public void Show(double amount)
    {
        _skeleton.gameObject.SetActive(true);

        if (_countUp != null)
        {
            _countUp.gameObject.SetActive(true);

            if (_scaleCountUp)
            {
                // Starts at 1% scale; after a one-second delay it grows to full size over 1.5
                // seconds while the count-up runs.
                _countUp.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
                HelperMethods.CallAfterDelay(delegate
                {
                    _countUp.AddCredits(amount, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, _countUpTime, false, false);
                    _countUp.transform.DOScale(1, 1.5f);
                    // From() makes the fade run from alpha 0 up to the text's current alpha.
                    _countUp._textBox.DOFade(0, 0.5f).From();
                }, 1);
            }
            else
            {
                // Hides the text immediately so the old balance is not visible during the 0.1
                // second wait before the count-up starts.
                _countUp._textBox.FadeColor(0, 0);

                HelperMethods.CallAfterDelay(delegate
                {
                    _countUp.AddCredits(amount, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, _countUpTime, false, false);
                    _countUp._textBox.DOFade(1, 0.5f);
                }, 0.1f);
            }
        }

        HelperMethods.CallAfterDelay(delegate
        {
            if (_closeButton != null)
                _closeButton.SetActive(true);
            
            if(_showCoinFountain)
                ShowCoinFountain();

        }, _closeButtonDelay);
    }

    public void Close()
    {
        // A first Close during the count-up only jumps it to its end and returns; the banner stays
        // open until Close is called again.
        if(_countUp != null && _countUp._uiIsUpdating)
        {
            _countUp.StopCreditsAnimation(false);
            return;
        }

        if(_closeButton != null)
            _closeButton.SetActive(false);

        if (_countUp != null)
            _countUp._textBox.DOFade(0, 0.5f);

        _skeleton.state.SetAnimation(0, _hideAnimName, false);
        HideCoinFountain();

        // Subscribed after the hide animation is set, so completion of that animation raises
        // _onClose.
        _skeleton.state.Complete += delegate (Spine.AnimationState state, int index, int count)
        {
            if (_onClose != null)
                _onClose();
        };

        if (_source != null && _source.isPlaying)
        {
            // Fades the captured sound to volume 0 over 0.1 seconds.
            AudioPlayer.instance.FadeAudioSource(_source, 0.1f, 0, 0, false, true);
        }

        if(FCSoundClip.IsValid(_closeSound))
            AudioPlayer.instance.PlaySoundEffect(_closeSound, _closeSoundDelay);
    }

    private void ShowCoinFountain()
    {
        GameObject sparkle = Resources.Load(GameSettings.instance._footprint.coinFountain) as GameObject;

        if (sparkle != null)
        {
            _coinFountain = Instantiate(sparkle);
            // Uses the banner's world x, with y and z fixed at 0.
            _coinFountain.transform.position = new Vector3(transform.position.x, 0, 0);

            // Puts the fountain on the Minigame layer at order 200 so it draws with the minigame
            // content.
            UITools.SetSortingLayer("Minigame", _coinFountain);
            UITools.SetOrderInLayer(200, _coinFountain);
        }
    }

    private void HideCoinFountain()
    {
        // Destroy runs only if Show created a fountain.
        if (_coinFountain != null)
            Destroy(_coinFountain);
    }
}

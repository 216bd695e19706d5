/*
 * When it starts, sends a copy of the multiplier art flying to every chest the user did not click,
 * to each prize view and to the total coins target, and refreshes each prize's text. Each flight
 * sets MiniGameBase._blockMinigame when it starts and clears it when it lands.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ProgressivePickMultiplierAnimation : MonoBehaviour
{
    public GameObject _multiplierArt;
    public float _animTime;
    public float _scaleMod;
    public Ease _easeType;
    bool _playedSound;

    void Start()
    {
        ProgressivePickGame progressivePickGame = ProgressivePickGame.instance;
        List<ProgressivePickChest> chests = progressivePickGame.Chests;
        for (int i = 0, l = chests.Count; i < l; i++)
        {
            if (chests[i]._clickedByUser)
                continue;

            // The chest's _art transform is the target when set; otherwise the chest itself is.
            Transform chest = chests[i]._art ?? chests[i].transform;
            PlayAnimation(chest);
        }

        List<ProgressivePickPrize> prizes = progressivePickGame.PrizeViews;
        for (int i = 0, l = prizes.Count; i < l; i++)
        {
            ProgressivePickPrize prize = prizes[i];
            PlayAnimation(prize._visiblePrize._prizeSprite.transform);
            prize.UpdateText();
        }
        PlayAnimation(progressivePickGame._totalCoinsCreditBalance._coinTarget);
    }

    /// <summary>
    /// The copy moves from the original art's position over _animTime, then shrinks to zero in 0.2
    /// s and is destroyed. The target pulses to _scaleMod times its scale and back, so 1.2 then 1
    /// again over 0.4 s.
    /// </summary>
    void PlayAnimation(Transform target)
    {
        MiniGameBase._blockMinigame = true;
        GameObject multiplier = Instantiate(_multiplierArt);
        multiplier.GetComponent<Renderer>().sortingOrder = 201;
        multiplier.transform.position = _multiplierArt.transform.position;
        DOTween.To(() => multiplier.transform.position,
            pos => multiplier.transform.position = pos,
            target.position, _animTime).SetEase(_easeType).OnComplete(() =>
            {
                DOTween.To(() => multiplier.transform.localScale,
                scale => multiplier.transform.localScale = scale,
                Vector3.zero, 0.2f).OnComplete(() => Destroy(multiplier));

            DOTween.To(() => target.localScale,
            scale => target.localScale = scale,
            target.localScale * _scaleMod, 0.2f).SetLoops(2, LoopType.Yoyo);
            // The win sound plays only for the first flight that finishes.
            if (!_playedSound)
            {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._prizeWinSound);
                _playedSound = true;
            }
            MiniGameBase._blockMinigame = false;
        });
    }
}

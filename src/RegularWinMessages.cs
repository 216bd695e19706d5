/*
 * Shows a rising, fading "+amount" label with particles. The overloads narrow step by step to the
 * TextBoxProxy version, filling in a spawn point above the credit balance, a default upward delta
 * and the default prefab. The prefab version spawns a copy and destroys it after the move ends.
 * Awake stores the latest instance in the static field for callers.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class RegularWinMessages : MonoBehaviour
{
    public const float _magicTextMultiplier = 0.075f;

    public TextBoxProxy _text;
    public Transform _winAmountPrefab;

    public static RegularWinMessages instance;

    void Awake()
    {
        instance = this;

        if (_text != null)
            _text.gameObject.SetActive(false);
    }

    /// <summary>
    /// Positions text above the balance text and starts the animation
    /// NOTE: Do not close over anything in onComplete use different method and pass values in as parameters otherwise repeated calls may lead to unexpected behaviour
    /// </summary>
    /// <param name="amount">Number value to be formatted for display</param>
    /// <param name="particleDestroyTime">Seconds until attached particlesystems are stopped</param>
    public void ShowWinAmount(double amount, float particleDestroyTime = 1.6f, float destroyTime = 1f)
    {
        CreditBalance balance = LobbyTopBar.instance._creditBalance;

        // Spawns at the balance text's world position, moved -550 on z.
        ShowWinAmount(amount, balance._textBox.transform.position + new Vector3(0f, 0f, -550f), destroyTime, 1f, 1f);
    }


    public void ShowWinAmount(double amount, Vector3 spawnPosition, float particleDestroyTime = 1.6f, float destroyTime = 1f, float fadeTime = 1f)
    {
        // Default drift is 200 units up.
        ShowWinAmount(amount, spawnPosition, new Vector3(0f, 200f, 0f), particleDestroyTime, destroyTime, fadeTime);
    }

    public void ShowWinAmount(double amount, Vector3 spawnPosition, Vector3 delta, float particleDestroyTime = 1.6f, float destroyTime = 1f, float fadeTime = 1f)
    {
        ShowWinAmount(_winAmountPrefab, amount, spawnPosition, delta, particleDestroyTime, destroyTime, false, fadeTime);
    }

    public void ShowWinAmount(Transform prefab, double amount, Vector3 spawnPosition, Vector3 delta, float particleDestroyTime = 1.6f, float destroyTime = 1f, bool shorten = false, float fadeTime = 1f)
    {
        if (prefab == null)
            return;

        Transform t = Instantiate(prefab, spawnPosition, Quaternion.identity);
        if (t == null)
            return;

        TextBoxProxy text = t.GetComponent<TextBoxProxy>();
        // The spawned copy is destroyed destroyTime seconds after the move tween completes.
        ShowWinAmount(text, amount, spawnPosition, delta, particleDestroyTime, shorten, () =>
        {
            Destroy(t.gameObject, destroyTime);
        }, fadeTime, 0);
    }

    public void ShowWinAmount(TextBoxProxy text, double amount, Vector3 spawnPosition, Vector3 delta, float particleDestroyTime = 1.6f, bool shorten = false, TweenCallback onComplete = null, float fadeTime = 1f, float animDelay = 0f, bool fadeOut = true)
    {
        if (text == null)
            return;

        text.transform.position = spawnPosition;
        // Without shorten, N0 groups the digits, so 12500 shows as "+12,500" in an English
        // culture.
        text.text = "+" + (shorten ? HelperMethods.ConvertToShortNumberNotation(amount, false) : amount.ToString("N0"));

        // The width factor grows with text length and font size: "+12,500" (7 chars) at size 40
        // gives 7 * (40 * 0.075 / 2) = 10.5.
        float particleScaleFactor = text.text.Length * ((text._tmpro.fontSize * _magicTextMultiplier) / 2f);
        ParticleSystem[] particles = text.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < particles.Length; i++)
        {
            // Only x is scaled, which stretches the particles across the text.
            particles[i].transform.localScale = new Vector3(particleScaleFactor, 1f, 1f);
        }
        StartCoroutine(StopParticleTimer(particles, particleDestroyTime));

        Color origin = text.color;
        Color target = text.color;
        origin.a = 0f;
        target.a = 1f;
        // Fades alpha from 0 to 1 over fadeTime. With fadeOut, the second Yoyo loop fades back to
        // 0, taking 2 * fadeTime in all.
        DOTween.To(() => origin,
                    (c) => text.color = c,
                    target, fadeTime)
                    .SetLoops(
                            fadeOut ? 2 : 1,
                            LoopType.Yoyo)
                    .SetEase(Ease.InOutQuint)
                    .SetDelay(animDelay);

        // The move always lasts 2 seconds whatever fadeTime is, and onComplete fires only after it
        // ends.
        text.transform.DOLocalMove(text.transform.localPosition + delta, 2)
            .SetEase(Ease.OutCubic)
            .OnComplete(onComplete).SetDelay(animDelay);
    }

    public IEnumerator StopParticleTimer(ParticleSystem[] particles, float time)
    {
        yield return new WaitForSeconds(time);

        for (int i = 0; i < particles.Length; i++)
        {
            // Skips particles destroyed before the timer ends, such as when the spawned copy is
            // already gone.
            if(particles[i] != null)
                particles[i].Stop();
        }
    }
}

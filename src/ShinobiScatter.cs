/*
 * Controls the visual effects of one scatter. Its ring fades in whenever the object is enabled,
 * and each pulse plays the particle systems and shows the glint for four seconds. The ring is
 * faded out later by calling FadeRing.
 */
using UnityEngine;
using DG.Tweening;

public class ShinobiScatter : MonoBehaviour
{
    public ParticleSystem[] _ps;
    public MeshRenderer _ring;
    public GameObject _glint;
    public float _ringFadeTime = 0.25F;

    public void PulseWave()
    {
        if (_glint != null)
        {
            _glint.gameObject.SetActive(true);
            DOVirtual.DelayedCall(4F, () =>
            {
                _glint.gameObject.SetActive(false);
            });
        }
        for (int i = 0; i < _ps.Length; ++i)
        {
            _ps[i].Play();
        }
    }

    private void OnEnable()
    {
        FadeRing(1f);
    }

    public void FadeRing(float to)
    {
        if (_ring != null)
        {
            Material mat = _ring.material;
            float from = mat.GetFloat("_alpha");
            if (from != to)
            {
                // The tween starts from the alpha read at call time and writes each step back
                // through _ring.material; no tween starts when the alpha is already at the target.
                DOTween.To(() => from, v => _ring.material.SetFloat("_alpha", v), to, _ringFadeTime);
            }
        }
    }
}

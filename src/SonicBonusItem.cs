/*
 * A clickable bonus capsule that passes clicks to a single registered callback. It can show or
 * hide its target and glow, pick a per-round sprite and restart its glow particles.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;


public class SonicBonusItem : MonoBehaviour {
  public Transform _spriteT;
  public SpriteRenderer _spriteRenderer;
  Action<SonicBonusItem> _onClick;
  public GameObject _target;
  public GameObject _glowEffect;
  public ParticleSystem[] _glowParticlesToReset;
  public Sprite[] _roundSprites;
  
  public int _idx;
  
  public void SetOnClick(Action<SonicBonusItem> onClick) {
    _onClick = onClick;
  }

  void OnMouseUpAsButton() {
    if (_onClick != null) {
      _onClick(this);
    }
  }

  public void SetTargetVisible( bool visible ) {
    _target.SetActive(visible);
    _glowEffect.SetActive(visible);
  }
  
  public void SetSpriteForRound(int round, int idx) {
  
    // Rounds past the sprite list reuse the last sprite: with 3 sprites, round 5 shows index 2.
    _spriteRenderer.sprite = _roundSprites[ round < _roundSprites.Length ? round : _roundSprites.Length - 1];
    _idx = idx;
  }
  
  public void OnOtherCapsuleClicked() {
    // Stopping and then playing each system restarts its emission from the beginning.
    for( int i = 0, iMax = _glowParticlesToReset.Length; i < iMax; i++ ) {
      _glowParticlesToReset[i].Stop();
      _glowParticlesToReset[i].Play();
    }
  }
  
}

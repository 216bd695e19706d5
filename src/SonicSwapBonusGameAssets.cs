/*
 * Toggles two lists of scene objects so that either the normal-game set or the bonus-game set is
 * active, never both. Start puts the scene in the normal state.
 */
using UnityEngine;

public class SonicSwapBonusGameAssets : MonoBehaviour {
  public Transform[] _assetsNormalGame;
  public Transform[] _assetsBonusGame;

  void Start() {
    // The scene starts in the normal-game state, whatever was active in it before.
    SwitchAssets(false);
  }

  public void SwitchAssets(bool toBonus) {
    
    // The incoming set is enabled before the outgoing set is disabled.
    if( toBonus ) {
      for( int i = 0, iMax = _assetsBonusGame.Length; i < iMax; i++ ) {
        _assetsBonusGame[i].gameObject.SetActive(true);
      }
      for( int i = 0, iMax = _assetsNormalGame.Length; i < iMax; i++ ) {
        _assetsNormalGame[i].gameObject.SetActive(false);
      }
    }
    else {
      for( int i = 0, iMax = _assetsBonusGame.Length; i < iMax; i++ ) {
        _assetsBonusGame[i].gameObject.SetActive(false);
      }
      for( int i = 0, iMax = _assetsNormalGame.Length; i < iMax; i++ ) {
        _assetsNormalGame[i].gameObject.SetActive(true);
      }
    }
    
  }

}

/*
 * Turns a hit obstacle into a multiplier pop-up. After the base reaction, a coroutine tweens the
 * obstacle to the on-screen spot of a random reel symbol and holds it there. It then swaps the
 * mesh for a multiplier sprite that fades in, holds, and starts fading out before the object is
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class MultiplierStreetObstacle : StreetObstacle
{
	public GameObject _obstacleMesh;
    public SpriteRenderer _multiplierText;
    public float _moveToSymbolTime;
    public float _holdTimeOnSymbol;
    public float _multiplierFadeTime;
    public float _multiplierHoldTime;
    

    public override void OnCollideWithTaxi()
    {
        base.OnCollideWithTaxi();
        StartCoroutine(OnCollideWithTaxiCor());
    }

    private IEnumerator OnCollideWithTaxiCor()
    {
        if (TaxiController.instance != null)
        {
            ReelSymbol[] reel = ReelManagerView.instance.GetSymbols(Random.Range(0, ReelManagerView.instance._NumReels), false);
            Camera symbolCamera = CameraLocator.instance._symbols;
            ReelSymbol reelsymbol = reel[Random.Range(0, reel.Length)];
            Vector3 symbolScreenPos = symbolCamera.WorldToScreenPoint(reelsymbol.GetPosition(false));
            Camera cam3D = Camera3DController.instance._3DSceneAbove;
            // The depth is the obstacle's z offset from the 3D camera, so the converted target
            // keeps the obstacle's depth while lining up on screen with the symbol.
            symbolScreenPos.z = _t.position.z - cam3D.transform.position.z;
            Vector3 target = cam3D.ScreenToWorldPoint(symbolScreenPos);
            _t.DOMove(target, _moveToSymbolTime);
            yield return new WaitForSeconds(_moveToSymbolTime + _holdTimeOnSymbol);
            _obstacleMesh.SetActive(false);
            _multiplierText.gameObject.SetActive(true);
            // From() plays the fade in reverse, so the sprite starts at alpha 0 and rises to its
            // set alpha.
            _multiplierText.DOFade(0, _multiplierFadeTime).From();
            yield return new WaitForSeconds(_multiplierFadeTime + _multiplierHoldTime);
            _multiplierText.DOFade(0, _multiplierFadeTime);
        }
        Destroy(gameObject);
    }
}

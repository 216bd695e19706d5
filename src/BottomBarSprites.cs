/*
 * Serializable set of bottom bar sprites, win-area art and last-win coin animations, plus a flag
 * named _usesSpineAtlas.
 */
using UnityEngine;
using System;

[System.Serializable]
public struct BottomBarSprites
{
	public Sprite _middleBottomBarSprite;
	public Sprite _sideBottomBarSprite;
	public Sprite _inputSprite;
	public Sprite _winArea;
	public Sprite _lastWinAreaSides;
	public Sprite _winAreaSide;
	public CoinHitAnimation _lastWinVfx;
	public CoinHitAnimation _lastWinVfxTablet;
	public bool _usesSpineAtlas;
}

/*
 * Serializable set of top-bar button and background sprites, a text material, a Spine atlas flag
 * and a slider scale value; pixel sizes sit beside the sprite fields.
 */
using UnityEngine;
using System;

[Serializable]
public struct TopBarSprites
{
	public Sprite _menuButton;			// 	89x92
	public Sprite _paytableButton;		// 	89x92
	public Sprite _closeButton;			// 	89x92
	public Sprite _questSlider;			// 	368x144
	public Material _questSliderTextMat;
	public Sprite _input;				//  	308x64
	public Sprite _bg;					//	1280x168
	public bool _usesSpineAtlas;
	public float _questSliderScaleMod;
}

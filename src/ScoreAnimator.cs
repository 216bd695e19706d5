/*
 * Floats a score: it moves the text to _y over 80% of _animTime, fades in over the first 20% and
 * fades out from 60% to 80%, then destroys the object. With _animTime 2 it ends at 1.6 s.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class ScoreAnimator : MonoBehaviour
{
	[SerializeField] TextBoxProxy _text;
	[SerializeField] float _y;

	Transform _textT;

	[SerializeField] float _animTime = 2;

	void Awake()
	{
		_textT = _text.transform;
	}

	public void Animate(string val, Camera cam = null)
	{
		_text.text = val;
		_textT.DOLocalMoveY(_y, _animTime * 0.8f);

		Color color = _text.color;
		color.a = 0;
		_text.color = color;

		DOTween.ToAlpha(()=> _text.color, c => _text.color = c, 1, _animTime * 0.2f);
		DOTween.ToAlpha(()=> _text.color, c => _text.color = c, 0, _animTime * 0.2f).SetDelay(_animTime * 0.6f).OnComplete(()=>Destroy(gameObject));

		// A camera is passed on only if a CameraFacing sits on this object.
		if(cam != null)
		{
			CameraFacing camFace = GetComponent<CameraFacing>();
			if(camFace != null)
			{
				camFace.SetCamera(cam);
			}
			
		}
	}
}

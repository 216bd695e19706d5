/*
 * Switches a questionnaire step indicator between three looks: inactive (no fill, number shown),
 * active (left fill, number shown) and complete (both fills, checkmark shown). The complete and
 * inactive looks also tween the shown icon in from 4x scale. The fills are optional, but the
 * number and the checkmark must be assigned.
 */
using DG.Tweening;
using UnityEngine;

public class ReviewQuestionnaireProgressArrow : MonoBehaviour
{
	public GameObject _leftSideFill;
	public GameObject _rightSideFill;

	public GameObject _number;
	public GameObject _checkmark;

	public void SetActive()
	{
		if (_leftSideFill != null)
		{
			_leftSideFill.SetActive(true);
		}
		if (_rightSideFill != null)
		{
			_rightSideFill.SetActive(false);
		}
		_number.SetActive(true);
		_checkmark.SetActive(false);
	}

	public void SetComplete()
	{
		if (_leftSideFill != null)
		{
			_leftSideFill.SetActive(true);
		}
		if (_rightSideFill != null)
		{
			_rightSideFill.SetActive(true);
		}
		_number.SetActive(false);
		_checkmark.SetActive(true);


		_checkmark.transform.DOScale(4, 0.45f).From().SetEase(Ease.OutBack);
	}

	public void SetInActive()
	{
		if (_leftSideFill != null)
		{
			_leftSideFill.SetActive(false);
		}
		if (_rightSideFill != null)
		{
			_rightSideFill.SetActive(false);
		}

		_number.SetActive(true);
		_number.transform.DOScale(4, 0.3f).From().SetEase(Ease.OutBack);
		_checkmark.SetActive(false);
	}
}

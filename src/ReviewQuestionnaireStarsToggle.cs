/*
 * Fills the stars up to and including the clicked index, each popping in from zero scale, and
 * hides the rest. An out-of-range index logs an error and changes nothing; for example, index 2 of
 * 5 shows stars 0 to 2.
 */
using DG.Tweening;
using UnityEngine;

public class ReviewQuestionnaireStarsToggle : MonoBehaviour
{
	public GameObject[] _filledStars;

	public void StarClicked(int index)
	{
		if (index < 0 || index >= _filledStars.Length)
		{
			ZENLANIX.Debug.LogError("ReviewQuestionnaireStarsToggle: Incorrect star number! " + index);
			return;
		}

		for (int i = 0; i < _filledStars.Length; i++)
		{
			if (i <= index)
			{
				_filledStars[i].SetActive(true);
				var _t = _filledStars[i].transform;
				_t.localScale = Vector3.zero;
				_t.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
			}
			else
			{
				_filledStars[i].SetActive(false);
			}
		}
	}
}

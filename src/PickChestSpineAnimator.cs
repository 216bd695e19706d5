using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class PickChestSpineAnimator : MonoBehaviour {

	public bool _usingStaticOb = false;
	public bool _loopChestAnim;
	public bool _hideChestAnimOb;
	public GameObject _staticOb;
	public SkeletonAnimation _chestAnim;
	public string _chestAnimation;
	public float _chestAnimDuration;

	[Header("Start Animation Settings"), Space(10)] 
	public bool _playAnimOnStart = false;
	public float _activateStaticDelay;
	
	ProgressivePickChest _chest;
	
	public float _scaleInDuration = 0.5f;

	void Awake()
	{
		_chest = GetComponent<ProgressivePickChest>();

		if(_chest != null)
		{
			_chest.OnHideAnimate += ChestOnHideAnimate;
		}
	}

	void Start()
	{
		if(_playAnimOnStart)
		{
            StartCoroutine(PlayAnimOnStartCor());
        }
	}

	void ChestOnHideAnimate(ProgressivePickChest chest)
	{
		StartCoroutine(ChestOnHideAnimateCor(chest));
	}

	IEnumerator ChestOnHideAnimateCor(ProgressivePickChest pickedChest)
	{
		if(_usingStaticOb)
		{
			HideObject(_staticOb);
		}
		_chestAnim.gameObject.SetActive(true);
		_chestAnim.state.SetAnimation(0, _chestAnimation, _loopChestAnim);
		yield return new WaitForSeconds(_chestAnimDuration);
		if(_hideChestAnimOb)
		{
			HideObject(_chestAnim.gameObject);
		}
	}

	IEnumerator PlayAnimOnStartCor()
	{
		if(_usingStaticOb)
		{
			HideObject(_staticOb);
		}

		_chestAnim.gameObject.SetActive(true);
		_chestAnim.state.SetAnimation(0, _chestAnimation, false);
		yield return new WaitForSeconds(_activateStaticDelay);

		if(_staticOb != null)
		{
			_staticOb.transform.localScale = Vector3.zero;
			_staticOb.SetActive(true);

			_staticOb.transform.DOScale(Vector3.one, _scaleInDuration).SetEase(Ease.OutCirc);
		}

		if(_activateStaticDelay < _chestAnimDuration)
		{
			yield return new WaitForSeconds(_chestAnimDuration - _activateStaticDelay);
		}

		HideObject(_chestAnim.gameObject);
	}

	void HideObject(GameObject ob)
	{
		if(ob != null)
		{
			ob.SetActive(false);
		}
	}
}

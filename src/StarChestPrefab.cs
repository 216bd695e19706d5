/*
 * On Awake the chest starts at zero scale with the closed lid showing, then grows to full size
 * over _showAnimTime; OpenChest swaps the closed lid for the open one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using FC;
public class StarChestPrefab : MonoBehaviour
{
	public GameObject _topClosed;
	public GameObject _topOpen;

	public float _showAnimTime;
	public float _openDelay;

	Transform _t;
	private void Awake() {
		_t = this.transform;

		_topClosed.gameObject.SetActive(true);
		_topOpen.gameObject.SetActive(false);
		_t.localScale = Vector3.zero;
		StartCoroutine(ShowChest());
	}

	IEnumerator ShowChest() {
		yield return _t.DOScale(1.0f, _showAnimTime).WaitForCompletion();

	}

	public void OpenChest() {
		_topClosed.gameObject.SetActive(false);
		_topOpen.gameObject.SetActive(true);
	}
}

/*
 * On Start, endlessly yoyos local Y rotation between _start and _end degrees over _time seconds,
 * zeroing X and Z.
 */
using UnityEngine;
using DG.Tweening;

public class LerpBetweenRotations : MonoBehaviour 
{
	public float _start;
	public float _end;
    public float _time;
    public Ease _easeType;

	void Start () 
    {
	    DOTween.To(()=> _start, (newRotation) => {transform.localRotation = Quaternion.Euler(0, newRotation, 0);}, _end, _time).SetEase(_easeType).SetLoops(-1, LoopType.Yoyo);
	}
}

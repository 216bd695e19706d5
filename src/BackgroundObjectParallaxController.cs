/*
 * Moves background transforms sideways each time RunningAnimationController reports ground
 * movement. Any object that passes the left marker is wrapped to the right marker. Objects either
 * move by the scaled distance or by that distance divided by their z gap to the runner, so farther
 * objects drift more slowly. A wrapped object can optionally grow from near zero back to its
 * original scale in a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgroundObjectParallaxController : MonoBehaviour
{
    [Header("Transitions")]
    public bool _scaleTransition;
    [Header("Speed")]
    public bool _constantSpeed;
    public float _scaleSpeed = 0.001f;
    public float _scrollingSpeedMod = 1f;
    [Header("Objects")]
    public Transform[] _backgroundObjects;
    public Transform _offScreenLeft;
    public Transform _offScreenRight;

    private float _runnerZ;

    void Awake()
    {
        // RunningAnimationController.instance must already exist when this Awake runs. The
        // runner's z is read only once here.
        RunningAnimationController.instance._onGroundMoved += OnGroundMoved;
        _runnerZ = RunningAnimationController.instance._runnerRoot.position.z;
    }

    private void OnGroundMoved(float distance)
    {
        float amountToMoveBy = distance * _scrollingSpeedMod;

        for(int i = 0, amount = _backgroundObjects.Length; i < amount; i++)
        {
            float distanceToRunner = Mathf.Abs(_backgroundObjects[i].position.z - _runnerZ);

            if(_constantSpeed)
            {
                _backgroundObjects[i].position = new Vector3(_backgroundObjects[i].position.x + amountToMoveBy,
                                                             _backgroundObjects[i].position.y,
                                                             _backgroundObjects[i].position.z);
            }
            else
            {
                // For example, with a distance of -2, a mod of 1 and an object 4 units from the
                // runner in z, the object moves by -0.5.
                _backgroundObjects[i].position = new Vector3(_backgroundObjects[i].position.x + (amountToMoveBy / distanceToRunner),
                                                             _backgroundObjects[i].position.y,
                                                             _backgroundObjects[i].position.z);
            }

            // Only the left edge is checked, so wrapping relies on movement being negative. Only x
            // is snapped, and y and z stay unchanged.
            if(_backgroundObjects[i].position.x < _offScreenLeft.position.x)
            {
                _backgroundObjects[i].position = new Vector3(_offScreenRight.position.x,
                                                             _backgroundObjects[i].position.y,
                                                             _backgroundObjects[i].position.z);

                if(_scaleTransition)
                {
                    StartCoroutine(ScaleBackgroundObjects(_backgroundObjects[i]));
                }
            }
        }
    }

    private IEnumerator ScaleBackgroundObjects(Transform obj)
    {
        Vector3 originalScale = obj.localScale;
        float scaleFrom = 0.001f;
        float newScale = scaleFrom;

        // The scale grows uniformly from 0.001 by _scaleSpeed on every frame until it reaches the
        // original x scale. With a scale of 1 and the default speed, that takes about 1000 frames.
        // The original scale, including any non-uniform axes, is restored exactly afterwards.
        while(newScale < originalScale.x)
        {
            newScale += _scaleSpeed;
            obj.localScale = new Vector3(newScale, newScale, newScale);
            yield return new WaitForEndOfFrame();
        }
        
        obj.localScale = originalScale;
        yield return null;
    }
}

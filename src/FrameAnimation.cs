/*
 * Animates a set of objects in one of two ways, or blinks a root object instead. In tween mode
 * each object starts at a chosen corner of a box centred on its initial local position and travels
 * the four sides forever at constant speed; otherwise each object's Animator plays the state
 * "anim" from the start. When type is 1, Update randomly flickers alpha and scale. Start keeps
 * every sequence it builds so Stop, Restart and OnDestroy can pause, rewind or kill them.
 */
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;
using FC_Log = ZENLANIX.Debug;
using Debug = ZENLANIX.Debug;
#pragma warning disable 612, 618

public class FrameAnimation : MonoBehaviour {
    /// <summary>
    /// Per-object settings; the hidden fields are filled in by Start in the non-blink path and read
    /// by Update.
    /// </summary>
    [Serializable]
    public class AnimatedObject {
        /// <summary>
        /// Box corner the object starts at: 1 bottom-left, 2 top-left, 3 top-right, 4 bottom-right;
        /// Start resets any other value to 1.
        /// </summary>
        public int startPosition = 0;
        public Transform _t;
        public Animator _animator;

        [HideInInspector]
        public Renderer _r;
        [HideInInspector]
        public Vector3 _initPos;
        [HideInInspector]
        public Vector3 _startPos;
    }
    public float boxWidth;
    public float boxHeight;
    public int type = 1;
    public bool _useTween = true;
    public float singleLoopTime = 2;
    /// <summary>
    /// Multiplies singleLoopTime, so one lap around the box takes singleLoopTime times loops
    /// seconds; the sequence itself still repeats forever.
    /// </summary>
    public float loops = 1;
    public List<AnimatedObject> _animatedObjects = new List<AnimatedObject>();
    public int _blinkNum = 2;
    /// <summary>
    /// Counter shared by all objects and frames, so only every second pass of Update's loop body
    /// applies the flicker.
    /// </summary>
    private float ii;
    public Vector3 _startPos;
    public bool _doBlink = false;
    public Transform _blinkRoot = null;

    /// <summary>
    /// One sequence per object in tween mode, or the single blink sequence.
    /// </summary>
    private List<Sequence> _sequence = new List<Sequence>();

    void Start() {
        if (_animatedObjects == null) {
            _animatedObjects = new List<AnimatedObject>();
        }

        if (_doBlink) {
            DoBlink();
        } else {
            for (int i = 0; i < _animatedObjects.Count; i++) {
                var ao = _animatedObjects[i];
                ao._r = ao._t.GetComponent<Renderer>();
                ao._initPos = ao._t.localPosition;
                ao._t.localRotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0f, 360f)));

                if (_useTween) {
                    // This is the box perimeter; each side's duration is its share of the
                    // perimeter times the lap time, which keeps the speed constant. Example: width
                    // 4, height 2, singleLoopTime 2 and loops 1 give perimeter 12, durW 0.667 s
                    // and durH 0.333 s, so a lap takes 2 s.
                    float totalTime = boxWidth * 2 + boxHeight * 2;
                    float durW = (boxWidth / totalTime) * (singleLoopTime * loops);
                    float durH = (boxHeight / totalTime) * (singleLoopTime * loops);
                    float durSwap;
                    Vector3 dir1 = Vector3.zero;
                    Vector3 dir2 = Vector3.zero;
                    Vector3 dir3 = Vector3.zero;
                    Vector3 dir4 = Vector3.zero;
                    if (ao.startPosition < 1 || ao.startPosition > 4) {
                        ao.startPosition = 1;
                    }

                    switch (ao.startPosition) {
                        case 1:
                            ao._startPos = new Vector3(ao._initPos.x - boxWidth / 2, ao._initPos.y - boxHeight / 2, 0);
                            ao._t.localPosition = ao._startPos;
                            dir1 = new Vector3(0, boxHeight, 0);
                            dir2 = new Vector3(boxWidth, 0, 0);
                            dir3 = new Vector3(0, -boxHeight, 0);
                            dir4 = new Vector3(-boxWidth, 0, 0);
                            break;
                        case 2:
                            ao._startPos = new Vector3(ao._initPos.x - boxWidth / 2, ao._initPos.y + boxHeight / 2, 0);
                            ao._t.localPosition = ao._startPos;
                            dir1 = new Vector3(boxWidth, 0, 0);
                            dir2 = new Vector3(0, -boxHeight, 0);
                            dir3 = new Vector3(-boxWidth, 0, 0);
                            dir4 = new Vector3(0, boxHeight, 0);
                            // Corner 2's first side is horizontal, while the sequence below gives
                            // its first and third tweens durH, so the durations are swapped to
                            // match.
                            durSwap = durW; durW = durH; durH = durSwap;
                            break;
                        case 3:
                            ao._startPos = new Vector3(ao._initPos.x + boxWidth / 2, ao._initPos.y + boxHeight / 2, 0);
                            ao._t.localPosition = ao._startPos;
                            dir1 = new Vector3(0, -boxHeight, 0);
                            dir2 = new Vector3(-boxWidth, 0, 0);
                            dir3 = new Vector3(0, boxHeight, 0);
                            dir4 = new Vector3(boxWidth, 0, 0);
                            break;
                        case 4:
                            // Corner 4 is bottom-right; like corner 2 its first side is
                            // horizontal, so the side durations are swapped.
                            ao._startPos = new Vector3(ao._initPos.x + boxWidth / 2, ao._initPos.y - boxHeight / 2, 0);
                            ao._t.localPosition = ao._startPos;
                            dir2 = new Vector3(0, boxHeight, 0);
                            dir3 = new Vector3(boxWidth, 0, 0);
                            dir4 = new Vector3(0, -boxHeight, 0);
                            dir1 = new Vector3(-boxWidth, 0, 0);
                            durSwap = durW; durW = durH; durH = durSwap;
                            break;
                    }
                    // Loops(-1) repeats the four sides forever; each move is relative and the four
                    // moves sum to zero, so every lap ends back on the start corner.
                    var seq = new Sequence(new SequenceParms().Loops(-1));
                    seq.Append(HOTween.To(ao._t, durH, new TweenParms().Prop("localPosition", dir1, true).Ease(EaseType.Linear).OnComplete(Turn)));
                    seq.Append(HOTween.To(ao._t, durW, new TweenParms().Prop("localPosition", dir2, true).Ease(EaseType.Linear).OnComplete(Turn)));
                    seq.Append(HOTween.To(ao._t, durH, new TweenParms().Prop("localPosition", dir3, true).Ease(EaseType.Linear).OnComplete(Turn)));
                    seq.Append(HOTween.To(ao._t, durW, new TweenParms().Prop("localPosition", dir4, true).Ease(EaseType.Linear).OnComplete(Turn)));
                    seq.Play();

                    _sequence.Add(seq);
                }
                else {
                    if (ao._animator != null) {
                        ao._animator.enabled = true;
                        ao._animator.Play("anim", -1, 0);
                    }
                }
            }
        }

    }

    /// <summary>
    /// The flicker sets a random alpha between 0.4 and 1 and a random X and Y scale between 0.6 and
    /// 1, with Z scale 0.
    /// </summary>
    void Update() {
        for (int i = 0; i < _animatedObjects.Count; i++) {
            var ao = _animatedObjects[i];
            ii = ii + 1;
            if (ii > 1) {
                ii = 0;
                if (type == 1) {
                    if (ao._r != null) {
                        ao._r.material.color = new Color(1, 1, 1, UnityEngine.Random.Range(0.4f, 1.0f));
                    }
                    var angl = UnityEngine.Random.Range(0.6f, 1.0f);
                    ao._t.localScale = new Vector3(angl, angl, 0);
                }
            }
        }
    }

    void OnDestroy() {
        for (int i = 0; i < _sequence.Count; i++) {
            var seq = _sequence[i];
            if (seq != null) {
                seq.Kill();
            }
        }
    }

    void Turn() {

    }

    /// <summary>
    /// Stop and Restart act on the sequences or on the Animators depending on _useTween; in blink
    /// mode with _useTween set they act on the blink sequence.
    /// </summary>
    public void Stop() {
        if (_useTween) {
            for (int i = 0; i < _sequence.Count; i++) {
                var seq = _sequence[i];
                if (seq != null) {
                    seq.Pause();
                }
            }
        }
        else {
            for (int i = 0; i < _animatedObjects.Count; i++) {
                var ao = _animatedObjects[i];
                if (ao._animator != null) {
                    ao._animator.enabled = false;
                }
            }
        }
    }

    public void Restart() {
        if (_useTween) {
            for (int i = 0; i < _sequence.Count; i++) {
                var seq = _sequence[i];
                if (seq != null) {
                    seq.Restart();
                    seq.Play();
                }
            }
        }
        else {
            for (int i = 0; i < _animatedObjects.Count; i++) {
                var ao = _animatedObjects[i];
                if (ao._animator != null) {
                    ao._animator.enabled = true;
                    ao._animator.Play("anim", -1, 0);
                }
            }
        }
    }

    void DoBlink() {
        // Each blink is one shown step and one hidden step, so _blinkNum blinks fill the payline
        // animation time. Example: 2 s with _blinkNum 2 gives 0.5 s per step.
        float timeChange = SlotMachine._paylineAnimTime / (_blinkNum * 2);
        // With no root nothing is created, so the blink is skipped and _sequence stays empty.
        if(_blinkRoot == null) { return; }
        var seq = new Sequence(new SequenceParms().Loops(-1).OnStepComplete(() => {
            _blinkRoot.gameObject.SetActive(true);
        }));
        // Both tweens move by zero relative to the current position, so they only act as timers:
        // the root is hidden after the first and shown again when each loop completes.
        seq.Append(HOTween.To(transform, timeChange, new TweenParms().Prop("localPosition", Vector3.zero, true).OnComplete(() => {
            _blinkRoot.gameObject.SetActive(false);
        })));
        seq.Append(HOTween.To(_blinkRoot, timeChange, new TweenParms().Prop("localPosition", Vector3.zero, true)));

        seq.Play();

        _sequence.Add(seq);
    }
}

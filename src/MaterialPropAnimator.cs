/*
 * Tweens float or colour properties on the materials of listed renderers. With _runOnEnable set,
 * enabling the object plays them forward from start to end values. An animation event named
 * "disable" plays them in reverse and then deactivates the object. All tweens share this
 * component's instance id, which OnDestroy uses to kill them.
 */
using System;
using DG.Tweening;
using UnityEngine;


public class MaterialPropAnimator : MonoBehaviour
{
    public enum PropType 
    { 
        Float, 
        Color, 
    };

    [Serializable]
    public class Entry
    {
        public MeshRenderer _renderer;
        public string _propertyName;
        public PropType _propertyType;
        public float _floatStartValue;
        public float _floatEndValue;
        public Color _colorStartValue;
        public Color _colorEndValue;
        public float _duration = 0.5f;
    }
    
    [SerializeField]
    private Entry[] _animatedMaterials;
    [SerializeField]
    private bool _runOnEnable;

    void Awake()
    {
        AnimationEventsListener listener = GetComponent<AnimationEventsListener>();
        if (listener != null)
        {
            listener.OnEventReceived += OnEvent;
        }
    }

    private void OnEvent(string eventName)
    {
        if (eventName == "disable")
        {
            Animate(false, true);
        }
    }

    private void OnEnable()
    {
        if (_runOnEnable)
        {
            Animate(true, false);
        }
    }
    
    void OnDestroy()
    {
        DOTween.Kill(GetInstanceID());
    }

    public void Animate(bool direct, bool disableOnComplete)
    {
        // Inactive objects are skipped, so a disable event on an object that is already hidden
        // does nothing.
        if (!gameObject.activeSelf)
            return;

        if (_animatedMaterials == null)
            return;

        Tweener tweener = null;
        foreach (var entry in _animatedMaterials)
        {
            if (entry._renderer == null || entry._renderer.material == null)
                continue;

            // Renderer.material gives this renderer its own material instance, so other renderers
            // that share the asset are not affected.
            Material mat = entry._renderer.material;
            switch (entry._propertyType)
            {
                case PropType.Float:
                {
                    // When direct is false, the pair is swapped so the property plays back from
                    // the end value to the start value.
                    float startValue = direct ? entry._floatStartValue : entry._floatEndValue;
                    float endValue = direct ? entry._floatEndValue : entry._floatStartValue;
                    mat.SetFloat(entry._propertyName, startValue);
                    Tweener t = mat.DOFloat(endValue, entry._propertyName, entry._duration)
                        .SetId(GetInstanceID());
                    if (tweener == null)
                    {
                        tweener = t;
                    }
                    break;
                }
                case PropType.Color:
                {
                    Color startValue = direct ? entry._colorStartValue : entry._colorEndValue;
                    Color endValue = direct ? entry._colorEndValue : entry._colorStartValue;
                    mat.SetColor(entry._propertyName, startValue);
                    Tweener t = mat.DOColor(endValue, entry._propertyName, entry._duration)
                        .SetId(GetInstanceID());
                    if (tweener == null)
                    {
                        tweener = t;
                    }
                    break;
                }
            }
        }

        // Only the first tweener started gets the completion callback, so deactivation follows
        // that entry's duration rather than the longest one.
        if (disableOnComplete && tweener != null)
        {
            tweener.OnComplete(() => { gameObject.SetActive(false); });
        }
    }
}

/*
 * Drives one animal capsule by switching the Spine skin on every animal layer, toggling which
 * capsule animation object is active, and tinting the rise skeletons. The calls form a cycle.
 * PlayRiseSkeletonAnimation shows the animation root in place of the static capsule, and
 * PlayBobSkeletonAnimation swaps the rise object for the bob object. BobAnimationOver swaps them
 * back, and RetractContainer replaces rise with the retract root. Clear restores the starting
 * state. AnimalData is a plain record holding a position, three capsule positions, a value and a
 * symbol value.
 */
using UnityEngine;
using DG.Tweening;

public class AnimalContainer : MonoBehaviour
{
    public TextBoxProxy _valueText;
    [HideInInspector]
    public SymbolValue _symbolValue;
    [HideInInspector]
    public double _value;
    public Transform _t;
    public GameObject _animationRoot;
    public GameObject _capsuleRiseAnimation;
    public GameObject _capsuleAnimationStatic;
    public GameObject _capsuleBobAnimation;
    public GameObject _capsuleRetractRoot;
    public SkeletonAnimation[] _capsuleRiseSkeletonAnimations;
    public SkeletonAnimation[] _capsuleBobSkeletonAnimations;
    public SkeletonAnimation[] _capsuleRetractAnimations;
    public SkeletonAnimation[] _animalLayers;
    
    private void Awake()
    {
        _t = transform;
    }

    public void SetAnimal(string animalName)
    {
        // Each layer is activated and given the same skin name, then Reset so that it is rebuilt
        // with that skin.
        for(int i = 0, amount = _animalLayers.Length; i < amount; i++)
        {
            _animalLayers[i].gameObject.SetActive(true);
            _animalLayers[i].initialSkinName = animalName;
            _animalLayers[i].Reset();
        }
    }
    
    public void TweenValue(double value)
    {
        _value = value;
    }

    public void HideText()
    {
    }

    public void PlayRiseSkeletonAnimation()
    {
        _animationRoot.SetActive(true);
        _capsuleAnimationStatic.SetActive(false);
    }

    public void PlayBobSkeletonAnimation()
    {
        _capsuleRiseAnimation.SetActive(false);
        _capsuleBobAnimation.SetActive(true);
    }

    public void BobAnimationOver()
    {
        _capsuleRiseAnimation.SetActive(true);

        for(int i = 0, amount = _capsuleBobSkeletonAnimations.Length; i < amount; i++)
        {
            _capsuleBobSkeletonAnimations[i].Reset();
        }

        _capsuleBobAnimation.SetActive(false);
    }

    public void RetractContainer()
    {
        _capsuleRiseAnimation.SetActive(false);
        _capsuleRetractRoot.SetActive(true);
    }

    public void Clear()
    {
        // Rise and retract skeletons are reset before their objects are re-enabled or hidden, so
        // the next cycle starts from their first frame.
        for(int i = 0, amount = _capsuleRiseSkeletonAnimations.Length; i < amount; i++)
        {
            _capsuleRiseSkeletonAnimations[i].Reset();
        }
        
        _capsuleRiseAnimation.SetActive(true);

        for(int i = 0, amount = _capsuleRetractAnimations.Length; i < amount; i++)
        {
            _capsuleRetractAnimations[i].Reset();
        }

        _capsuleRetractRoot.SetActive(false);

        // Every layer goes back to the "default" skin, and the layers are left active.
        SetAnimal("default");

        // The root is returned to its parent's origin and hidden, with the static capsule shown in
        // its place, which matches the state before PlayRiseSkeletonAnimation.
        _animationRoot.transform.localPosition = Vector3.zero;
        _animationRoot.SetActive(false);
        _capsuleAnimationStatic.SetActive(true);

        _symbolValue = SymbolValue.None;
        _value = 0;
    }

    public void Darken()
    {
        // Multiplies the RGB of each rise skeleton to 70% and keeps alpha at 1.
        Color darkenColor = new Color(0.7f, 0.7f, 0.7f, 1f);

        for(int i = 0, amount = _capsuleRiseSkeletonAnimations.Length; i < amount; i++)
        {
            Spine.Skeleton skeleton = _capsuleRiseSkeletonAnimations[i].Skeleton;

            // Skeleton can be null before a SkeletonAnimation has built its skeleton, so such
            // entries are skipped.
            if(skeleton != null)
            {
                skeleton.R = darkenColor.r;
                skeleton.G = darkenColor.g;
                skeleton.B = darkenColor.b;
                skeleton.A = darkenColor.a;
            }
        }

        if(_valueText != null)
        {
        }
    }

    public void ResetColor()
    {
        for(int i = 0, amount = _capsuleRiseSkeletonAnimations.Length; i < amount; i++)
        {
            Spine.Skeleton skeleton = _capsuleRiseSkeletonAnimations[i].Skeleton;

            if(skeleton != null)
            {
                // White is (1,1,1,1), so this undoes Darken.
                skeleton.R = Color.white.r;
                skeleton.G = Color.white.g;
                skeleton.B = Color.white.b;
                skeleton.A = Color.white.a;
            }
        }

        if(_valueText != null)
        {
        }
    }
}

public class AnimalData
{
    public int _position;
    /// <summary>
    /// Always allocated with three slots.
    /// </summary>
    public SymbolPosition[] _capsulePosition = new SymbolPosition[3];
    public double _value;
    public SymbolValue _symbolValue;
}

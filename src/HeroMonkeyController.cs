/*
 * Plays named Spine animations on one hero skeleton, always on track 0. Awake fills any animation
 * name left empty in the inspector with a built-in default, so inspector values take priority.
 * Each public Play method goes through DoPlay. DoPlay checks that the name exists in the skeleton
 * data, starts it from time zero, and for one-shot clips queues a looping idle to follow. The idle
 * is the vine or no-vine variant depending on the noVine flag. QueueAnimation appends without
 * interrupting the current entry, and ChangeSortingLayer moves every renderer under the skeleton
 * to a new sorting layer.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class HeroMonkeyController : MonoBehaviour
{
    [SerializeField] private SkeletonAnimation _animation;
    [SerializeField] private string _animationIdle;
    [SerializeField] private string _animationIdleNoVine;
    [SerializeField] private string _animationJumpUp;
    [SerializeField] private string _animationSwing1;
    [SerializeField] private string _animationSwing2;
    [SerializeField] private string _animationSwing3;
    [SerializeField] private string _animationCheers;
    [SerializeField] private string _animationDanceLoop;
    [SerializeField] private string _animationCelebration;
    [SerializeField] private string _animationBonusIntro;
    [SerializeField] private string _animationBonusOutro;
    [SerializeField] private string _animationBonusOutro2;
    [SerializeField] private string _animationBonusCheer;
    [SerializeField] private FCSoundClip _respinStart;

    public Transform _ballTarget;
    /// <summary>
    /// Cached transform, assigned once in Awake, so other code can read it without repeated
    /// lookups.
    /// </summary>
    public Transform _t { get; private set; }
    private void Awake()
    {
        _t = transform;
        // Each default applies only when the serialized string is null or empty, so a value set in
        // the inspector is kept.
        if (_animationIdle.IsEmpty())
            _animationIdle = "animation idle";
        if (_animationIdleNoVine.IsEmpty())
            _animationIdleNoVine = "animation STATIC NO VINE";
        if (_animationJumpUp.IsEmpty())
            _animationJumpUp = "animation jumpUp";
        if (_animationSwing1.IsEmpty())
            _animationSwing1 = "animation swing 1-2";
        if (_animationSwing2.IsEmpty())
            _animationSwing2 = "animation swing 3";
        if (_animationSwing3.IsEmpty())
            _animationSwing3 = "animation swing 4-5";
        if (_animationCheers.IsEmpty())
            _animationCheers = "animation cheers";
        if (_animationCelebration.IsEmpty())
            _animationCelebration = "animation celebration";
        if (_animationBonusIntro.IsEmpty())
            _animationBonusIntro = "animation BONUS_intro_FINAL1";
        if (_animationBonusOutro.IsEmpty())
            _animationBonusOutro = "animation BONUS_outro_part1";
        if (_animationBonusOutro2.IsEmpty())
            _animationBonusOutro2 = "animation BONUS_outro_part2";
        if (_animationDanceLoop.IsEmpty())
            _animationDanceLoop = "animation_loop_after_cheer";
        if (_animationBonusCheer.IsEmpty())
            _animationBonusCheer = "animation cheers-NOVINESTOTAL";
    }

    [ContextMenu("PlayIdle")]
    public void PlayIdle()
    {
        DoPlay(_animationIdle, true);
    }

    [ContextMenu("PlayIdle")]
    public void PlayIdleNoVine()
    {
        DoPlay(_animationIdleNoVine, true);
    }

    [ContextMenu("PlayJumpUp")]
    public void PlayJumpUp()
    {
        // One-shot clip; DoPlay queues the regular looping idle to follow it.
        DoPlay(_animationJumpUp, false, true);
    }

    [ContextMenu("PlaySwing1")]
    public void PlaySwing1()
    {
        // Each swing variant plays the same respin start sound before its animation.
        AudioPlayer.instance.PlaySoundEffect(_respinStart);
        DoPlay(_animationSwing1, false, true);
    }

    [ContextMenu("PlaySwing2")]
    public void PlaySwing2()
    {
        AudioPlayer.instance.PlaySoundEffect(_respinStart);
        DoPlay(_animationSwing2, false, true);
    }

    [ContextMenu("PlaySwing3")]
    public void PlaySwing3()
    {
        AudioPlayer.instance.PlaySoundEffect(_respinStart);
        DoPlay(_animationSwing3, false, true);
    }

    [ContextMenu("PlayCheers")]
    public void PlayCheers()
    {
        DoPlay(_animationCheers, false, true);
    }

    [ContextMenu("PlayCelebration")]
    public void PlayCelebration()
    {
        DoPlay(_animationCelebration, false, true);
    }
    
    [ContextMenu("PlayBonusIntro")]
    public void PlayBonusIntro()
    {
        // The noVine flag makes the looping idle that follows the no-vine variant rather than the
        // regular idle.
        DoPlay(_animationBonusIntro, false, true, true);
    }

    [ContextMenu("PlayBonusOutro1")]
    public void PlayBonusOutro1()
    {
        DoPlay(_animationBonusOutro, false, true, true);
    }

    [ContextMenu("PlayBonusOutro2")]
    public void PlayBonusOutro2()
    {
        // Unlike the intro and the first outro part, this returns to the regular idle with the
        // vine.
        DoPlay(_animationBonusOutro2, false, true);
    }

    [ContextMenu("PlayBonusBonusCheer")]
    public void PlayBonusCheer()
    {
        DoPlay(_animationBonusCheer, false, true, true);
    }

    [ContextMenu("PlayCheersAndDanceLoop")]
    public void PlayCheersAndDanceLoop()
    {
        // Called with the defaults, which means non-looping and with no idle queued. The dance
        // loop is therefore the only entry that follows the cheer.
        DoPlay(_animationCheers);
        QueueAnimation(_animationDanceLoop, true);
    }

    /// <summary>
    /// Loop makes the clip repeat on track 0; shotAnim queues a looping idle after it; noVine picks
    /// which idle that is and matters only when shotAnim is true.
    /// </summary>
    public void DoPlay(string animationName, bool loop = false, bool shotAnim = false, bool noVine = false)
    {
        // The name is looked up first, so a missing animation is logged and the track is left
        // untouched.
        if (_animation.state.Data.skeletonData.FindAnimation(animationName) != null)
        {
            _animation.state.SetAnimation(0, animationName, loop);
            TrackEntry trackEntry = _animation.state.GetCurrent(0);
            // Rewinds the new entry to its first frame so the clip always plays from the start.
            if (trackEntry != null)
                trackEntry.Time = 0;
            if (shotAnim)
                _animation.state.AddAnimation(0, noVine ? _animationIdleNoVine : _animationIdle, true, 0);
        }
        else
        {
            Debug.LogErrorFormat("Animation not found: {0}", animationName);
        }
    }

    public void QueueAnimation(string animationName, bool loop)
    {
        if (_animation.state.Data.skeletonData.FindAnimation(animationName) != null)
        {
            // Appended behind whatever is already on track 0, without clearing or interrupting it.
            _animation.state.AddAnimation(0, animationName, loop, 0);
        }
        else
        {
            Debug.LogErrorFormat("Animation not found: {0}", animationName);
        }
    }

    public void ChangeSortingLayer(string newLayer)
    {
        // The true argument includes renderers on inactive children, so they also pick up the
        // layer when later enabled.
        var renderers = _animation.GetComponentsInChildren<Renderer>(true);

        for (int i = 0; i < renderers.Length; i++)
        {
            renderers[i].sortingLayerName = newLayer;
        }
    }
}

/*
 * Shows download progress as water rising in two stages with a moving edge, and plays a key hole
 * tween on unlock. Awake records the edge's start height and the water's full scales, which
 * SyncView uses as limits each time the base class sets progress.
 */
using UnityEngine;

public class DownloadAnimationController : DownloadAnimationControllerBase
{
    public Transform _keyHole;

    public Transform _edge;
    public Transform _water1;
    public Transform _water2;
    public Transform _shadow;

    public float edgeShiftMultiplier = 1.68f;

    private float _maxWater1ScaleY;
    private Vector3 _water2Scale;

    private float _startEdgeY;

    void Awake()
    {
        _startEdgeY = _edge.localPosition.y;
        _maxWater1ScaleY = _water1.localScale.y;
        _water2Scale = _water2.localScale;
    }

    public override void SyncView()
    {
        // Normally water1 fills over 0–70 and water2 over 70–100, so progress 85 gives a full
        // water1 and water2 at half its stored height. With _isSlotsVacation set, water1 alone
        // fills over 0–100 and water2 is left as it was.
        if (GameSettings.instance._isSlotsVacation)
        {
            _water1.localScale = new Vector3(1f, progress / 100f * _maxWater1ScaleY, 1f);
        }
        else if (progress < 70f)
        {
            _water1.localScale = new Vector3(1f, progress / 70f * _maxWater1ScaleY, 1f);
            _water2.localScale = new Vector3(_water2Scale.x, 0f, 1f);
        }
        else
        {
            _water1.localScale = new Vector3(1f, _maxWater1ScaleY, 1f);
            _water2.localScale = new Vector3(_water2Scale.x, (progress - 70f)/30f * _water2Scale.y, 1f);
        }

        float shiftAmount = progress * edgeShiftMultiplier;

        _edge.localPosition = new Vector3(
            _edge.localPosition.x,
            _startEdgeY + shiftAmount,
            _edge.localPosition.z);

        // The edge widens and then narrows: 70 gives 1, 85 gives 1.5 and 92.5 gives 1.25. At 100
        // no branch runs and the last scale stays.
        if (progress < 70)
        {
            _edge.localScale = new Vector3(1f, 1f, 1f);
        }
        else if (progress >= 70 && progress < 85)
        {
            _edge.localScale = new Vector3(1f + (progress - 70) / 30, 1f, 1f);
        }
        else if (progress >= 85 && progress < 100)
        {
            _edge.localScale = new Vector3(1.5f - ((progress - 85) / 15)*0.5f, 1f, 1f);
        }
    }

    public override void AnimateOnUnlock()
    {
        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._unlockLockSpin);

        _keyHole.localPosition = Vector3.zero;
        _keyHole.localRotation = Quaternion.identity;
        _keyHole.localScale = Vector3.one;

        // From tweens start at the given position, double scale and 90° rotation, and end at the
        // values just reset above, over 0.7 seconds.
        Holoville.HOTween.HOTween.From(_keyHole, 0.7f, new Holoville.HOTween.TweenParms().Prop("position", new Vector3(512, 384, _keyHole.position.z)).Prop("localScale", new Vector3(2f, 2f, 2f)).Prop("localRotation", Quaternion.Euler(0, 0, 90)));
    }

    public override void ShowError(string title)
    {
        
    }

    public override void OnHide()
    {

    }
}

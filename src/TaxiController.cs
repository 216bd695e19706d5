/*
 * Holds the taxi's camera rig as a static instance. On wake it instantiates the camera set under
 * _cameraRoot, keeps its Animator, and registers debug buttons for free spins, left and right
 * turns, side movement and a full-reels respin. Turn tweens the root's yaw and returns the tween
 * length, which StreetBlockController waits on before resuming the street.
 */
using UnityEngine;
using DG.Tweening;

public class TaxiController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the most recently woken controller replaces any earlier one.
    /// </summary>
    public static TaxiController instance;

    public Transform _t;
    public Transform _cameraRoot;
    public StreetBlockController _streetBlockController;
    public EnvironmentalStreetObstacle _trashCanPrefab;
    public MultiplierStreetObstacle _trashCanMultiplierPrefab;
    public Transform _cameras;
    public float _trashcanZStartPos;

    private Animator _cameraAnimator;

    private void Awake()
    {
        instance = this;
        Transform cameraTransform = FCUtils.InstantiateAsChild(_cameras, _cameraRoot, false);
        _cameraAnimator = cameraTransform.GetComponent<Animator>();
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;        
    }

    private void OnDestroy()
    {
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    /// <summary>
    /// Tweens the root's yaw over one second and returns 1; the return value must match the tween
    /// duration, because DoTurn waits exactly that long.
    /// </summary>
    public float Turn(float degrees)
    {
        _cameraRoot.DORotate(_cameraRoot.eulerAngles + new Vector3(0.0f, degrees, 0.0f), 1);
        return 1;
    }

    public void SideToSide()
    {
        _cameraAnimator.SetTrigger("SideMovement");
    }

    /// <summary>
    /// The turn buttons only queue a turn block through the street controller; the turn itself
    /// happens when the camera reaches it.
    /// </summary>
    private void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, System.Collections.Generic.List<DebugButton> buttons)
    {
        buttons.Add(debug.AddButton("Free Spins", new UnityEngine.Events.UnityAction(() =>
            {
                h.ForceScatters();
            }),
            true,
            OptionsScreenDebugButtons.Visiblity.Both));

        buttons.Add(debug.AddButton("Turn Right", new UnityEngine.Events.UnityAction(() =>
        {
            _streetBlockController.AddTurnBlock(true);
        }),
            true,
            OptionsScreenDebugButtons.Visiblity.Both));

        buttons.Add(debug.AddButton("Turn Left", new UnityEngine.Events.UnityAction(() =>
        {
            _streetBlockController.AddTurnBlock(false);
        }),
            true,
            OptionsScreenDebugButtons.Visiblity.Both));

        buttons.Add(debug.AddButton("Side To Side", new UnityEngine.Events.UnityAction(() =>
        {
            SideToSide();
        }),
            true,
            OptionsScreenDebugButtons.Visiblity.Both));

        buttons.Add(debug.AddButton("Full Reels Respin", new UnityEngine.Events.UnityAction(() =>
        {
            h.ForceSpinSequence("CTFullReelsRespin");
        }),
            true,
            OptionsScreenDebugButtons.Visiblity.Both));
    }
}

/*
 * Cross-fades between the on and off visuals of a tk2d toggle with HOTween, and reports the new
 * state to listeners when it is pressed.
 */
using UnityEngine;
using Holoville.HOTween;

public class ToggleButton : MonoBehaviour
{
	public tk2dSprite _onState;
	public tk2dSlicedSprite _onStateSliced;
    public tk2dSprite _offState;
	public tk2dSlicedSprite _offStateSliced;
	
	public event System.Action<bool> _onPressEvent;
	
	public bool _state = false;
	public TextBoxProxy _onStateText;
    public TextBoxProxy _offStateText;
	
	private float _animationTime = 0.25f;
	
	/// <summary>
	/// When state is true, the on visuals fade to alpha 1 and the off visuals to alpha 0; when
	/// false, the reverse. Each fade takes _animationTime.
	/// </summary>
	public void UpdateState(bool state)
	{
		_state = state;
		
		Color inactiveColor = new Color(1,1,1,0);
		Color activeColor = new Color(1,1,1,1);
		
		if (_state)
		{
			inactiveColor.a = 1;
			activeColor.a = 0;
		}
		
		AnimateColor(_offState, activeColor, _animationTime);
		AnimateColor(_offStateSliced, activeColor, _animationTime);
        AnimateColor(_offStateText, activeColor, _animationTime);
		
        AnimateColor(_onState, inactiveColor, _animationTime);
		AnimateColor(_onStateSliced, inactiveColor, _animationTime);
        AnimateColor(_onStateText, inactiveColor, _animationTime);
    }
    
    /// <summary>
    /// The event is raised after UpdateState has started the fades, so listeners receive the state
    /// that was just flipped.
    /// </summary>
    private void ButtonPressed()
    {
		_state = !_state;
		UpdateState(_state);
		_onPressEvent.Invoke(_state);
    }
    
	void AnimateColor(UnityEngine.Object target, Color clr, float time)
	{
		// HOTween linearly animates the target's property named "color". Unassigned visuals are
		// skipped, so any of the six may be left empty.
		if (target != null)
			HOTween.To(target, time, new TweenParms().Prop("color", clr).Ease(EaseType.Linear));
	}
}

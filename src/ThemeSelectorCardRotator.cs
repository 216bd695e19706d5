/*
 * Switches one lobby card between an animated and a static look as the lobby's animation index
 * changes. ToggleRotation subscribes to UILobby's index event. When the index matches _index, the
 * card plays its particles, unfreezes its Spine tracks, enables its Animators and shows its extra
 * objects; otherwise SetState turns them back. SetState also keeps the card's tile in the lobby's
 * list of animating tiles. The component lists are filled by FillArrays or in the inspector, and
 * SetState drives only what they hold.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;

public class ThemeSelectorCardRotator : MonoBehaviour
{
	public int				        _index;
    public bool                     _isStatic;              // Static, not animated, regular state

    public UITileNew                 tile;                   // parent card

	public List<GameObject>			_otherObjects			= new List<GameObject>();

	public List<ParticleSystem>		_particles;
	public List<SkeletonAnimation> 	_animations;
	public List<Animator>			_animators;
    public List<SpineChangeMaterial> _spineChangeMaterials;
	
	private void Awake ()
	{
	}

    public void ToggleRotation(bool state)
    {
        if (state)
        {
            // Each true call adds another subscription, so calls with true and false need to be
            // paired.
            UILobby.instance.OnAnimationIndexChanged += OnAnimationIndexChanged;
        }
        else
        {
            UILobby.instance.OnAnimationIndexChanged -= OnAnimationIndexChanged;
            // Turning rotation off also forces the static look, so the card does not stay animated
            // after it stops listening.
            SetState(false);
        }
    }

    private void OnAnimationIndexChanged(int index)
    {
        // A static card animates only when its own index comes up, while an animated card goes
        // static on any index event, even its own index again.
        if(index == _index && _isStatic)
        {
            SetState(true);
        }
        else if(!_isStatic)
        {
            SetState(false);
        }

    }

    public void SetState(bool state)
    {

        if (state)
        {
            _isStatic = false;
            // Show animated card
            PlayParticles();
            SetAnimators(false);
            SetSpineChangeMaterials(true);
            FCUtils.GameObjectsSetActive(_otherObjects, true);

            // The Contains checks keep the tile in the list at most once.
            if (!UILobby.instance._currentlyAnimatingTiles.Contains(tile))
            {
                UILobby.instance._currentlyAnimatingTiles.Add(tile);
            }
        }
        else
        {
            _isStatic = true; 
            // Show static card
            PauseParticles();
            SetAnimators(true);
            SetSpineChangeMaterials(false);
            FCUtils.GameObjectsSetActive(_otherObjects, false);

            if (UILobby.instance._currentlyAnimatingTiles.Contains(tile))
            {
                UILobby.instance._currentlyAnimatingTiles.Remove(tile);
            }
        }

        // Runs after _isStatic is set, so Spine tracks freeze or resume to match the new state.
        SetAnimations();

    }

    public void FillArrays(GameObject go)
    {
		// Inactive children are included, so components on disabled parts are still driven.
		_particles 				= new List<ParticleSystem>		( go.GetComponentsInChildren<ParticleSystem>(true) );
		_animations				= new List<SkeletonAnimation>	( go.GetComponentsInChildren<SkeletonAnimation>(true) );
		_animators				= new List<Animator>			( go.GetComponentsInChildren<Animator>(true) );
        _spineChangeMaterials    = new List<SpineChangeMaterial>  ( go.GetComponentsInChildren<SpineChangeMaterial>(true) );
    }

    public void ResetState()
    {
		// Tweak particle systems to get "start from a clean state" effect
		if (_particles != null)
		{
			for (var i = 0; i < _particles.Count; i++)
			{
				ParticleSystem p = _particles[i];
				p.Clear();
				p.Pause();
				// With playOnAwake off, the systems do not start by themselves when they are
				// enabled again.
				p.playOnAwake = false;
				p.time = 0;
			}
		}
    }

    private void PlayParticles()
    {
		if ( _particles == null ) return;
		for( int i = 0; i < _particles.Count; i++ )
		{
			if( _particles[i] != null )
			{
				_particles[i].Play();
				_particles[i].enableEmission = true;
                // Time is reset to 0 so each activation starts the effect from the beginning.
                _particles[i].time = 0;
			}
		}
    }
	
	private void PauseParticles()
	{
		if ( _particles == null ) return;
		for( int i = 0; i < _particles.Count; i++ )
		{
			ParticleSystem p = _particles[i];
			
			if( p != null )
			{
                // Only emission is turned off; particles already emitted keep simulating until
                // they die out.
                p.enableEmission = false;
                p.playOnAwake = false;
                p.time = 0;
            }
        }
	}

    private void SetAnimations()
    {
        if (_animations == null)
        {
            return;
        }

        for (int i = 0; i < _animations.Count; i++)
        {
            SkeletonAnimation s = _animations[i];
            if (s != null)
            {
                // Skeletons not yet rendered are handled in their OnRendered callback, and the
                // delegate reads _isStatic when it fires rather than when it was added.
                if (s.rendered)
                {
                    PauseAnimation(s, _isStatic);
                }
                else
                {
                    s.OnRendered += delegate(SkeletonRenderer skeletonRenderer)
                    {
                        PauseAnimation((SkeletonAnimation)skeletonRenderer, _isStatic);
                    };
                }
            }
        }
    }

    private void PauseAnimation(SkeletonAnimation anim, bool pause)
    {
        if (anim.state != null)
        {
            TrackEntry t = anim.state.GetCurrent(0);
            if (t != null)
            {
                // The track is rewound to 0 either way; timeScale 0 holds it on its first frame,
                // and 1 plays it.
                t.Time = 0;
				t.timeScale = pause ? 0 : 1;
            }
        }
        
    }
	
	private void SetAnimators(bool pause)
	{
		if ( _animators == null ) return;
		for( int i = 0; i < _animators.Count; i++ )
		{
			Animator a = _animators[i];
			if( a != null )
            {
                a.enabled = !pause;
                // Restarts the current state of layer 0 from normalized time 0, whether the
                // Animator is being enabled or disabled.
                a.Play(a.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0);
            }
		}
	}

    /// <summary>
    /// SpineChangeMaterial objects are shown only in the animated look.
    /// </summary>
    private void SetSpineChangeMaterials(bool active)
    {
        if (_spineChangeMaterials != null && _spineChangeMaterials.Count > 0)
        {
            for (int i = 0, n = _spineChangeMaterials.Count; i < n; ++i)
            {
                if (_spineChangeMaterials[i] != null)
                {
                    _spineChangeMaterials[i].gameObject.SetActive(active);
                }
            }
        }
    }


}

/*
 * Drives a tournament payout panel that slides down from above its resting spot and back up. Start
 * hides it SLIDE_OFFSET higher with one loading row. UpdatePayoutInfo rebuilds the rows, grows the
 * backgrounds by an extension for long lists, and moves the hidden panel by the same amount, so
 * SlideIn and SlideOut always travel SLIDE_OFFSET plus the current extension. The _animating and
 * _shown flags gate toggling. Payout updates that arrive during a tween are put off until it ends.
 */
using Facebook.MiniJSON;
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;
using Sirenix.OdinInspector;
using Holoville.HOTween;

public class TournamentPayoutSlider : MonoBehaviour
{

    /// <summary>
    /// Distance the panel sits above its shown position while hidden, before any extension is
    /// added.
    /// </summary>
    private const float SLIDE_OFFSET = 250f;
    /// <summary>
    /// Vertical spacing between payout rows, and also the height added to the backgrounds for each
    /// extra row.
    /// </summary>
    private const float SLOT_HEIGHT = 20f;
    /// <summary>
    /// Up to seven rows fit without growing the panel. Each row after that adds SLOT_HEIGHT until
    /// the row count passes NUM_OF_SLOTS_MAX_EXTENSION, where the size is capped and the scroll
    /// area takes over.
    /// </summary>
    private const int NUM_OF_SLOTS_NO_EXTENSION = 7;
    private const int NUM_OF_SLOTS_MAX_EXTENSION = 25;

    public TournamentSlotUi _playerSlot;
    public tk2dSlicedSprite _background;
    public TournamentPayoutSlot _paylineSlotPrefab;
    public tk2dSlicedSprite _paylineAreaBackground;
    public List<TournamentPayoutSlot> _paylines;
    public Transform _bottomMask;

    public tk2dUIScrollableArea _scrollArea;

    public GameObject _facebookButton;

    private TournamentPayoutLevel[] _payouts;
    /// <summary>
    /// Extra height now applied to the backgrounds and to the slide distance. It is compared with
    /// each new value so only the difference gets applied.
    /// </summary>
    private float _currentExtension;
    private bool _shown;
    private bool _animating;
    /// <summary>
    /// Set while a deferred-update coroutine is pending, so at most one is started.
    /// </summary>
    private bool _waitingForAnimation;

    void Start()
    {
        _shown = false;
        _animating = false;
        _waitingForAnimation = false;

        _paylines = new List<TournamentPayoutSlot>();
        // A single placeholder row shows LOADING until UpdatePayoutInfo replaces it.
        _paylines.Add(CreateSlot(null, 0));
	_currentExtension = 0f;
	_scrollArea.gameObject.SetActive(false);


        // Starts hidden, moved up by SLIDE_OFFSET; SlideIn later moves it back down.
        transform.Translate(0f, SLIDE_OFFSET, 0f, Space.Self);

        if(_facebookButton != null)
        _facebookButton.SetActive(ShouldShowFacebookButton());
    }

     public void UpdatePlayerScore(double score)
    {
	_playerSlot.SetScore(score, bounce: false);
    }

    public void ConnectedToFacebook(string fbId)
    {
	_playerSlot.ConnectedToFacebook(fbId);
    }



    /// <summary>
    /// Clones the row prefab under the prefab's parent, at its position and on its layer, then
    /// moves it down by SLOT_HEIGHT times index, so index 3 sits 60 units below the prefab. Null
    /// data gives a LOADING row.
    /// </summary>
    private TournamentPayoutSlot CreateSlot(TournamentPayoutLevel data, int index)
    {
        TournamentPayoutSlot slot = GameObject.Instantiate(_paylineSlotPrefab);
        if (data != null)
        {
            if (data.p != null && data.p.Length == 2)
            {
                // Equal ends print one rank, so 3 and 3 gives "3". Different ends print a range,
                // such as "4-10".
                if (data.p[0] == data.p[1])
                {
                    slot._rank.text = data.p[0].ToString();
                }
                else
                {
                    slot._rank.text = string.Format("{0}-{1}", data.p[0], data.p[1]);
                }
            }
            else
            {
                ZENLANIX.Debug.LogError("Bad data in Tournament Payout Slot!");
            }

            // N0 adds group separators and drops decimals, so 1234567 becomes "1,234,567" under an
            // English culture.
            slot._coins.text = data.c.ToString("N0");
            slot._xp.text = data.x.ToString("N0");
        }
        else
        {
            //set as loading
            slot._xp.text = "LOADING";
            slot._rank.text = "LOADING";
            slot._coins.text = "LOADING";
        }


        // Commit rebuilds each text mesh so the new strings appear.
        slot._rank.Commit();
        slot._xp.Commit();
        slot._coins.Commit();

        slot.transform.parent = _paylineSlotPrefab.transform.parent;
        slot.transform.position = _paylineSlotPrefab.transform.position;
        slot.gameObject.layer = _paylineSlotPrefab.gameObject.layer;

        slot.name = string.Format("Payout slot : {0}", index);

        slot.transform.Translate(0f, -SLOT_HEIGHT * index, 0f, Space.Self);
        slot.gameObject.SetActive(true);

        return slot;
    }

    public void UpdatePlayerInfo(LeaderboardResponse response)
    {
        List<LeaderboardRank> leaderboard = response.r;
        // Only the first entry that reports the current player is used. If none does, the player
        // slot keeps its previous data.
        for (int i = 0; i < leaderboard.Count; i++)
        {
            if (leaderboard[i].IsCurrentPlayer())
            {
		_playerSlot.SetData(leaderboard[i], -3);
                break;
            }
        }
    }

    public void UpdatePayoutInfo(TournamentPayoutLevel[] payouts)
    {
        if (payouts == null || payouts.Length == 0)
        {
            ZENLANIX.Debug.LogError("No data in TournamentPayoutSlider!");
            return;
        }

        // Stored before the animation check, so a deferred update uses the newest array rather
        // than the one from the call that started the wait.
        _payouts = payouts;

        // Rows are not rebuilt during a slide. The coroutine runs this method again once
        // _animating clears.
        if (_animating)
        {
            if (!_waitingForAnimation)
            {
                _waitingForAnimation = true;
                StartCoroutine(DoNotUpdatePayoutsWhileAnimatingCor());
                
            }
            return;
        }

        // Every existing row, including the initial LOADING placeholder, is destroyed before the
        // new rows are built.
        if (_paylines != null && _paylines.Count > 0)
        {
            for (int i = 0; i < _paylines.Count; i++)
            {
                Destroy(_paylines[i].gameObject);
            }
        }

        _paylines = new List<TournamentPayoutSlot>();

        for (int i = 0; i < payouts.Length; i++)
        {
            _paylines.Add(CreateSlot(payouts[i], i));
        }


        // Worked values: 10 rows give (10-7)*20 = 60 and 25 rows give 360. With 30 rows the
        // extension stays 360, and the scroll area shows 600 units of content through a 500-unit
        // window.
        float extension = 0;
        if (_paylines.Count > NUM_OF_SLOTS_NO_EXTENSION)
        {
            extension = (_paylines.Count - NUM_OF_SLOTS_NO_EXTENSION) * SLOT_HEIGHT;
        }

        if (_paylines.Count > NUM_OF_SLOTS_MAX_EXTENSION)
        {
            extension = 360;
            _scrollArea.ContentLength = _paylines.Count * SLOT_HEIGHT;
            _scrollArea.VisibleAreaLength = 500;
        }


        // Only the change is applied, so the backgrounds grow or shrink from their current size;
        // going from 60 to 360 adds 300.
        if (extension != _currentExtension)
        {
            float delta = extension - _currentExtension;
            Vector2 dimensions = _background.dimensions;
            dimensions.y += delta;
            _background.dimensions = dimensions;

            Vector2 paylineDimensions = _paylineAreaBackground.dimensions;
            paylineDimensions.y += delta;
            _paylineAreaBackground.dimensions = paylineDimensions;
	    
		// While hidden, the panel moves by the same delta so it stays SLIDE_OFFSET plus the new
		// extension above the shown position. While shown it stays put, and SlideOut then uses the
		// new extension.
		if (!_shown)
		    {
			transform.Translate(0f, delta, 0f, Space.Self);
		    }

	    

            _currentExtension = extension;

        }
    }

	/// <summary>
	/// Polls once per frame until no slide is running. It clears the wait flag before calling
	/// UpdatePayoutInfo, so that call can rebuild the rows or wait again.
	/// </summary>
	private System.Collections.IEnumerator DoNotUpdatePayoutsWhileAnimatingCor()
	{
		while (_animating)
		{
			yield return 1;
		}

		_waitingForAnimation = false;
		UpdatePayoutInfo(_payouts);
	}

    private bool ShouldShowFacebookButton()
    {
        bool underage = DataPersister.instance._data.IsUnderAge();
        // The button shows only for players who are not logged in to Facebook and are not marked
        // underage.
        return !Facebook.Unity.FB.IsLoggedIn && !underage;
    }

    private void SlideOut()
    {
		// Ignored while a tween runs or when the panel is already hidden.
		if (!_animating && _shown)
		{
			_animating = true;
			Vector3 newPos = transform.localPosition;
			// Moves back up by the same distance that SlideIn moved down.
			newPos.y += SLIDE_OFFSET + _currentExtension;
			HOTween.To(transform, 0.4f, new TweenParms().
				Prop("localPosition", newPos).
				Ease(EaseType.EaseOutQuad).
				OnComplete(()=>
				{
					_animating = false;
					_shown = false;
					// Once hidden, the scroll area is disabled and its content is moved back to
					// the top for the next open.
					_scrollArea.gameObject.SetActive(false);
				    _scrollArea.contentContainer.transform.localPosition = Vector3.zero;
				}));
		}
    }

    void ShowRankingScreen()
    {
    	TournamentDataManager.instance.ShowRankingScreen(string.Empty, avoidCache: false, playerRank: -1);
    }

    void FacebookButtonClicked()
    {
        // With no stored Facebook id, a login is started and the click is tracked. Otherwise the
        // identity screen opens.
        if (string.IsNullOrEmpty(DataPersister.instance._FacebookUserId))
        {
            SocialNetworkFacebook.FacebookLogin(OnFbConnected, OnFbError);
            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.channel) { sub1 = TrackingEventSub1.fb_connect, sub2 = TrackingEventSub2.button, sub4 = "tournament", sub6 = "click", cnt = 1 });
        }
        else
        {
            UiManager.instance.ShowTournamentFacebookIdentityScreen();
        }
    }

    public void OnFbConnected(string firstName, string id)
    {
    }

    public void OnFbError(string error)
    {
        RemoteSaves.instance.UploadUserError("TournamentPayoutSlider", "OnFbError: " + error, false);	
    }

    /// <summary>
    /// Works as a toggle: it expands when hidden, calls SlideOut when shown, and is ignored during
    /// a tween. The tracking event records expand or collapse from the state before the toggle.
    /// </summary>
    public void SlideIn()
    {
        if (!_animating)
        {
			if(_facebookButton != null)
            _facebookButton.SetActive(ShouldShowFacebookButton());

            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.tournament)
            {
            sub1 = TrackingEventSub1.dialog,
            sub2 = TrackingEventSub2.top_bar,
            sub6 = !_shown ? TrackingEventSub6.expand.ToString() : TrackingEventSub6.collapse.ToString(),
            val = 1
            });


            if (!_shown)
            {
                _animating = true;
                // The scroll area is enabled before the slide so its rows are visible as the panel
                // comes in.
                _scrollArea.gameObject.SetActive(true);
                Vector3 newPos = transform.localPosition;
                newPos.y -= SLIDE_OFFSET + _currentExtension;
                HOTween.To(transform, 0.4f, new TweenParms().
				Prop("localPosition", newPos).
				Ease(EaseType.EaseOutQuad).
                OnComplete(()=>
                {
                    _animating = false;
                    _shown = true;
                }));
            }
            else
            {
                SlideOut();
            }
        }
    }

    #region back button pressed
    /// <summary>
    /// Returns true when the press was used to close the panel, and false when the panel was
    /// already hidden.
    /// </summary>
    public bool BackButtonPressed()
    {
        if (_shown)
        {
            SlideOut();
            return true;
        }
        else
        {
            return false;
        }
    }
    #endregion
 
}

/*
 * Keeps one tournament sidebar in the lobby in step with TournamentDataManager. Start subscribes
 * to TournamentListUpdated and passes the current list through TournamentsUpdated. On the first
 * non-null list, TournamentsUpdated builds nodes with Populate; later lists go through
 * UpdateTournaments, which only refreshes. Nodes live in two dictionaries keyed by tournament key,
 * one per view; in cards mode they become badges on lobby tiles and only the collapsed dictionary
 * is filled. ShowExpanded and ShowCollapsed refresh the data and then run the AnimateTransition
 * coroutine, which holds _locked until the new group is live, so a second request during a
 * transition is ignored.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using DG.Tweening;
using FC;

public class TournamentLobbySideBar : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the first instance; any later instance destroys its own GameObject, and
    /// OnDestroy clears this only when the destroyed object is the registered one.
    /// </summary>
    public static TournamentLobbySideBar instance;
    
    public RectTransform _panel;
    public RectTransform _clickBlock;
    public CanvasGroup _expanded;
    public CanvasGroup _collapsed;
    public RectTransform _persistentTile;
    public RectTransform _expandedContentPanel;
    public RectTransform _collapsedContentPanel;
    public RectTransform _expandedTitle;
    public RectTransform _collapsedTitle;

    public float _animTimeExpanded;
    public float _animTimeCollapsed;
    /// <summary>
    /// Anchored x positions the panel slides between; _xHidden is also where each incoming node's
    /// background image starts before it slides back to x 0.
    /// </summary>
    public float _xHidden;
    public float _xShownExpanded;
    public float _xShownCollapsed;

    [SerializeField]
    private ParticleSystem _expandedParticles;
    [SerializeField]
    private ParticleSystem _collapsedParticles;

    public TournamentSideBarNode _collapsedPrefab;
    public TournamentSideBarNode _expandedPrefab;
    /// <summary>
    /// Both dictionaries are keyed by Tournament.key. In cards mode _expandedList stays empty and
    /// _collapsedList holds the badges placed on lobby tiles.
    /// </summary>
    public Dictionary<string, TournamentSideBarNode> _collapsedList;
    public Dictionary<string, TournamentSideBarNode> _expandedList;

    /// <summary>
    /// When true, ShowExpanded and ShowCollapsed return at once, and collapsed nodes are built from
    /// _lobbyCardPrefab on lobby tiles rather than in the sidebar panels.
    /// </summary>
    public bool _showTournamentsOnCards;
    public TournamentSideBarNode _lobbyCardPrefab;

    public FCSoundClip _expandSound;
    public FCSoundClip _collapseSound;

    private bool _isExpanded;
    private bool _isShown;
    /// <summary>
    /// Decides whether an update rebuilds through Populate or only refreshes; Clear sets it back to
    /// false.
    /// </summary>
    private bool _isPopulated;
    /// <summary>
    /// True from the start of a transition until AnimateTransition finishes or Reset runs; while it
    /// is set, ShowExpanded and ShowCollapsed do nothing.
    /// </summary>
    [HideInInspector]
    public bool _locked;

    /// <summary>
    /// Holds only the latest tween on _panel, so Slide can finish it before another one starts on
    /// the same RectTransform.
    /// </summary>
    DG.Tweening.Tweener _slideTweener;

    #region Initialization & Update

	/// <summary>
	/// Hiding at once means the panel starts inactive at _xHidden with both groups transparent,
	/// until the first update from Start shows it collapsed.
	/// </summary>
	void Awake()
    {
        if (instance != null)
        {
            FC.Debug.Log("TournamentLobbySidebar: multiple instances, destroying this one");
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }

        _collapsedList = new Dictionary<string, TournamentSideBarNode>();
        _expandedList = new Dictionary<string, TournamentSideBarNode>();
        
        HideImmediate();
    }

    private void OnDestroy()
    {
        TournamentDataManager.instance.TournamentListUpdated -= TournamentsUpdated;
        if (instance == this)
        {
            instance = null;
        }
    }

    void Start()
    {
        // Subscribing before the manual call means later changes arrive through the event, while
        // the call covers the list that already exists; TournamentsUpdated ignores a null list.
        TournamentDataManager.instance.TournamentListUpdated += TournamentsUpdated;
        TournamentsUpdated(TournamentDataManager.instance._tournaments);
    }

    private void TournamentsUpdated(Tournament[] tournaments)
    {
        if (tournaments == null)
        {
            return;
        }

        // The first list clears and builds all nodes; later lists only refresh, and are skipped
        // while UiManager reports a slot machine.
        if (!_isPopulated)
        {
            Populate(tournaments, true);
        }
        else
        {
            //we don't want to update tournaments when we're in a slotmachine
            if (!UiManager.instance.InSlotMachine)
            {
                UpdateTournaments(tournaments);
            }
        }

        //we should make it our default to show the sidebar at end of the tournaments list update
        if (!_isShown && !UiManager.instance.InSlotMachine)
        {
            // ShowCollapsed animates only when the manager's list is non-empty; otherwise it just
            // unlocks, and _isShown stays false.
            ShowCollapsed();
        }
    }

    private void UpdateTournaments(Tournament[] tournaments)
    {
        //prevent crash on tournament populate
        if (tournaments == null)
        {
            FC.Debug.Log("tournaments is null here");
            return;
        }

        //a bad hack to make sure progressives display first
        if (tournaments.Length > 1)
        {
            // startTime minus endTime is the negative duration, so descending order puts the
            // shortest tournament first: durations of 60 and 1440 minutes give -60 and -1440, and
            // the 60-minute one leads. This sets the refresh order and the order of any nodes
            // Populate adds from here.
            tournaments = tournaments.OrderByDescending(t => (t.startTime.Subtract(t.endTime)).TotalMinutes).ToArray();
        }

        // We have to delete progressive tournaments that aren't supported in this version
        CheckForOld(_collapsedList, tournaments);
        // The collapsed pass already removes stale keys from both dictionaries through
        // DestroyNode, so this pass only meets nodes the first one left.
        CheckForOld(_expandedList, tournaments);

        // Then update the tournaments we have.. this only updates scores, rank, time left, etc. Won't change theme.
        // it will repopulate if there's a new theme tournament in the list
        UpdateList(_expandedList, tournaments);
        UpdateList(_collapsedList, tournaments);		

    }

    // We have unsupported progressives, so we need to delete em out.. we don't add them in populate, but we could run out of tournaments.
    private void CheckForOld(Dictionary<string, TournamentSideBarNode> list, Tournament[] tournaments)
    {
        // The values are copied to a separate list because DestroyNode removes entries from the
        // dictionary that would otherwise be enumerated.
        List<TournamentSideBarNode> tsbnToCheck = new List<TournamentSideBarNode>();
        tsbnToCheck.AddRange(list.Values);

        foreach (TournamentSideBarNode tsbn in tsbnToCheck)
        {
            // A node with no data, or whose data key is not a key of this dictionary, only has its
            // component destroyed and is skipped; its dictionary entry and GameObject stay.
            if (!(tsbn._data != null && list.ContainsKey(tsbn._data.key)))
            {
                Destroy(tsbn);
                continue;
            }

            bool remove = true;
            // Linear search of the incoming list; a key missing from it removes the node from both
            // dictionaries. Progressive tournaments still in the list keep any nodes they have.
            for (int i = 0; i < tournaments.Length; i++)
            {
                if (tournaments[i].key == tsbn._data.key)
                {
                    remove = false;
                    break;
                }
            }
            if (remove)
            {
                DestroyNode(tsbn._data.key);
            }
        }
    }

    /// <summary>
    /// Existing nodes get fresh data through SetData. A key not yet present calls Populate without
    /// clearing, which builds every missing node. Progressives are skipped, as in Populate, so they
    /// never trigger a rebuild. In cards mode _expandedList is always empty, so every
    /// non-progressive tournament reaches Populate when this runs on that dictionary.
    /// </summary>
    private void UpdateList(Dictionary<string, TournamentSideBarNode> list, Tournament[] tournaments)
    {
        if (tournaments != null)
        {
            for (int i = 0; i < tournaments.Length; i++)
            {
                if (tournaments[i].IsProgressiveTournament())
                {
                    continue;
                }
                if (list.ContainsKey(tournaments[i].key))
                {
                    TournamentSideBarNode cur = list[tournaments[i].key];
                    cur.SetData(tournaments[i]);
                }
                else
                {
                    // This condition assumes that we have all supported tournaments in the list, & populated correctly
                    // we'll want to repopulate if we have a new theme
                    Populate(tournaments);
                    // Populate walks the whole list and only adds keys that are not present yet,
                    // so this loop goes on to refresh the remaining nodes.
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Removes the key from both dictionaries and destroys each node's GameObject; a key in neither
    /// dictionary is a no-op, so a repeated call does nothing.
    /// </summary>
    public void DestroyNode(string key)
    {
        if (_collapsedList.ContainsKey(key))
        {
            Destroy(_collapsedList[key].gameObject);
            _collapsedList.Remove(key);
        }
        if (_expandedList.ContainsKey(key))
        {
            Destroy(_expandedList[key].gameObject);
            _expandedList.Remove(key);
        }
    }

    /// <summary>
    /// clear is true only on the first build from TournamentsUpdated; calls from UpdateList keep
    /// existing nodes and add only keys missing from each dictionary.
    /// </summary>
    private void Populate(Tournament[] tournaments, bool clear = false)
    {
        if (clear)
        {
            Clear();
        }

        for (int i = 0; i < tournaments.Length; i++)
        {
            // For this version, we're not populating progressives!
            if (tournaments[i].IsProgressiveTournament())
            {
                continue;
            }

            string themeId = tournaments[i].key;

            if (!_collapsedList.ContainsKey(themeId))
            {
                TournamentSideBarNode collapsedNode = null;
                if (_showTournamentsOnCards)
                {
                    collapsedNode = CreateCardNode(tournaments[i], _lobbyCardPrefab.gameObject);
                }
                else
                {
                    collapsedNode = CreateNode(tournaments[i], _collapsedPrefab.gameObject, _collapsedContentPanel);
                }

                _collapsedList.Add(themeId, collapsedNode);
            }

            if (!_showTournamentsOnCards && !_expandedList.ContainsKey(themeId))
            {
                TournamentSideBarNode expandedNode = CreateNode(tournaments[i], _expandedPrefab.gameObject, _expandedContentPanel);
                _expandedList.Add(themeId, expandedNode);
            }

            // Unless _isLights is set, building stops once the collapsed dictionary holds 4 nodes,
            // counting nodes already present. With 6 new non-progressive tournaments and empty
            // dictionaries, 4 are built and the last 2 are not. Progressives are skipped before
            // this check, so they never count.
            if (!GameSettings.instance._isLights && _collapsedList.Count >= 4)
            {
                break;
            }
        }
        // Set even when the list was empty or nothing was added, so later updates go through
        // UpdateTournaments.
        _isPopulated = true;
    }

    private TournamentSideBarNode CreateNode(Tournament tournament, GameObject prefab, RectTransform panel)
    {
        RectTransform panelObject = Instantiate(prefab.gameObject).GetComponent<RectTransform>();
        // false keeps the prefab's local position, rotation and scale rather than its world
        // placement under the new parent.
        panelObject.SetParent(panel, false);

        TournamentSideBarNode node = panelObject.GetComponent<TournamentSideBarNode>();
        node.SetData(tournament);

        if (_persistentTile != null)
        {
            // Moves the persistent tile back to the end of the sibling order, after the node just
            // added.
            _persistentTile.SetAsLastSibling();
        }

        return node;
    }

    /// <summary>
    /// The badge goes under the _animationRoot of the lobby tile whose theme id equals
    /// tournament.theme, and the tile keeps a reference to it. If no tile matches, the case is
    /// logged and the badge is hidden.
    /// </summary>
    private TournamentSideBarNode CreateCardNode(Tournament tournament, GameObject prefab)
    {
        RectTransform panelObject = Instantiate(prefab.gameObject).GetComponent<RectTransform>();
        Transform parent = null;

        UITileNew uiTile = null;
        for (int i = 0, count = UILobby.instance._tiles.Count; i < count; i++)
        {
            uiTile = UILobby.instance._tiles[i];
            if (uiTile._theme._id == tournament.theme)
            {
                parent = uiTile._animationRoot;
                uiTile._tournamentNode = panelObject.gameObject;
                break;
            }
        }

        if (parent == null)
        {
            FC.Debug.LogError("No tile for theme " + tournament.theme);
            // The search loop leaves uiTile at the last tile it checked, so it is reset here;
            // otherwise a badge with no matching tile would read that tile's cleared state below.
            uiTile = null;
        }

        // With no matching tile, parent is null, so the badge lands at the scene root and is then
        // hidden below.
        panelObject.SetParent(parent, false);
        panelObject.transform.SetAsLastSibling();

        Vector2 heightOffset = Vector2.zero;
        LobbyCardSettings lobbyCardSettings = GameSettings.instance.GetLobbyCardSettings(tournament.theme);
        if (lobbyCardSettings != null && lobbyCardSettings._style == ThemeSelectorCardViewSwitcher.Style.Tall)
        {
            // Tall cards place the badge 268 units lower; other styles, or a theme with no card
            // settings, keep it at the parent's anchored origin.
            heightOffset = new Vector2(0, -268);
        }
        panelObject.anchoredPosition = Vector2.zero + heightOffset;

        TournamentSideBarNode node = panelObject.GetComponent<TournamentSideBarNode>();
        node.SetData(tournament);

        // A cleared tile still gets a badge, but the badge is hidden, as is a badge with no tile.
        if (uiTile == null || uiTile.IsCleared)
        {
            node.gameObject.SetActive(false);
        }

        return node;
    }

    /// <summary>
    /// Destroys every node in both dictionaries and empties them; with _isPopulated false, the next
    /// TournamentsUpdated rebuilds from scratch.
    /// </summary>
    public void Clear()
    {
        foreach (KeyValuePair<string, TournamentSideBarNode> obj in _collapsedList)
        {
            Destroy(obj.Value.gameObject);
        }

        foreach (KeyValuePair<string, TournamentSideBarNode> obj in _expandedList)
        {
            Destroy(obj.Value.gameObject);
        }

        _collapsedList.Clear();
        _expandedList.Clear();

        _isPopulated = false;
    }

    
    /// <summary>
    /// Pulls the manager's current list instead of waiting for the event; UpdateTournaments returns
    /// early on null.
    /// </summary>
    void GetUpdate()
    {
        UpdateTournaments(TournamentDataManager.instance._tournaments);
    }

    #endregion

    #region Animation

    /// <summary>
    /// The old group stops taking input, and the old title and nodes shrink while the new title
    /// grows. The panel then slides to panelPos, and each new node's background slides in from
    /// _xHidden to x 0, 0.05 s apart. _locked is cleared only at the very end, so callers set it
    /// before starting this coroutine.
    /// </summary>
    IEnumerator AnimateTransition(CanvasGroup from, CanvasGroup to, RectTransform fromTitle, RectTransform toTitle, RectTransform fromPanel, RectTransform toPanel, float panelPos, bool reverseNodeIn)
    {
        SetGroupActive(from, false, false);
        // Yielding a plain value waits one frame before the node lists are read.
        yield return 1;

        // true includes inactive nodes in both lists.
        TournamentSideBarNode[] fromList = fromPanel.GetComponentsInChildren<TournamentSideBarNode>(true);
        TournamentSideBarNode[] toList = toPanel.GetComponentsInChildren<TournamentSideBarNode>(true);

        // Scale em all to 0
        Scale(fromTitle, new Vector3(0, 0, 1), 0.4f, Ease.InOutCubic);
        if (fromList != null)
        {
            foreach (TournamentSideBarNode node in fromList)
            {
                if (node == null)
                {
                    continue;
                }
                Scale(node.GetComponent<RectTransform>(), new Vector3(0, 0, 1), 0.4f, Ease.InOutCubic);
            }
        }

        // The incoming title starts growing 0.15 s into the 0.4 s shrink, so the two overlap.
        yield return new WaitForSeconds(0.15f);

        // Scale em all to 1... Specifically persistent tile, other ones will be done shortly.
        Scale(toTitle, Vector3.one, 0.5f, Ease.InOutExpo);
        foreach (TournamentSideBarNode node in toList)
        {
            if (node == null)
            {
                continue;
            }
            // Incoming nodes get full size at once; only their background images move, starting
            // off at _xHidden.
            node.transform.localScale = Vector3.one;

            // Set em all to 0
            RectTransform rt = node._bgImage.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(_xHidden, rt.anchoredPosition.y);
        }
        to.alpha = 1;

        // The panel slide uses _animTimeExpanded in both directions. Node slide-ins begin 0.35 s
        // before it ends: with _animTimeExpanded at 1, the first node starts at 0.65 s.
        Slide(_panel, panelPos, _animTimeExpanded, Ease.InOutExpo);
        yield return new WaitForSeconds(_animTimeExpanded - 0.35f);

        // Now we'll slide em in one by one!
        if (toList != null)
        {
            // ShowExpanded passes true, so expanded nodes enter last child first; collapsed nodes
            // enter first child first.
            if (reverseNodeIn)
            {
                for (int i = toList.Length - 1; i >= 0; i--)
                {
                    if (toList[i] != null)
                    {
                        RectTransform rt = toList[i]._bgImage.GetComponent<RectTransform>();

                        Slide(rt, 0, 0.4f, Ease.OutExpo);
                        yield return new WaitForSeconds(0.05f);
                    }
                }
            }
            else
            {
                for (int i = 0; i < toList.Length; i++)
                {
                    if (toList[i] != null)
                    {
                        RectTransform rt = toList[i]._bgImage.GetComponent<RectTransform>();
                        Slide(rt, 0, 0.4f, Ease.OutExpo);
                        yield return new WaitForSeconds(0.05f);
                    }
                }
            }
        }

        // Only now does the old group turn transparent and the new one take input; the new group's
        // alpha was already set to 1 above.
        SetGroupActive(from, false, true);
        SetGroupActive(to, true);
        _locked = false;
    }

    /// <summary>
    /// Input and raycast blocking always follow active, while alpha changes only when doAlpha is
    /// true. This lets AnimateTransition stop input on the old group while it stays visible. A null
    /// group is ignored.
    /// </summary>
    private void SetGroupActive(CanvasGroup canvasGroup, bool active, bool doAlpha = false)
    {
        if( canvasGroup == null)
        {
            return;
        }

        if (doAlpha)
        {
            canvasGroup.alpha = active ? 1 : 0;
        }
        canvasGroup.interactable = active;
        canvasGroup.blocksRaycasts = active;
    }

    /// <summary>
    /// Ignored while _locked is set or in cards mode. The expand sound plays only when the bar was
    /// already shown, so a first reveal is silent. The click blocker is turned on, and OnHide runs
    /// on each collapsed node.
    /// </summary>
    public void ShowExpanded(bool force = true)
    {
        if (_locked)
        {
            return;
        }

        //we will never support an expanded view of tournaments in cards mode
        if (_showTournamentsOnCards)
        {
            return;
        }
        _isExpanded = true;
        _locked = true;

        _panel.gameObject.SetActive(true);
        // Refreshing before the coroutine gathers its node lists means any nodes Populate adds
        // here take part in the animation.
        GetUpdate();

        if (_isShown)
        {
            if (FCSoundClip.IsValid(_expandSound))
            {
                AudioPlayer.instance.PlaySoundEffect(_expandSound);
            }
        }

        if (_expandedParticles != null && _collapsedParticles != null)
        {
            _expandedParticles.Play(true);
            _collapsedParticles.Stop(true);
        }

        StartCoroutine(AnimateTransition(_collapsed, _expanded, _collapsedTitle, _expandedTitle, _collapsedContentPanel, _expandedContentPanel, _xShownExpanded, true));


        _isShown = true;

        BlockClick(true);

        foreach (KeyValuePair<string, TournamentSideBarNode> obj in _collapsedList)
        {
            obj.Value.OnHide();
        }
    }

    /// <summary>
    /// Unlike ShowExpanded, locking and animating depend on the manager having at least one
    /// tournament. With none, it unlocks and skips the slide, but still swaps particles, drops the
    /// click blocker and calls OnShow on each collapsed node.
    /// </summary>
    public void ShowCollapsed(bool force = true)
    {
        if (_locked)
        {
            return;
        }

        //we will never support an collapsed view of tournaments in cards mode
        if (_showTournamentsOnCards)
        {
            return;
        }

        _isExpanded = false;

        GetUpdate();
        if (TournamentDataManager.instance._tournaments != null && TournamentDataManager.instance._tournaments.Length > 0)
        {
            _locked = true;

            _panel.gameObject.SetActive(true);
            
            if (_isShown)
            {
                if (FCSoundClip.IsValid(_collapseSound))
                {
                    AudioPlayer.instance.PlaySoundEffect(_collapseSound);
                }
            }

            StartCoroutine(AnimateTransition(_expanded, _collapsed, _expandedTitle, _collapsedTitle, _expandedContentPanel, _collapsedContentPanel, _xShownCollapsed, false));
            _isShown = true;
        }
        else
        {
            _locked = false;
        }

        if (_expandedParticles != null && _collapsedParticles != null)
        {
            _expandedParticles.Stop(true);
            _collapsedParticles.Play(true);
        }

        BlockClick(false);

        foreach (KeyValuePair<string, TournamentSideBarNode> obj in _collapsedList)
        {
            obj.Value.OnShow();
        }
    }

    /// <summary>
    /// Picks the other view from _isExpanded; if the target call returns early because of _locked
    /// or cards mode, _isExpanded keeps its old value.
    /// </summary>
    public void ToggleExpanded()
    {
        if (_isExpanded)
        {
            ShowCollapsed();
        }
        else
        {
            ShowExpanded();
        }
    }

    public void LeaderboardsClicked()
    {
        UiManager.instance.ShowTournamentLobbyWindow();
    }

    /// <summary>
    /// Tweens only the anchored x and keeps the y read at call time. A running tween on _panel is
    /// completed first, so two tweens never drive the panel at once. Every slide, including node
    /// slide-ins, calls HideImmediate on completion if UiManager is then in the SlotMachine state.
    /// Returns true in every path.
    /// </summary>
    bool Slide(RectTransform t, float to, float animTime, Ease easeType, System.Action onComplete = null)
    {
        if (t == _panel && _slideTweener != null && _slideTweener.IsActive())
        {
            _slideTweener.Complete();
        }

        DG.Tweening.Tweener tweener = t.DOAnchorPos( new Vector2(to, t.anchoredPosition.y), animTime)
            .SetEase(easeType)
            .OnComplete(
                () =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }

                    if (UiManager.instance._state == UiState.SlotMachine)
                    {
                        HideImmediate();
                    }
                }
            );

        if (t == _panel)
        {
            _slideTweener = tweener;
        }

        return true;
    }

    void Scale(Transform rt, Vector3 to, float animTime, Ease easeType, System.Action onComplete = null)
    {
        rt.DOScale(to, animTime)
            .SetEase(easeType)
            .OnComplete(
                () =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                }
            );
    }

    /// <summary>
    /// Slides the panel to _xHidden, then destroys the whole GameObject; OnDestroy then drops the
    /// event subscription and clears instance.
    /// </summary>
    public void Hide(bool force=true)
    {
        bool success = Slide(_panel, _xHidden, _animTimeExpanded, Ease.InOutCubic, () =>
        {
            Destroy(gameObject);
        }
        );

        if (force && !success)
        {
            Destroy(gameObject);
        }
    }

    public void HideImmediate()
    {
        Reset();
    }

    /// <summary>
    /// Snaps instead of tweening: both groups go transparent and non-interactive, the panel jumps
    /// to _xHidden and is deactivated, and _locked is cleared so the next show call is accepted.
    /// _isExpanded is left as it was.
    /// </summary>
    public void Reset()
    {
        SetGroupActive(_collapsed, false, true);
        SetGroupActive(_expanded, false, true);
        _panel.anchoredPosition = new Vector2(_xHidden, _panel.anchoredPosition.y);

        _isShown = false;
        _locked = false;
        _panel.gameObject.SetActive(false);

        BlockClick(false);
    }

    void BlockClick(bool val)
    {
        if (_clickBlock != null)
        {
            _clickBlock.gameObject.SetActive(val);
        }
    }
    #endregion
}

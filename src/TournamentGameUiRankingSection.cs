/*
 * Keeps a leaderboard strip of up to five slot views, one per LeaderboardRank, laid out from
 * _topSlotPosition downward, or leftward when horizontal. UpdateUi trims incoming ranks, then
 * either builds slots from scratch or passes them to UpdateSlots. UpdateSlots matches old slots to
 * new ranks by their g field and reuses, recreates or removes each one, sliding views into their
 * new positions. When the current player's rank number decreases, the player's slot uses the
 * player prefab. The _playingPlayerRankUpAnim flag then blocks slot and score updates until a slot
 * reports its Spine animation complete. A loading slot stands in before any ranks arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Spine;

public class TournamentGameUiRankingSection : MonoBehaviour
{
    /// <summary>
    /// A rival's score gain must exceed ten times the minimum bet to count as a big win. With a
    /// minimum bet of 500, that means more than 5000 points.
    /// </summary>
    const float BIG_WIN_RATIO = 10;

    public TournamentSlotUi _slotPrefab;
    public TournamentSlotUi _slotPrefabPlayer;
    public Transform _slotsRoot;

    /// <summary>
    /// UpdateUi trims any longer list down to this many ranks.
    /// </summary>
    const int NUM_SLOTS = 5;
    public Transform _pointsHitTransform;

    public float _distanceBetweenSlots = 5;

    public Transform _topSlotPosition;

    public TournamentSlotUi _loadingSlot;

    public bool _horizontal = false;

    /// <summary>
    /// Set whenever a created or placed slot belongs to the current player; UpdatePlayerScore
    /// writes scores into it.
    /// </summary>
    TournamentSlotUi _currentPlayerSlot;
    TournamentSlotUi[] _slots;
    /// <summary>
    /// _viewRanks is the list the slots were last drawn from; _modelRanks is the latest trimmed
    /// list from UpdateUi.
    /// </summary>
    List<LeaderboardRank> _viewRanks;
    List<LeaderboardRank> _modelRanks;

    public void ResetUi()
    {
        // Destroying every slot and nulling _slots makes the next UpdateUi take the create path
        // instead of UpdateSlots.
        if (_slots != null && _slots.Length > 0)
        {
            for (int i = 0; i < _slots.Length; i++)
            {
                Destroy(_slots[i].gameObject);
                _slots[i] = null;
            }
            _slots = null;
        }

        _modelRanks = null;
        _viewRanks = null;

        _loadingSlot.SetRank(0);
        _loadingSlot.SetScore(0, false);
        _loadingSlot.gameObject.SetActive(false);
        
        // Clearing the lock stops updates from staying blocked by an animation whose slot was just
        // destroyed.
        _playingPlayerRankUpAnim = false;
    }

    public Transform GetPointsHitTransform()
    {
        // When slots exist but none belongs to the player, the loading slot is not checked. The
        // method falls through to the fallback transform.
        if (_slots != null && _slots.Length > 0)
        {
            for (int i = 0; i < _slots.Length; i++)
            {
                if (_slots[i].IsCurrentPlayer())
                {
                    return _slots[i].GetPointsHitTransform();
                }
            }
        }else if (_loadingSlot.gameObject.activeInHierarchy)
        {
            return _loadingSlot.GetPointsHitTransform();
        }

        FC.Debug.Log("COULD NOT FIND PLAYER HIT TRANSFORM!");

        return _pointsHitTransform;
    }

    void CreateSlots(List<LeaderboardRank> ranks)
    {
        _slots = new TournamentSlotUi[ranks.Count];
        for (int i = 0; i < ranks.Count; i++)
        {
            TournamentSlotUi slot = CreateSlot(ranks[i], _distanceBetweenSlots, i, true);
            // Fake ranks still get a slot, kept hidden, so array indices stay aligned with screen
            // positions.
            if (ranks[i].fakeRank) {
                slot.gameObject.SetActive(false);
            }
            if ( slot.IsCurrentPlayer() )
            {
                _currentPlayerSlot = slot;
                // This stored rank is the baseline UpdateSlots compares against to detect a
                // rank-up.
                _oldPlayerRank = ranks[i].r;
            }

            _slots[i] = slot;
        }
    }

    public void UpdatePlayerScore(double score)
    {
        // While the loading slot is visible it takes the score. During a rank-up animation the
        // score is dropped, not queued.
        if (_loadingSlot.gameObject.activeInHierarchy)
        {
            _loadingSlot.SetScore(score, true);
            return;
        }
        else if (_playingPlayerRankUpAnim)
        {
            FC.Debug.Log("TournamentGameUiRankingSection.UpdatePlayerScore: Not updating score because playing rank up animation.");
            return;
        }

        if (_currentPlayerSlot != null)
        {
            _currentPlayerSlot.SetScore(score, true);
        } else if (score > 0)
        {
            FC.Debug.LogError("CURRENT PLAYER SLOT NULL FOR VIEW UPDATE: " + score);
        }
    }

    public void UpdateUi(List<LeaderboardRank> ranks)
    {
        if (ranks == null || ranks.Count == 0) return;
        if (ranks.Count > NUM_SLOTS)
        {
            FC.Debug.LogError("TournamentGameUiRankingSection.UpdateUi: We have " + ranks.Count + " ranks from the response but only support " + NUM_SLOTS + " in the UI!");

            // Each pass removes one entry until five remain. If the last rank is the player's, the
            // first entry is removed; otherwise the last entry is. For example, seven ranks ending
            // with the player lose their first two, and the player stays. The caller's list is
            // changed in place.
            while (ranks.Count > NUM_SLOTS)
            {
                // if the last slot is the current player's, we want to snip off the top that's not the player's.
                if (ranks[ranks.Count - 1].IsCurrentPlayer())
                {
                    ranks.RemoveAt(0);
                }
                else
                {
                    ranks.RemoveAt(ranks.Count - 1);
                }
            }
        }

        _modelRanks = ranks;

        // The first ranks after start or reset hide the loading slot and build slots directly,
        // without move animations.
        if (_slots == null)
        {
            _loadingSlot.gameObject.SetActive(false);
            SortAndUpdateRanks(ranks, true);
            return;
        }

        SortAndUpdateRanks(ranks);
    }

    void SyncNewRanks()
    {
        // Keeps view ranks whose g still appears in the model, then appends missing model ranks in
        // model order. Survivors keep their earlier order ahead of newcomers.
        _viewRanks = _viewRanks.Where(r => _modelRanks.Any(mr => mr.g == r.g)).ToList();
        if (_viewRanks.Count != _modelRanks.Count)
        {
            for (int m = 0;  m < _modelRanks.Count; m++)
            {
                if (!_viewRanks.Any(r => _modelRanks[m].g == r.g))
                {
                    _viewRanks.Add(_modelRanks[m]);
                }
            }
        }
    }

    public void SortAndUpdateRanks(List<LeaderboardRank> ranks, bool createSlots = false)
    {
        // Despite the name, the list is not reordered; it is used in the order received, and only
        // the player's entry is logged.
        for (int i = 0 ; i < ranks.Count; i++)
        {
            LeaderboardRank lbr = ranks[i];
            if (lbr.IsCurrentPlayer())
            {
                FC.Debug.Log("Player rank: " + lbr.r + ", " + "Player score: " + lbr.s);
            }
        }

        _viewRanks = ranks;

        if (createSlots)
        {
            CreateSlots(_viewRanks);
        }
        else if (_playingPlayerRankUpAnim)
        {
            FC.Debug.Log("TournamentGameUiRankingSection.SortAndUpdateRanks: Not updating slots because playing rank up animation.");
        } else
        {
            UpdateSlots(_viewRanks);            
        }
    }

    /// <summary>
    /// Grabs the latest ranking data and updates the visual slots.  If a ranking is switched, changes the visuals of the slots to show the new ranking.
    /// </summary>
    public void UpdateSlots(List<LeaderboardRank> ranks)
    {
        if (ranks == null)
        {
            FC.Debug.LogError("NULL RANKS!");
        }

        // New slots are indexed by their position in the incoming ranks. The old _slots array is
        // still indexed by previous position.
        TournamentSlotUi[] newSlots = new TournamentSlotUi[ranks.Count];

        // Marks old slots that were reused in place or are animating out, so the cleanup loops
        // below do not destroy them.
        bool[] activeOldSlots = new bool[_slots.Length];
        for (int i = 0; i < _slots.Length; i++)
        {
            activeOldSlots[i] = false;
        }

        // A change counts only when the player's rank number drops, meaning they moved up: old 8
        // to new 5 counts, old 5 to new 8 does not. If the player is absent, the stored rank
        // becomes 0.
        bool playerRankChanged = false;
        long newPlayerRank = 0;
        for (int i = 0; i < ranks.Count; i++)
        {
            if (ranks[i].IsCurrentPlayer())
            {
                newPlayerRank = ranks[i].r;
                if (newPlayerRank < _oldPlayerRank)
                {
                    playerRankChanged = true;
                }
                break;
            }
        }

        _oldPlayerRank = newPlayerRank;

        for (int i = 0; i < _slots.Length; i++)
        {
            bool slotFound = false;

            // loop through players
            for (int j = 0; j < ranks.Count; j++)
            {
                // Old and new entries are matched by g; a matched slot also gets a big win check
                // against its previous data.
                if (_slots[i].Data().g == ranks[j].g)
                {
                    bool bigWin = CheckForOtherPlayerBigWin(_slots[i].Data(), ranks[j]);

                    // A second old slot with the same g as an already placed one is destroyed
                    // immediately.
                    if (newSlots[j] != null)
                    {
                        Destroy(_slots[i].gameObject);
                        _slots[i] = null;
                    } else
                    {
                        bool playingRankUpAnim = false;
                        if (ranks[j].IsCurrentPlayer() && playerRankChanged)
                        {
                            playingRankUpAnim = true;
                            _playingPlayerRankUpAnim = true;
                        }

                        // A slot that changed position is replaced by a new instance created at
                        // its old index. The new slot slides to position j, and j < i means it
                        // moves toward the top. The old instance is not marked active, so it is
                        // destroyed below.
                        if (j != i)
                        {
                            newSlots[j] = CreateSlot(ranks[j], _distanceBetweenSlots, i, false, playingRankUpAnim);
                            newSlots[j].PlaySlotMoveAnimation(GetSlotPosition(j), j < i, playingRankUpAnim);
                        }
                        else
                        {
                            // A slot that kept its position is reused with refreshed data when no
                            // rank-up happened. On a rank-up it is recreated with the player
                            // prefab.
                            if (playerRankChanged == false)
                            {
                                newSlots[j] = _slots[j];
                                newSlots[j].SetData(ranks[j], j);
                                activeOldSlots[j] = true;
                                if (ranks[j].fakeRank == false)
                                    newSlots[j].gameObject.SetActive(true);
                            }
                            else
                            {
                                newSlots[j] = CreateSlot(ranks[j], _distanceBetweenSlots, i, false, playingRankUpAnim);
                            }

                            newSlots[j].PlaySlotMoveAnimation(GetSlotPosition(j), false, playingRankUpAnim);
                        }
                    }
                    if (bigWin)
                    {
                        newSlots[j].PlayBigWinAnim();
                    }
                    slotFound = true;
                    break;
                }
            }

            // A rank that has left the list slides 200 units away, right for a vertical strip and
            // up for a horizontal one, then destroys itself.
            if (slotFound == false)
            {
                activeOldSlots[i] = true;

                TournamentSlotUi slot = _slots[i];
                Vector3 slotPos = slot.transform.position;
                slotPos += _horizontal ? Vector3.up * 200 : Vector3.right * 200;

                slot.PlaySlotMoveAnimation(slotPos, true, false, () => {
                    Destroy(slot.gameObject);
                });
            }
        }

        for (int i = 0; i < newSlots.Length; i++)
        {
            // Old slots at this index that were neither reused nor animating out are destroyed
            // before the position is filled.
            if (i < _slots.Length && activeOldSlots[i] == false && _slots[i] != null) {
                Destroy(_slots[i].gameObject);
                _slots[i] = null;
            }
            if (newSlots[i] == null)
            {
                // An entering rank starts off-strip and slides in: at index -2 if its rank number
                // is below the player's, otherwise at index 8. Fake ranks are hidden after
                // creation.
                TournamentSlotUi newSlot = CreateSlot(ranks[i], _distanceBetweenSlots, ranks[i].r < newPlayerRank ? -2 : 8);
                newSlots[i] = newSlot;
                newSlot.PlaySlotMoveAnimation(GetSlotPosition(i), false, false);

                if (ranks[i].fakeRank)
                {
                    newSlot.gameObject.SetActive(false);
                }
            }
            if (newSlots[i].IsCurrentPlayer())
            {
                _currentPlayerSlot = newSlots[i];
            }
        }

        // When the list shrank, old slots past the new length are destroyed unless they are
        // already animating out.
        for (int i = newSlots.Length; i < _slots.Length; i++)
        {
            if (activeOldSlots[i] == false && _slots[i] != null) {
                Destroy(_slots[i].gameObject);
                _slots[i] = null;
            }
        }

        _slots = newSlots;
    }

    bool CheckForOtherPlayerBigWin(LeaderboardRank oldSlot, LeaderboardRank newSlot)
    {
        // For example, an old score of 1000, a new score of 7000 and a minimum bet of 500 give a
        // gain of 6000, which exceeds 5000 and counts as a big win. The current player never
        // triggers it.
        double scoreDif = newSlot.s - oldSlot.s;
        double minBet = TournamentDataManager.instance.GetMinBetAmount();

        if (!oldSlot.IsCurrentPlayer() && scoreDif > minBet * BIG_WIN_RATIO)
        {
            return true;
        }
        return false;
    }

    bool _playingPlayerRankUpAnim = false;
    long _oldPlayerRank = 0;
    /// <summary>
    /// Called from the animation-complete handler that CreateSlot attaches to every slot, so any
    /// slot finishing an animation clears the lock.
    /// </summary>
    void RankUpAnimOver()
    {
        _playingPlayerRankUpAnim = false;
    }

    public void ConnectedToFacebook(string fbId)
    {
        if (_currentPlayerSlot != null)
        {
            _currentPlayerSlot.ConnectedToFacebook(fbId);
        }
    }

    Vector3 GetSlotPosition(int index)
    {
        // Returns a local position. With a distance of 5 and a slot height of 40, index 2 sits (5
        // + 40) × 2 = 90 below the top slot.
        Vector3 pos = _topSlotPosition.transform.localPosition;
        if ( _horizontal )
            pos.x -= (_distanceBetweenSlots + _slotPrefab.GetWidth()) * index;
        else
            pos.y -= (_distanceBetweenSlots + _slotPrefab.GetHeight()) * index;
        return pos;
    }

    TournamentSlotUi CreateSlot(LeaderboardRank data, float offset, int index, bool firstLoad = false, bool useAnimation = false)
    {
        // The player prefab is chosen only for rank-up animations, and its own size sets the
        // spacing.
        TournamentSlotUi prefab = useAnimation ? _slotPrefabPlayer : _slotPrefab;
        TournamentSlotUi go = Instantiate(prefab);
        // Placement uses the top slot's world position. SetParent with true keeps that world
        // position under _slotsRoot, while GetSlotPosition targets are local.
        Vector3 pos = _topSlotPosition.transform.position;
        if (_horizontal)
            pos.x -= (offset + prefab.GetWidth()) * index;
        else
            pos.y -= (offset + prefab.GetHeight()) * index;
        go.transform.position = pos;
        go.transform.SetParent(_slotsRoot, true);
        
        go.SetData(data, index, firstLoad);

        go._onAnimComplete += delegate (Spine.AnimationState state, int trackIndex, int count)
        {
            RankUpAnimOver();
        };

        return go;
    }
}

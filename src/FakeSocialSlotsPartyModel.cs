/*
 * Simulates a party of players who fill slot positions. Each Player carries random join, leave and
 * reward deadlines drawn from a tuning table, and the model compares them with Time.time whenever
 * CheckForRewards and CheckForPartyLeaveJoin are polled. Players are added in order with
 * AddPlayer, so a list index equals the view's slot index, and slot 0 is left out of every timer
 * loop. Leaving and joining drive the view's slot animations, joining players come from the
 * manager, and due rewards are reported through OnPlayerGiveReward with the slot index.
 */
using UnityEngine;
using System.Collections.Generic;

public class FakeSocialSlotsPartyModel {
	/// <summary>
	/// A party member with deadlines measured in Time.time seconds; _rewardTime is only drawn when
	/// the player starts active.
	/// </summary>
	public class Player {
		public SocialSlotsPlayer _player;
		public bool             _active;

		public float _leaveTime;
		public float _joinTime;
		public float _rewardTime;

		public Player (SocialSlotsPlayer player, bool active) {
			_player = player;
			_active = active;
			SetupJoinTime();
			SetupLeaveTime();
			if (this._active) {
				SetupRewardTime();
			}
		}

		public void SetupJoinTime () {
			this._joinTime = this.GetRandomTuningValueTime(TuningDataManager._data.fst, 0);
		}

		public void SetupLeaveTime () {
			this._leaveTime = this.GetRandomTuningValueTime(TuningDataManager._data.fst, 1);
		}

		public void SetupRewardTime () {
			this._rewardTime = this.GetRandomTuningValueTime(TuningDataManager._data.fst, 2);
		}

		/// <summary>
		/// Reads tuning as groups of four ints: type, percent threshold, min seconds and max
		/// seconds. One roll in 0..99 is checked against each group of the requested type in order,
		/// and the first group whose threshold exceeds the roll wins, so the thresholds work as
		/// cumulative bounds. Example: groups (2,40,5,10) and (2,100,20,30) with a roll of 55 skip
		/// the first and give Time.time plus 20 to 30 seconds. With no match the deadline is
		/// float.MaxValue, which never comes due.
		/// </summary>
		private float GetRandomTuningValueTime (int[] tuning, int type) {
			int wheelPosition = UnityEngine.Random.Range(0, 100);
			for (int i = 0, count = tuning.Length; i < count; i += 4) {
				int tuningType = tuning[i];
				if (tuningType == type) {
					int percent = tuning[i + 1];
					if (wheelPosition < percent) {
						float min = tuning[i + 2];
						float max = tuning[i + 3];
						return Time.time + UnityEngine.Random.Range(min, max);
					}
				}
			}
			return float.MaxValue;
		}
	}

	public FakeSocialSlotsPartyView _view;
	/// <summary>
	/// Number of slots added through AddPlayer; every loop here uses it instead of _players.Count.
	/// </summary>
	public int _countSlots;

	public List<Player> _players { get; private set; }
	public List<Player> _activePlayers { get; private set; }
	/// <summary>
	/// Includes slot 0, unlike the timer loops.
	/// </summary>
	public int _countActivePlayers {
		get {
			int count = 0;
			for (int i = 0; i < this._countSlots; ++i) {
				FakeSocialSlotsPartyModel.Player player = this._players[i];
				if (player._active) {
					count++;
				}
			}
			return count;
		}
	}
	public FakeSocialSlotsParty _manager;
    public event System.Action<int> OnPlayerGiveReward;

	public FakeSocialSlotsPartyModel () {
		this._players = new List<Player>();
		this._activePlayers = new List<Player>();
	}

	public void AddPlayer (FakeSocialSlotsPartyModel.Player player) {
		this._players.Add(player);
		this._countSlots++;
	}

	/// <summary>
	/// Does nothing while the gameplay simulator runs. A due player gets a fresh reward deadline
	/// before the event fires, so each deadline pays out once.
	/// </summary>
	public void CheckForRewards () {
		if (SlotMachine.instance._gameplaySimulator) {
			return;
		}
        for (int i = 1; i < this._countSlots; ++i) {
            FakeSocialSlotsPartyModel.Player player = this._players[i];
            if (player._active && Time.time >= player._rewardTime) {
                player.SetupRewardTime();
                if (this.OnPlayerGiveReward != null) {
                    this.OnPlayerGiveReward(i);
                }
            }
        }
	}

	/// <summary>
	/// When no slot past 0 is active the &gt; 0 check skips this; otherwise the chosen player's
	/// reward comes due 0.6 seconds from now and fires on a later CheckForRewards poll.
	/// </summary>
	public void ForceReward () {
		int randomSlot = this.GetRandomActiveSlot();
		if (randomSlot > 0) {
			this._players[randomSlot]._rewardTime = Time.time + 0.6f;
		}
	}

	/// <summary>
	/// Pushes later only the deadlines that matter for each slot's state, by deltaTime: reward and
	/// leave times for active players, join time for inactive ones, so the time left on each is
	/// kept.
	/// </summary>
	public void AddTimeToPlayerTimers (float deltaTime) {
		for (int i = 1; i < this._countSlots; i++) {
			FakeSocialSlotsPartyModel.Player player = this._players[i];
			if (player._active) {
				player._rewardTime += deltaTime;
				player._leaveTime  += deltaTime;
			} else {
				player._joinTime +=  deltaTime;
			}
		}
	}

	public void ResetRewardTimes () {
		FC.Debug.Log("ResetRewardTimes");
		for (int i = 1; i < this._countSlots; i++) {
			FakeSocialSlotsPartyModel.Player player = this._players[i];
			if (player._active) {
				player.SetupRewardTime();
			}
		}
	}

	public void CheckForPartyLeaveJoin () {
		for (int i = 1; i < this._countSlots; ++i) {
			FakeSocialSlotsPartyModel.Player player = this._players[i];
            // A leaving player keeps its Player object but is hidden and given a join deadline; a
            // due join instead replaces it with a new Player from the manager.
            if (player._active && Time.time >= player._leaveTime) {
				// The logged count is taken before the player is marked inactive.
				if (!SlotMachine.instance._simulatorSkipLogs)
					FC.Debug.Log(string.Format("SocialSlots: player {0}, {1}, is leaving! new count = {2}",
                        i,
                        player._player.name,
                        this._countActivePlayers));
				this._view.AnimateSlot(i, false);
				player._active = false;
                player.SetupJoinTime();
			} else if (!player._active && Time.time >= player._joinTime) {
				FakeSocialSlotsPartyModel.Player newPlayer = this._manager.CreateRandomPlayer(true);
				if (!SlotMachine.instance._simulatorSkipLogs)
					FC.Debug.Log(string.Format("SocialSlots: player {0}, {1}, is joining! new count = {2}",
					                                  i, newPlayer._player.name, this._countActivePlayers));
				this._players[i] = newPlayer;
				this._view.FillSlot(i, newPlayer);
				// The delayed lambda captures this copy rather than the loop variable, which keeps
				// advancing; the announcement runs 0.3 seconds after the slot is refilled.
				int slotIdx = i;
				HelperMethods.CallAfterDelay(() => {
					this._manager.AnnounceNewPlayer(slotIdx, newPlayer._player.name);
				}, 0.3f, true);
			}
		}
	}

	/// <summary>
	/// Returns 0 when at most one player is active, a count that includes slot 0. Otherwise it
	/// keeps rolling indices from 1 up until it lands on an active slot.
	/// </summary>
	public int GetRandomActiveSlot () {
		if (this._countActivePlayers <= 1) {
			return 0;
		}
		for (;;) {
			int index = UnityEngine.Random.Range(1, this._countSlots);
			if (this._players[index]._active) {
				return index;
			}
		}
	}
	/// <summary>
	/// Unlike the timer loops, this search includes slot 0.
	/// </summary>
	public bool IsPlayerNameActive (string name) {
		for (int i = 0; i < this._countSlots; ++i) {
			FakeSocialSlotsPartyModel.Player player = this._players[i];
            if (player._active && player._player.name == name) {
				return true;
			}
		}
		return false;
	}
}

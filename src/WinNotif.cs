/*
 * Holds one win notification record. IsValid accepts it only when all required fields are set, the
 * machine has a lobby theme config, and the record's fbId is not the local user's own id.
 */
using System;

using UnityEngine;

using FC;

public class WinNotif {
	public string fbId { get; set; }
	public string name { get; set; }
	public string displayName { get; set; }
	public ulong win { get; set; }
	public string machine { get; set; }
	public WinNotification.NotifType type { get; set; }
	public DateTime timestamp { get; set; }

	public bool IsValid() {
		bool notifValid = !string.IsNullOrEmpty(fbId) &&
						  win != 0 &&
						  !string.IsNullOrEmpty(machine) &&
						  type != WinNotification.NotifType.None &&
						  timestamp != default(DateTime);
		if ( !notifValid ) {
			return false;
		}

		SlotMachineLobbyConfig game = UiManager.instance.GetThemeConfig( machine );
		if ( game == null ) {
			return false;
		}

		string fbid = DataPersister.instance._data.fbUserId;
		// When no local id is stored, this self-check is skipped.
		if( !string.IsNullOrEmpty(fbid) && fbid == fbId ) {
			return false;
		}

		return true;
	}

}

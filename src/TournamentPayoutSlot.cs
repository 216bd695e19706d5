/*
 * Holds the three text meshes that TournamentPayoutSlider fills for each payout row.
 */
using UnityEngine;

public class TournamentPayoutSlot : MonoBehaviour {

    public tk2dTextMesh _rank;
    public tk2dTextMesh _coins;
    public tk2dTextMesh _xp;
}

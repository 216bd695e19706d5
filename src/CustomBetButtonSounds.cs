using UnityEngine;

/// <summary>
/// The bet button's sound for a single step of the bet, which mechanics that react to a bet
/// change play as well.
/// </summary>
public class CustomBetButtonSounds : MonoBehaviour
{
    public FCSoundClip _singleSound;
}

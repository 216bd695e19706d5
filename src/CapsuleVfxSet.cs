/*
 * Serializable bundle of one capsule's effect transforms, its board position and its animal name.
 */
using UnityEngine;

[System.Serializable]
public class CapsuleVfxSet
{
    public Transform _laserHitVfx;
    public Transform _coverGlowVfx;
    public Transform _teleportTrailVfx;
	public int _bonusGameBoardPosition;
    public string _animalName;
}

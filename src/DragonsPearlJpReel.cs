/*
 * Jackpot reel type that adds nothing to ReelController's behavior.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class DragonsPearlJpReel : ReelController
{}

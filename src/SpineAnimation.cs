using UnityEngine;

/// <summary>
/// A Spine animation of a big-win animator (SonicBigWinAnimator._animation). Nothing reads it yet:
/// the animator plays its named animations through its own fields.
/// </summary>
public class SpineAnimation : MonoBehaviour
{
}

namespace AnimationOrTween
{
    /// <summary>
    /// Action to perform at the end of the animation when the animation is going forwards.
    /// </summary>

    public enum DisableCondition
    {
        /// <summary>
        /// Uses Direction's numbering: -1 reverse, 0 none, +1 forward. DoNotDisable is the default.
        /// </summary>
        DisableAfterReverse = -1,
        DoNotDisable = 0,
        DisableAfterForward = 1,
    }
}

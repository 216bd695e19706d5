namespace AnimationOrTween
{
    /// <summary>
    /// Animation playback direction.
    /// </summary>

    public enum Direction
    {
        /// <summary>
        /// Reverse and Forward are -1 and +1, negatives of each other. Toggle is zero and the
        /// default.
        /// </summary>
        Reverse = -1,
        Toggle = 0,
        Forward = 1,
    }
}

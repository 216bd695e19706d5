namespace Facebook.Unity
{
    /// <summary>
    /// Enum type for defining which type of action an open graph sharing should be.
    /// </summary>
    public enum OGActionType
    {
        /// <summary>
        /// The OpenGraph object will have the generic "send" OG action.
        /// </summary>
        SEND,

        /// <summary>
        /// The OpenGraph object will have the generic "ask for" OG action.
        /// </summary>
        ASKFOR,

        /// <summary>
        /// The OpenGraph object will have the generic "turn" OG action. 
        /// </summary>
        TURN,
    }
}

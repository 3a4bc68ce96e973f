namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    /// <summary>
    /// Enumerate of session states.
    /// </summary>
    public enum SessionState
    {
        /// <summary>
        /// Indicates session start state.
        /// </summary>
        Start,

        /// <summary>
        /// Indicates session end state.
        /// </summary>
        End
    }
}

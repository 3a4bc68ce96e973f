namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class SessionParameters : ParametersBase
    {
        /// <summary>
        /// Gets or sets the session state.
        /// <remarks>
        /// Sets <b>sc</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("sc")]
        public SessionState? SessionControl { get; set; }

        /// <summary>
        /// Gets or sets the ip override.
        /// <remarks>
        /// Sets <b>uip</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("uip")]
        public string IpOverride { get; set; }

        /// <summary>
        /// Gets or sets the user agent override.
        /// <remarks>
        /// Sets <b>ua</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("ua")]
        public string UserAgentOverride { get; set; }
    }
}

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class SystemInfoParameters : ParametersBase
    {
        /// <summary>
        /// Gets or sets the screen resolution: WidthxHeight(e.g., 800x600).
        /// <remarks>
        /// Sets <b>sr</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("sr")]
        public string ScreenResolution { get; set; }

        /// <summary>
        /// Gets or sets the viewable size of the browser window.
        /// <remarks>
        /// Sets <b>vp</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("vp")]
        public string ViewportSize { get; set; }

        /// <summary>
        /// Gets or sets the character set used to encode the page/document.
        /// <remarks>
        /// Sets <b>de</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("de")]
        public string DocumentEncoding { get; set; }

        /// <summary>
        /// Gets or sets the screen colors.
        /// <remarks>
        /// Sets <b>sd</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("sd")]
        public string ScreenColors { get; set; }

        /// <summary>
        /// Gets or sets the language.
        /// <remarks>
        /// Sets <b>ul</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("ul")]
        public string UserLanguage { get; set; }

        /// <summary>
        /// Gets or sets whether Java is enabled for the client.
        /// <remarks>
        /// Sets <b>je</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("je", false, true)]
        public BooleanFlag? JavaEnabled { get; set; }

        /// <summary>
        /// Gets or sets the flash version.
        /// <remarks>
        /// Sets <b>fl</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("fl")]
        public string FlashVersion { get; set; }
    }
}

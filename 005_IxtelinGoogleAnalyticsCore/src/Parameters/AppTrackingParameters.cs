using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class AppTrackingParameters : ParametersBase
    {
        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        [PayloadDataKey("an")]
        public string ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets the application id.
        /// </summary>
        [PayloadDataKey("aid")]
        public string ApplicationId { get; set; }

        /// <summary>
        /// Gets or sets the application version.
        /// </summary>
        [PayloadDataKey("av")]
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Gets or sets the application installer id.
        /// </summary>
        [PayloadDataKey("aiid")]
        public string ApplicationInstallerId { get; set; }
    }
}

using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class ContentInformationParameters : ParametersBase
    {
        /// <summary>
        /// Gets or sets the document location url.
        /// <remarks>Sets <b>dl</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("dl")]
        public string DocumentLocationUrl { get; set; }

        /// <summary>
        /// Gets or sets the document host name.
        /// <remarks>Sets <b>dh</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("dh")]
        public string DocumentHostName { get; set; }

        /// <summary>
        /// Gets or sets the document path.
        /// <remarks>Sets <b>dp</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("dp")]
        public string DocumentPath { get; set; }

        /// <summary>
        /// Gets or sets the document title.
        /// <remarks>Sets <b>dt</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("dt")]
        public string DocumentTitle { get; set; }

        /// <summary>
        /// Gets the screen name.
        /// <remarks>Sets <b>cd</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("cd", true)]
        public string ScreenName { get; private set; }

        /// <summary>
        /// Gets or sets id of the clicked html element.
        /// <remarks>Sets <b>linkid</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("linkid")]
        public string LinkId { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ContentInformationParameters"/> class.
        /// </summary>
        public ContentInformationParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ContentInformationParameters"/> class.
        /// </summary>
        /// <param name="screenName">Screen name</param>
        public ContentInformationParameters(string screenName)
        {
            if (string.IsNullOrEmpty(screenName))
            {
                throw new ArgumentNullException("screenName");
            }

            this.ScreenName = screenName;
        }
    }
}

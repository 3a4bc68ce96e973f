using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class TimingParameters : ParametersBase
    {
        /// <summary>
        /// Gets user timming category.
        /// </summary>
        [PayloadDataKey("utc", true)]
        public string UserTimingCategory { get; private set; }

        /// <summary>
        /// Gets user timing variable.
        /// </summary>
        [PayloadDataKey("utv", true)]
        public string UserTimingVariable { get; private set; }

        /// <summary>
        /// Gets user timing time.
        /// </summary>
        [PayloadDataKey("utt", true)]
        public long UserTimingTime { get; private set; }

        /// <summary>
        /// Gets or sets user timing label.
        /// </summary>
        [PayloadDataKey("utl")]
        public string UserTimingLabel { get; set; }

        /// <summary>
        /// Gets or sets page load time.
        /// </summary>
        [PayloadDataKey("plt")]
        public long? PageLoadTime { get; set; }

        /// <summary>
        /// Gets or sets dns time.
        /// </summary>
        [PayloadDataKey("dns")]
        public long? DnsTime { get; set; }

        /// <summary>
        /// Gets or sets page download time.
        /// </summary>
        [PayloadDataKey("pdt")]
        public long? PageDownloadTime { get; set; }

        /// <summary>
        /// Gets or sets redirect response time.
        /// </summary>
        [PayloadDataKey("rrt")]
        public long? RedirectResponseTime { get; set; }

        /// <summary>
        /// Gets or sets tcp connect time.
        /// </summary>
        [PayloadDataKey("tcp")]
        public long? TcpConnectTime { get; set; }

        /// <summary>
        /// Gets or sets server response time.
        /// </summary>
        [PayloadDataKey("srt")]
        public long? ServerResponseTime { get; set; }

        /// <summary>
        /// Gets or sets dom interactive time.
        /// </summary>
        [PayloadDataKey("dit")]
        public long? DomInteractiveTime { get; set; }

        /// <summary>
        /// Gets or sets content load time.
        /// </summary>
        [PayloadDataKey("clt")]
        public long? ContentLoadTime { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="TimingParameters"/> class.
        /// </summary>
        /// <param name="userTimingCategory">User timing category</param>
        /// <param name="userTimingVariable">User timing variable</param>
        /// <param name="userTimingTime">User timing time</param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="userTimingCategory"/> is null or empty
        /// or if <paramref name="userTimingVariable"/> null or empty
        /// </exception>
        public TimingParameters(string userTimingCategory, string userTimingVariable, long userTimingTime)
        {
            if (string.IsNullOrEmpty(userTimingCategory))
            {
                throw new ArgumentNullException("userTimingCategory");
            }
            if (string.IsNullOrEmpty(userTimingVariable))
            {
                throw new ArgumentNullException("userTimingVariable");
            }

            this.UserTimingCategory = userTimingCategory;
            this.UserTimingVariable = userTimingVariable;
            this.UserTimingTime = userTimingTime;
        }
    }
}

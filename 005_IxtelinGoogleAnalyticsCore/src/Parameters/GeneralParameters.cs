using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class GeneralParameters : ParametersBase
    {
        /// <summary>
        /// Gets or sets the protocol version.
        /// <remarks>
        /// The parameter name is <b>v</b>.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("v", true)]
        public string ProtocolVersion { get; set; }

        /// <summary>
        /// Gets or sets the tracking id.
        /// <remarks>
        /// The parameter name is <b>tid</b>.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("tid", true)]
        public string TrackingId { get; set; }

        /// <summary>
        /// Gets or sets whether the ip is anonymized.
        /// <remarks>
        /// The parameter name is <b>aip</b>.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("aip", false, true)]
        public BooleanFlag? AnonymizeIp { get; set; }

        /// <summary>
        /// Gets or sets the queue time.
        /// <remarks>
        /// The parameter name is <b>qt</b>.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("qt")]
        public long? QueueTime { get; set; }

        /// <summary>
        /// Gets or sets the cache buster.
        /// <remarks>
        /// The parameter name is <b>z</b>.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("z")]
        public string CacheBuster { get; set; }

        /// <summary>
        /// Initializes a base instance of <see cref="GeneralParameters"/> class 
        /// with the specified track id.
        /// <remarks>
        /// Default <see cref="ProtocolVersion"/> is "1".
        /// </remarks>
        /// </summary>
        /// <param name="trackId">Tracking id for this payload</param>
        /// <exception cref="ArgumentNullException">If <paramref name="trackId" /> is null or empty.</exception>
        public GeneralParameters(string trackId)
            : this("1", trackId)
        {
        }

        /// <summary>
        /// Initializes a base instance of <see cref="GeneralParameters"/> class 
        /// with the specified protocol version and track id.
        /// </summary>
        /// <param name="protocolVersion">Protocol version for this payload</param>
        /// <param name="trackId">Tracking id for this payload</param>
        /// <exception cref="ArgumentNullException">If <paramref name="protocolVersion" /> is null or empty.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="trackId" /> is null or empty.</exception>
        public GeneralParameters(string protocolVersion, string trackId)
        {
            if (string.IsNullOrEmpty(protocolVersion))
            {
                throw new ArgumentNullException("protocolVersion");
            }
            if (string.IsNullOrEmpty(trackId))
            {
                throw new ArgumentNullException("trackId");
            }

            this.ProtocolVersion = protocolVersion;
            this.TrackingId = trackId;
        }
    }
}

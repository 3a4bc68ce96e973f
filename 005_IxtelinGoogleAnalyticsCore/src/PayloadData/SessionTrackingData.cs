using Ixtelin.GoogleAnalytics.Core.Parameters;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class SessionTrackingData : PayloadDataBase
    {
        /// <summary>
        /// Gets or sets session parameters.
        /// </summary>
        public SessionParameters SessionParameters { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="SessionTrackingData"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="sessionParameters">Session parameters</param>
        public SessionTrackingData(GeneralParameters generalParameters, UserParameters userParameters, SessionParameters sessionParameters)
            : this(generalParameters, new HitParameters(HitType.Pageview), userParameters, sessionParameters)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="SessionTrackingData"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="sessionParameters">Session parameters</param>
        public SessionTrackingData(GeneralParameters generalParameters, HitParameters hitParameters, UserParameters userParameters, SessionParameters sessionParameters)
            : base(generalParameters, hitParameters, userParameters)
        {
            this.SessionParameters = sessionParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            PayloadDataCompositor compositor = this.InitGenericParameters();

            if (this.SessionParameters != null)
            {
                compositor.Add(this.SessionParameters);
            }

            return compositor.ToString();
        }
    }
}

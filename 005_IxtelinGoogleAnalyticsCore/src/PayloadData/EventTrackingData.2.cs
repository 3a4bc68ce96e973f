using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class EventTrackingData : PayloadDataBase
    {
        /// <summary>
        /// Gets event tracking parameters.
        /// </summary>
        public EventTrackingParameters EventTrackingParameters { get; private set; }

        /// <summary>
        /// Gets or sets content information parameters.
        /// </summary>
        public ContentInformationParameters ContentInformationParameters { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="EventTrackingData"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="eventTrackingParameters">Event tracking parameters</param>
        /// <exception cref="ArgumentNullException">If <paramref name="generalParameters"/>, <paramref name="userParameters" />.</exception>
        public EventTrackingData(GeneralParameters generalParameters, UserParameters userParameters, EventTrackingParameters eventTrackingParameters)
            : this(generalParameters, new HitParameters(HitType.Event), userParameters, eventTrackingParameters)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="EventTrackingData"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="hitParameters">Hit parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="eventTrackingParameters">Event tracking parameters</param>
        /// <exception cref="ArgumentNullException">If <paramref name="generalParameters" />, <paramref name="hitParameters"/>, <paramref name="userParameters" />.</exception>
        public EventTrackingData(GeneralParameters generalParameters, HitParameters hitParameters, UserParameters userParameters, EventTrackingParameters eventTrackingParameters)
            : base(generalParameters, hitParameters, userParameters)
        {
            if (eventTrackingParameters == null)
            {
                throw new ArgumentNullException("eventTrackingParameters");
            }

            this.EventTrackingParameters = eventTrackingParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            PayloadDataCompositor compositor = this.InitGenericParameters();
            compositor.Add(this.EventTrackingParameters);

            if (this.ContentInformationParameters != null)
            {
                compositor.Add(this.ContentInformationParameters);
            }

            return compositor.ToString();
        }
    }
}

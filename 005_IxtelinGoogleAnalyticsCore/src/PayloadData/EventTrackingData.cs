/*
 * Builds an event hit payload. The short constructor supplies HitParameters for HitType.Event, and
 * the full one requires event tracking parameters. ProducePlainPayloadData adds the event fields
 * after the generic ones from InitGenericParameters, then content information only when it has
 * been set.
 */
using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class EventTrackingData : PayloadDataBase
    {
        public EventTrackingData(
            GeneralParameters generalParameters,
            UserParameters userParameters,
            EventTrackingParameters eventTrackingParameters)
            : this(generalParameters,
            new HitParameters(HitType.Event),
            userParameters, eventTrackingParameters)
        {
        }

        public EventTrackingData(
            GeneralParameters generalParameters,
            HitParameters hitParameters,
            UserParameters userParameters,
            EventTrackingParameters eventTrackingParameters)
            : base(generalParameters, hitParameters, userParameters)
        {
            // Event parameters are mandatory; a null throws ArgumentNullException naming this
            // parameter.
            if (eventTrackingParameters == null)
            {
                throw new ArgumentNullException("eventTrackingParameters");
            }

            EventTrackingParameters = eventTrackingParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            var compositor = InitGenericParameters();

            compositor.Add(EventTrackingParameters);

            if (ContentInformationParameters != null)
            {
                compositor.Add(ContentInformationParameters);
            }

            return compositor.ToString();
        }

        public EventTrackingParameters EventTrackingParameters { get; private set; }

        /// <summary>
        /// No constructor takes this value. It stays null unless assigned afterwards, and while
        /// null its fields are left out of the payload.
        /// </summary>
        public ContentInformationParameters ContentInformationParameters { get; set; }
    }
}

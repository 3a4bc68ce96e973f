/*
 * Builds a page-view hit payload. The short constructor supplies HitParameters for
 * HitType.Pageview, and content information is optional both in the constructor and through the
 * settable property.
 */
using Ixtelin.GoogleAnalytics.Core.Parameters;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class PageTrackingData : PayloadDataBase
    {
        public PageTrackingData(
            GeneralParameters generalParameters,
            UserParameters userParameters,
            ContentInformationParameters contentInfoParameters)
            : this(generalParameters,
            new HitParameters(HitType.Pageview),
            userParameters, contentInfoParameters)
        {
        }

        public PageTrackingData(
            GeneralParameters generalParameters,
            HitParameters hitParameters,
            UserParameters userParameters,
            ContentInformationParameters contentInfoParameters)
            : base(generalParameters, hitParameters, userParameters)
        {
            ContentInformationParameters = contentInfoParameters;
        }

        /// <summary>
        /// Generic fields come first, from InitGenericParameters. Content information is appended
        /// only when it is not null, so a page view without it carries just the generic fields.
        /// </summary>
        protected override string ProducePlainPayloadData()
        {
            var compositor = InitGenericParameters();

            if (ContentInformationParameters != null)
            {
                compositor.Add(ContentInformationParameters);
            }

            return compositor.ToString();
        }

        public ContentInformationParameters ContentInformationParameters { get; set; }
    }
}

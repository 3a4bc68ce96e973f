/*
 * Builds a screen-view hit payload from general, hit, user and content information parameters,
 * with app tracking parameters optional. The short constructor supplies HitParameters for
 * HitType.Screenview and forwards to the full one, which requires content information.
 * ProducePlainPayloadData starts from the compositor returned by InitGenericParameters. It adds
 * content information, then app tracking when present, so their fields follow the generic ones.
 */
using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class AppScreenTrackingData : PayloadDataBase
    {
        public AppScreenTrackingData(
            GeneralParameters generalParameters,
            UserParameters userParameters,
            ContentInformationParameters contentInfoParameters,
            AppTrackingParameters appTrackingParameters = null)
            : this(generalParameters,
            new HitParameters(HitType.Screenview),
            userParameters, contentInfoParameters, appTrackingParameters)
        {
        }

        public AppScreenTrackingData(
            GeneralParameters generalParameters,
            HitParameters hitParameters,
            UserParameters userParameters,
            ContentInformationParameters contentInfoParameters,
            AppTrackingParameters appTrackingParameters = null)
            : base(generalParameters, hitParameters, userParameters)
        {
            // Content information is mandatory for this hit. A null throws here, after the base
            // constructor has already run.
            if (contentInfoParameters == null)
            {
                throw new ArgumentNullException("contentInfoParameters");
            }

            ContentInformationParameters = contentInfoParameters;
            AppTrackingParameters = appTrackingParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            var compositor = InitGenericParameters();

            compositor.Add(ContentInformationParameters);

            if (AppTrackingParameters != null)
            {
                compositor.Add(AppTrackingParameters);
            }

            return compositor.ToString();
        }

        public ContentInformationParameters ContentInformationParameters { get; private set; }

        public AppTrackingParameters AppTrackingParameters { get; set; }
    }
}

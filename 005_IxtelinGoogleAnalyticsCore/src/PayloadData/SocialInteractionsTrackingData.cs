using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class SocialInteractionsTrackingData : PayloadDataBase
    {
        /// <summary>
        /// Gets social interactions parameters.
        /// </summary>
        public SocialInteractionsParameters SocialInteractionsParameters { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="SocialInteractionsTrackingData"/>.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="socialInteractionsParameters">Social interactions parameters</param>
        /// <exception cref="ArgumentNullException">If <paramref name="generalParameters"/>, <paramref name="userParameters" />.</exception>
        public SocialInteractionsTrackingData(GeneralParameters generalParameters, UserParameters userParameters, SocialInteractionsParameters socialInteractionsParameters)
            : this(generalParameters, new HitParameters(HitType.Social), userParameters, socialInteractionsParameters)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="SocialInteractionsTrackingData"/>.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="socialInteractionsParameters">Social interactions parameters</param>
        /// <exception cref="ArgumentNullException">If <paramref name="generalParameters"/>, <paramref name="userParameters" />.</exception>
        public SocialInteractionsTrackingData(GeneralParameters generalParameters, HitParameters hitParameters, UserParameters userParameters, SocialInteractionsParameters socialInteractionsParameters)
            : base(generalParameters, hitParameters, userParameters)
        {
            if (socialInteractionsParameters == null)
            {
                throw new ArgumentNullException("socialInteractionsParameters");
            }

            this.SocialInteractionsParameters = socialInteractionsParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            PayloadDataCompositor compositor = this.InitGenericParameters();
            compositor.Add(this.SocialInteractionsParameters);
            return compositor.ToString();
        }
    }
}

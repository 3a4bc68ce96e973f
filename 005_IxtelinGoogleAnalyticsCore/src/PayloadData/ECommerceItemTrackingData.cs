/*
 * Builds an e-commerce item hit payload. The short constructor supplies HitParameters for
 * HitType.Item, and the full one requires item parameters. ProducePlainPayloadData appends the
 * item fields after those added by InitGenericParameters.
 */
using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class ECommerceItemTrackingData: PayloadDataBase
    {
        public ECommerceItemTrackingData(
            GeneralParameters generalParameters,
            UserParameters userParameters,
            ECommerceItemParameters ecommerceItemParameters)
            : this(generalParameters,
            new HitParameters(HitType.Item),
            userParameters, ecommerceItemParameters)
        {
        }

        public ECommerceItemTrackingData(
            GeneralParameters generalParameters,
            HitParameters hitParameters,
            UserParameters userParameters,
            ECommerceItemParameters ecommerceItemParameters)
            : base(generalParameters, hitParameters, userParameters)
        {
            // Item parameters are required; rejecting null here means the later Add never receives
            // a null.
            if (ecommerceItemParameters == null)
            {
                throw new ArgumentNullException("ecommerceItemParameters");
            }

            // Item parameters cannot be reassigned from outside after construction, so the item
            // fields stay fixed once set.
            ECommerceItemParameters = ecommerceItemParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            var compositor = InitGenericParameters();

            compositor.Add(ECommerceItemParameters);

            return compositor.ToString();
        }

        public ECommerceItemParameters ECommerceItemParameters { get; private set; }
    }
}

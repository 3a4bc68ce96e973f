using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class ECommerceTransactionTrackingData : PayloadDataBase
    {
        /// <summary>
        /// Gets e-commerce transaction parameters.
        /// </summary>
        public ECommerceTransactionParameters ECommerceTransactionParameters { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ECommerceTransactionTrackingData"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="ecommerceTransactionParameters">E-Commerce transaction parameters</param>
        /// <exception cref="ArgumentNullException">If <paramref name="generalParameters"/>, <paramref name="userParameters" />.</exception>
        public ECommerceTransactionTrackingData(GeneralParameters generalParameters, UserParameters userParameters, ECommerceTransactionParameters ecommerceTransactionParameters)
            : this(generalParameters, new HitParameters(HitType.Transaction), userParameters, ecommerceTransactionParameters)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ECommerceTransactionTrackingData"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="ecommerceTransactionParameters">E-Commerce transaction parameters</param>
        /// <exception cref="ArgumentNullException">If <paramref name="generalParameters"/>, <paramref name="userParameters" />.</exception>
        public ECommerceTransactionTrackingData(GeneralParameters generalParameters, HitParameters hitParameters, UserParameters userParameters, ECommerceTransactionParameters ecommerceTransactionParameters)
            : base(generalParameters, hitParameters, userParameters)
        {
            if (ecommerceTransactionParameters == null)
            {
                throw new ArgumentNullException("ecommerceTransactionParameters");
            }

            this.ECommerceTransactionParameters = ecommerceTransactionParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            PayloadDataCompositor compositor = this.InitGenericParameters();
            compositor.Add(this.ECommerceTransactionParameters);
            return compositor.ToString();
        }
    }
}

using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public class ECommerceTransactionParameters : ParametersBase
    {
        /// <summary>
        /// Gets transaction id.
        /// </summary>
        [PayloadDataKey("ti", true)]
        public string TransactionId { get; private set; }

        /// <summary>
        /// Gets or sets the transaction affiliation.
        /// </summary>
        [PayloadDataKey("ta")]
        public string TransactionAffiliation { get; set; }

        /// <summary>
        /// Gets or sets the transaction revenue.
        /// </summary>
        [PayloadDataKey("tr")]
        public decimal? TransactionRevenue { get; set; }

        /// <summary>
        /// Gets or sets transaction shipping.
        /// </summary>
        [PayloadDataKey("ts")]
        public decimal? TransactionShipping { get; set; }

        /// <summary>
        /// Gets or sets transaction tax.
        /// </summary>
        [PayloadDataKey("tt")]
        public decimal? TransactionTax { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ECommerceTransactionParameters"/> class.
        /// </summary>
        /// <param name="transactionId">Transaction ID</param>
        /// <exception cref="ArgumentNullException">If <paramref name="transactionId"/> is null or empty.</exception>
        public ECommerceTransactionParameters(string transactionId)
        {
            if (string.IsNullOrEmpty(transactionId))
            {
                throw new ArgumentNullException("transactionId");
            }

            this.TransactionId = transactionId;
        }
    }
}

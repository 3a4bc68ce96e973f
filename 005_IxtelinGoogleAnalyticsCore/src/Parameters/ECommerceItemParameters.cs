using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class ECommerceItemParameters : ECommerceTransactionParameters
    {
        /// <summary>
        /// Gets item name.
        /// <remarks>Sets <b>in</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("in", true)]
        public string ItemName { get; private set; }

        /// <summary>
        /// Gets or sets item price.
        /// <remarks>Sets <b>ip</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("ip")]
        public decimal? ItemPrice { get; set; }

        /// <summary>
        /// Gets or sets item quantity.
        /// <remarks>Sets <b>iq</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("iq")]
        public long? ItemQuantity { get; set; }

        /// <summary>
        /// Gets or sets the item code.
        /// <remarks>Sets <b>ic</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("ic")]
        public string ItemCode { get; set; }

        /// <summary>
        /// Gets or sets item category.
        /// <remarks>Sets <b>iv</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("iv")]
        public string ItemCategory { get; set; }

        /// <summary>
        /// Gets or sets currency code.
        /// <remarks>Sets <b>cu</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("cu")]
        public string CurrencyCode { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ECommerceItemParameters"/> class.
        /// </summary>
        /// <param name="itemName">Name of the item</param>
        /// <param name="transactionId">Transaction ID</param>
        /// <exception cref="ArgumentNullException">If <paramref name="itemName"/> is null or empty.</exception>
        public ECommerceItemParameters(string itemName, string transactionId)
            : base(transactionId)
        {
            if (string.IsNullOrEmpty(itemName))
            {
                throw new ArgumentNullException("itemName");
            }

            this.ItemName = itemName;
        }
    }
}

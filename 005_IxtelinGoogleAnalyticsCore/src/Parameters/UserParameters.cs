using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class UserParameters : ParametersBase
    {
        /// <summary>
        /// Get or sets the client id.
        /// <remarks>
        /// The parameter name is <b>cid</b>.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("cid", true)]
        public string ClientId { get; private set; }

        /// <summary>
        /// Gets or sets the user id.
        /// <remarks>
        /// The parameter name is <b>uid</b>.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("uid")]
        public string UserId { get; set; }

        /// <summary>
        /// Initializes a instance of <see cref="UserParameters"/> class 
        /// with the specified client id.
        /// </summary>
        /// <param name="clientId">Client id for this payload</param>
        /// <exception cref="ArgumentNullException">If <paramref name="clientId" /> is null or empty.</exception>
        public UserParameters(string clientId)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                throw new ArgumentNullException("clientId");
            }

            this.ClientId = clientId;
        }
    }
}

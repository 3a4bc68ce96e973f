using System;

namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class SocialInteractionsParameters : ParametersBase
    {
        /// <summary>
        /// Gets social network.
        /// </summary>
        [PayloadDataKey("sn", true)]
        public string SocialNetwork { get; private set; }

        /// <summary>
        /// Gets social action.
        /// </summary>
        [PayloadDataKey("sa", true)]
        public string SocialAction { get; private set; }

        /// <summary>
        /// Gets social action target.
        /// </summary>
        [PayloadDataKey("st", true)]
        public string SocialActionTarget { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="SocialInteractionsParameters"/> class.
        /// </summary>
        /// <param name="socialNetwork">Social network</param>
        /// <param name="socialAction">Social action</param>
        /// <param name="socialActionTarget">Social action target</param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="socialNetwork"/> or <paramref name="socialAction"/>
        /// or <paramref name="socialActionTarget"/> is null or empty.
        /// </exception>
        public SocialInteractionsParameters(string socialNetwork, string socialAction, string socialActionTarget)
        {
            if (string.IsNullOrEmpty(socialNetwork))
            {
                throw new ArgumentNullException("socialNetwork");
            }

            if (string.IsNullOrEmpty(socialAction))
            {
                throw new ArgumentNullException("socialAction");
            }

            if (string.IsNullOrEmpty(socialActionTarget))
            {
                throw new ArgumentNullException("socialActionTarget");
            }

            this.SocialNetwork = socialNetwork;
            this.SocialAction = socialAction;
            this.SocialActionTarget = socialActionTarget;
        }
    }
}

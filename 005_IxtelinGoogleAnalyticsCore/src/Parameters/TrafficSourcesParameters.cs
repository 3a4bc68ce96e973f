namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class TrafficSourcesParameters : ParametersBase
    {
        /// <summary>
        /// Gets or sets the document referrer.
        /// <remarks>Sets <b>dr</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("dr")]
        public string DocumentReferrer { get; set; }

        /// <summary>
        /// Gets or sets campaign name.
        /// <remarks>Sets <b>cn</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("cn")]
        public string CampaignName { get; set; }

        /// <summary>
        /// Gets or sets campaign source.
        /// <remarks>Sets <b>cs</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("cs")]
        public string CampaignSource { get; set; }

        /// <summary>
        /// Gets or sets campaign medium.
        /// <remarks>Sets <b>cm</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("cm")]
        public string CampaignMedium { get; set; }

        /// <summary>
        /// Gets or sets campaign keyword.
        /// <remarks>Sets <b>ck</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("ck")]
        public string CampaignKeyword { get; set; }

        /// <summary>
        /// Gets or sets campaign content.
        /// <remarks>Sets <b>cc</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("cc")]
        public string CampaignContent { get; set; }

        /// <summary>
        /// Gets or sets campaign id.
        /// <remarks>Sets <b>ci</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("ci")]
        public string CampaignId { get; set; }

        /// <summary>
        /// Gets or sets Google adwords id.
        /// <remarks>Sets <b>gclid</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("gclid")]
        public string GoogleAdWordsId { get; set; }

        /// <summary>
        /// Gets or sets Google display ads id.
        /// <remarks>Sets <b>dclid</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("dclid")]
        public string GoogleDisplayAdsId { get; set; }
    }
}

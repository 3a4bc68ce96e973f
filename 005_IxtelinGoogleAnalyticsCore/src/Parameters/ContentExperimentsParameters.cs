namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class ContentExperimentsParameters : ParametersBase
    {
        /// <summary>
        /// Gets or sets the experiment id.
        /// <remarks>Sets <b>xid</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("xid")]
        public string ExperimentId { get; set; }

        /// <summary>
        /// Gets or sets the experiment variant.
        /// <remarks>Sets <b>xvar</b> as parameter name.</remarks>
        /// </summary>
        [PayloadDataKey("xvar")]
        public string ExperimentVariant { get; set; }
    }
}

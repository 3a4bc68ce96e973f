namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class ExceptionsParameters : ParametersBase
    {
        /// <summary>
        /// Gets or sets exception description.
        /// <remarks>
        /// Sets <b>exd</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("exd")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the flag to indicates whether the exception was fatal.
        /// <remarks>
        /// Sets <b>exf</b> as parameter name.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("exf", false, true)]
        public BooleanFlag? IsFatal { get; set; }
    }
}

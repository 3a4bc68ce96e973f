namespace Ixtelin.GoogleAnalytics.Core.Parameters
{
    public sealed class HitParameters : ParametersBase
    {
        /// <summary>
        /// Gets the hit type.
        /// <remarks>
        /// The parameter name is <b>t</b>.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("t", true)]
        public HitType HitType { get; private set; }

        /// <summary>
        /// Gets or sets whether the hit is non interaction.
        /// <remarks>
        /// The parameter name is <b>ni</b>.
        /// </remarks>
        /// </summary>
        [PayloadDataKey("ni", false, true)]
        public BooleanFlag? NonInteractionHit { get; set; }

        /// <summary>
        /// Initializes a instance of <see cref="HitParameters"/> class 
        /// with the specified <see cref="HitType"/>.
        /// </summary>
        /// <param name="hitType">Hit type for this payload</param>
        public HitParameters(HitType hitType)
        {
            this.HitType = hitType;
        }
    }
}

using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class UserTimeTrackingData : PayloadDataBase
    {
        /// <summary>
        /// Gets the timing parameters.
        /// </summary>
        public TimingParameters TimingParameters { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="UserTimeTrackingData"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="timingParameters">User timing parameters</param>
        /// <exception cref="ArgumentNullException">If <paramref name="generalParameters"/>, <paramref name="userParameters" />.</exception>
        public UserTimeTrackingData(GeneralParameters generalParameters, UserParameters userParameters, TimingParameters timingParameters)
            : this(generalParameters, new HitParameters(HitType.Timing), userParameters, timingParameters)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="UserTimeTrackingData"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="timingParameters">User timing parameters</param>
        /// <exception cref="ArgumentNullException">If <paramref name="generalParameters"/>, <paramref name="userParameters" />.</exception>
        public UserTimeTrackingData(GeneralParameters generalParameters, HitParameters hitParameters, UserParameters userParameters, TimingParameters timingParameters)
            : base(generalParameters, hitParameters, userParameters)
        {
            if (timingParameters == null)
            {
                throw new ArgumentNullException("timingParameters");
            }

            this.TimingParameters = timingParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            PayloadDataCompositor compositor = this.InitGenericParameters();
            compositor.Add(this.TimingParameters);
            return compositor.ToString();
        }
    }
}

using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class ExceptionTrackingData : PayloadDataBase
    {
        /// <summary>
        /// Gets exception tracking parameters.
        /// </summary>
        public ExceptionsParameters ExceptionsParameters { get; private set; }

        /// <summary>
        /// Initializes a new instance of <see cref="ExceptionTrackingData"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="exceptionsParameters">Exception tracking parameters</param>
        /// <exception cref="ArgumentNullException">If <paramref name="generalParameters"/>, <paramref name="userParameters" />.</exception>
        public ExceptionTrackingData(GeneralParameters generalParameters, UserParameters userParameters, ExceptionsParameters exceptionsParameters)
            : this(generalParameters, new HitParameters(HitType.Exception), userParameters, exceptionsParameters)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="ExceptionTrackingData"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="hitParameters">Hit parameters</param>
        /// <param name="userParameters">User parameters</param>
        /// <param name="exceptionsParameters">Exception tracking parameters</param>
        /// <exception cref="ArgumentNullException">If <paramref name="generalParameters" />, <paramref name="hitParameters"/>, <paramref name="userParameters" />.</exception>
        public ExceptionTrackingData(GeneralParameters generalParameters, HitParameters hitParameters, UserParameters userParameters, ExceptionsParameters exceptionsParameters)
            : base(generalParameters, hitParameters, userParameters)
        {
            if (exceptionsParameters == null)
            {
                throw new ArgumentNullException("exceptionsParameters");
            }

            this.ExceptionsParameters = exceptionsParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            PayloadDataCompositor compositor = this.InitGenericParameters();
            compositor.Add(this.ExceptionsParameters);
            return compositor.ToString();
        }
    }
}

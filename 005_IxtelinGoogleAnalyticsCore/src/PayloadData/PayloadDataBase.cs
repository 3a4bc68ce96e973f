using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public abstract class PayloadDataBase
    {
        /// <summary>
        /// Gets generic parameters.
        /// </summary>
        public GeneralParameters GeneralParameters { get; private set; }

        /// <summary>
        /// Gets hit parameters.
        /// </summary>
        public HitParameters HitParameters { get; private set; }

        /// <summary>
        /// Gets user parameters.
        /// </summary>
        public UserParameters UserParameters { get; private set; }

        /// <summary>
        /// Gets plain payload data.
        /// <remarks>
        /// The method to produce plain payload data should be implemented by the derived class
        /// as different PayloadData have different parameters.
        /// </remarks>
        /// </summary>
        public string PlainData
        {
            get
            {
                return this.ProducePlainPayloadData();
            }
        }

        /// <summary>
        /// Produces the plain payload data string.
        /// </summary>
        /// <returns>Plain text payload data</returns>
        protected abstract string ProducePlainPayloadData();

        /// <summary>
        /// Initializes a new instance of <see cref="PayloadDataBase"/> class.
        /// </summary>
        /// <param name="generalParameters">General parameters</param>
        /// <param name="hitParameters">Hit parameters</param>
        /// <param name="userParameters">User Parameters</param>
        public PayloadDataBase(GeneralParameters generalParameters, HitParameters hitParameters, UserParameters userParameters)
        {
            if (generalParameters == null)
            {
                throw new ArgumentNullException("generalParameters");
            }
            if (hitParameters == null)
            {
                throw new ArgumentNullException("hitParameters");
            }
            if (userParameters == null)
            {
                throw new ArgumentNullException("userParameters");
            }

            this.GeneralParameters = generalParameters;
            this.HitParameters = hitParameters;
            this.UserParameters = userParameters;
        }

        /// <summary>
        /// Initializes produce of <see cref="PayloadDataCompositor"/> with 
        /// common parameters <see cref="GeneralParameters"/>, <see cref="UserParameters"/>
        /// and <see cref="HitParameters"/>.
        /// </summary>
        /// <returns>Payload data compositor</returns>
        protected PayloadDataCompositor InitGenericParameters()
        {
            PayloadDataCompositor compositor = new PayloadDataCompositor();
            compositor.Add(this.GeneralParameters);
            compositor.Add(this.HitParameters);
            compositor.Add(this.UserParameters);
            return compositor;
        }
    }
}

/*
 * Builds an exception hit payload. The short constructor supplies HitParameters for
 * HitType.Exception. ProducePlainPayloadData adds the exception parameters after the generic ones
 * from InitGenericParameters. The exception parameters are optional and can be replaced at any
 * time through the public setter.
 */
using Ixtelin.GoogleAnalytics.Core.Parameters;
using System;

namespace Ixtelin.GoogleAnalytics.Core.PayloadData
{
    public class ExceptionTrackingData : PayloadDataBase
    {
        public ExceptionTrackingData(
            GeneralParameters generalParameters,
            UserParameters userParameters,
            ExceptionsParameters exceptionsParameters)
            : this(generalParameters,
            new HitParameters(HitType.Exception),
            userParameters, exceptionsParameters)
        {
        }

        public ExceptionTrackingData(
            GeneralParameters generalParameters,
            HitParameters hitParameters,
            UserParameters userParameters,
            ExceptionsParameters exceptionsParameters)
            : base(generalParameters, hitParameters, userParameters)
        {
            // There is no null check, so a null is stored and later omitted from the payload.
            ExceptionsParameters = exceptionsParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            var compositor = InitGenericParameters();

            // Without exception parameters, the payload carries only the generic fields.
            if (ExceptionsParameters != null)
            {
                compositor.Add(ExceptionsParameters);
            }

            return compositor.ToString();
        }

        public ExceptionsParameters ExceptionsParameters { get; set; }
    }
}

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
            ExceptionsParameters = exceptionsParameters;
        }

        protected override string ProducePlainPayloadData()
        {
            var temp = InitGenericParameters();

            if (ExceptionsParameters != null)
            {
                temp.Add(ExceptionsParameters);
            }

            return temp.ToString();
        }

        public ExceptionsParameters ExceptionsParameters { get; set; }
    }
}

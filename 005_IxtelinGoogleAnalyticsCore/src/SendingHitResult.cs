/*
 * Carries the outcome of one send: whether it succeeded, the payload text that was sent, and the
 * exception when it failed.
 */
using System;

namespace Ixtelin.GoogleAnalytics.Core
{
    public sealed class SendingHitResult
    {
        public SendingHitResult()
        {
        }

        public SendingHitResult(bool success, string payloadData, Exception exception)
        {
            Success = success;
            PayloadData = payloadData;
            Exception = exception;
        }

        /// <summary>
        /// Doubled braces produce literal braces. Values are inserted unquoted and unescaped,
        /// Success prints as True or False, and a null exception prints as empty.
        /// </summary>
        public override string ToString()
        {
            return string.Format(@"{{
  ""success"":{0},
  ""payloaddata"":{1},
  ""exception"":{2}
}}", Success, PayloadData,
    Exception == null ? string.Empty : Exception.ToString());
        }

        public bool Success { get; set; }
        public string PayloadData { get; set; }
        public Exception Exception { get; set; }
    }
}

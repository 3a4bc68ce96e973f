/*
 * Carries a call's outcome: an HTTP status that defaults to OK, plus a code string and a message
 * string that start empty.
 */
using System.Net;

namespace GarneVel
{
 public class BaseResult
    {
        public HttpStatusCode Result
        {
            get;
            set;
        }

        public string StatusCode
        {
            get;
            set;
        }
        public string StatusMsg
        {
            get;
            set;
        }

        public BaseResult()
        {

            Result = HttpStatusCode.OK;
            StatusCode = "";
            StatusMsg = "";
        }



    }
}

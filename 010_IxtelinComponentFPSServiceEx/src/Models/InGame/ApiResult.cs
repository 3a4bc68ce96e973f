/*
 * Reports the outcome of a named API call as a success flag, an error message and the input
 * parameter as a string. The generic subclass adds a typed Result for calls that return data.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    [System.Runtime.Serialization.DataContract]
    public class ApiResult
    {
        [System.Runtime.Serialization.DataMember]
        public string ApiName { get; set; }
        [System.Runtime.Serialization.DataMember]
        public bool IsOk { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string ErrorMessage { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string InputParameter { get; set; }
    }



    public class ApiResult<T> : ApiResult
    {
        [System.Runtime.Serialization.DataMember]
        public T Result { get; set; }


    }
}

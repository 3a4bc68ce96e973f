/*
 * Turns each service response callback into a ServiceResponse event. Its args carry the HResult,
 * the service and method names, the response query and the cookie. A response with no subscriber
 * is dropped.
 */
using System;
using XSplitServicesFrameworkLib;

namespace Ixtelin.Component.FPSServiceEx.Models.Native

{
    public class XSplitServiceCallbackObj : IXSplitServicesCallback
    {

        public event EventHandler<ServiceResponseArgs> ServiceResponse;


        public void OnServiceResponse(int HResult, string serviceName, string methodName, XSplitServicesQuery response, string Cookie)
        {
            var handler = ServiceResponse;
            if (handler != null)
                handler(this, new ServiceResponseArgs(HResult, serviceName, methodName, response, Cookie));
        }
    }


    /// <summary>
    /// Every property has a public setter, so a handler can change the args that later handlers
    /// see.
    /// </summary>
    public class ServiceResponseArgs : EventArgs
    {
        public ServiceResponseArgs(int HResult, string serviceName,
            string methodName, XSplitServicesQuery response, string Cookie)
        {
            this.HResult = HResult;
            ServiceName = serviceName;
            MethodName = methodName;
            Response = response;
            this.Cookie = Cookie;
        }

        public string ServiceName { get; set; }
        public string MethodName { get; set; }
        public XSplitServicesQuery Response { get; set; }
        public int HResult { get; set; }

        public string Cookie { get; set; }


    }
}

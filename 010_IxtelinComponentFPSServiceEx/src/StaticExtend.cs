/*
 * Classifies an exception as a network failure when it, or its direct inner exception, is a
 * WebException or HttpRequestException; deeper inner exceptions are not checked.
 */
using System;
using System.Net;
using System.Net.Http;

namespace Ixtelin.Component.FPSServiceEx
{
    public static class StaticExtend
    {
        public static bool IsNetWorkError(this Exception ex)
        {
            if (ex is WebException || ex.InnerException is WebException)
                return true;

            if (ex is HttpRequestException || ex.InnerException is HttpRequestException)
                return true;

            return false;
        }
    }
}

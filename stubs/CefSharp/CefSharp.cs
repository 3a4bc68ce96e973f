// Stand-in for CefSharp (the embedded Chromium browser), with the members the login windows use:
// the global cookie store and the frame-load event. A browser engine is not rebuilt here; the
// cookie store is the process's own list of cookies, empty until something is set.
using System;
using System.Collections.Generic;

namespace CefSharp
{
    public class Cookie
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Domain { get; set; }
    }

    public interface ICookieVisitor
    {
        bool Visit(Cookie cookie, int count, int total, ref bool deleteCookie);
    }

    public interface ICookieManager
    {
        bool VisitAllCookies(ICookieVisitor visitor);
    }

    public static class Cef
    {
        private static readonly CookieManager Global = new CookieManager();

        public static ICookieManager GetGlobalCookieManager() => Global;

        private class CookieManager : ICookieManager
        {
            private readonly List<Cookie> _cookies = new List<Cookie>();

            public bool VisitAllCookies(ICookieVisitor visitor)
            {
                lock (_cookies)
                {
                    var all = _cookies.ToArray();
                    for (var i = 0; i < all.Length; i++)
                    {
                        var delete = false;
                        var goOn = visitor.Visit(all[i], i, all.Length, ref delete);
                        if (delete)
                            _cookies.Remove(all[i]);
                        if (!goOn)
                            break;
                    }
                }
                return true;
            }
        }
    }

    public class FrameLoadStartEventArgs : EventArgs
    {
        public FrameLoadStartEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}

// Shared by the stand-in servers in stubs/: a local HttpListener that hands each request to Answer
// and sends back what it returns.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace Stubs
{
    public abstract class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        protected LocalHttpServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            _listener.BeginGetContext(OnRequest, null);
        }

        /// <summary>Serves until the process is stopped (Ctrl+C).</summary>
        protected static void Serve(LocalHttpServer server, string what)
        {
            using (server)
            {
                Console.WriteLine(what + " on " + string.Join(" ", server._listener.Prefixes) + "; Ctrl+C stops it.");
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        /// <summary>Returns the body of the answer; may set the response's status code.</summary>
        protected abstract string Answer(HttpListenerContext context);

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(result);
                _listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }

            var bytes = Encoding.UTF8.GetBytes(Answer(context));
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>Reads an application/x-www-form-urlencoded body.</summary>
        protected static NameValueCollection ParseForm(string body)
        {
            var form = new NameValueCollection();
            foreach (var pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                form[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Replace('+', ' ')) : "";
            }
            return form;
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}

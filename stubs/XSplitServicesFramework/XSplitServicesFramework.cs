// Stand-in for the XSplit services framework, the host that loads the services plug-ins (its COM
// type library XSplitServicesFrameworkLib and the HRESULT codes the plug-ins return). Only the
// members the plug-ins use: a storage of named string values and named objects, which answers an
// empty string for a name it does not hold, and the callback interfaces the host implements, and the
// host's routing of a query to the plug-in that serves its service name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Linq;

public enum HRESULT
{
    _OK = 0,
    _FALSE = 1,
    _E_OUTOFMEMORY = unchecked((int)0x8007000E),
    _E_INVALIDARG = unchecked((int)0x80070057),
}

public static class GenericErrors
{
    public const HRESULT S_OK = HRESULT._OK;
    public const HRESULT S_FALSE = HRESULT._FALSE;
    public const HRESULT S_INVALIDARG = HRESULT._E_INVALIDARG;
    public const HRESULT E_OUTOFMEMORY = HRESULT._E_OUTOFMEMORY;
}

namespace XSplitServicesFrameworkLib
{
    public interface IXSplitServicesPrivateStorage
    {
        string this[string name] { get; set; }

        XSplitServicesStorage.Objects Interface { get; }
    }

    public class XSplitServicesStorage : IXSplitServicesPrivateStorage
    {
        public readonly Dictionary<string, string> Values = new Dictionary<string, string>();

        public string this[string name]
        {
            get { string value; return Values.TryGetValue(name, out value) ? value : string.Empty; }
            set { Values[name] = value; }
        }

        public Objects Interface { get; } = new Objects();

        public class Objects
        {
            private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();

            public object this[string name]
            {
                get { object value; return _objects.TryGetValue(name, out value) ? value : null; }
                set { _objects[name] = value; }
            }
        }
    }

    public interface IXSplitServicesPrivateInstance
    {
        void CallServiceMethod(string serviceName, string methodName, IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults, long hEvBreak);
    }

    /// <summary>A chat the plug-in hands back; the host sends on it.</summary>
    public interface IXSplitServicesQuery
    {
        void SendCommEvent(string Event, string Data, string Target);

        void SendRawCommEvent(string Data);
    }

    public interface IXSplitServicesChatCallback
    {
        void OnCommEvent(string Event, string Data, string Sender, string Target);

        void OnConnEvent(string Event, string Code, string Description);

        void OnRawCommEvent(string Data);
    }

    public interface IXSplitServicesCallback
    {
    }

    /// <summary>
    ///     A query to a service: its parameters, then QuerySync runs the method on the service that
    ///     XSplitServicesMgr registered under the name and answers the results as a new query.
    /// </summary>
    public class XSplitServicesQuery : XSplitServicesStorage
    {
        public XSplitServicesQuery QuerySync(string serviceName, string methodName)
        {
            IXSplitServicesPrivateInstance service;
            if (!XSplitServicesMgr.Services.TryGetValue(serviceName, out service))
                throw new COMException("no service " + serviceName, unchecked((int)0x80004005));
            var results = new XSplitServicesQuery();
            try
            {
                service.CallServiceMethod(serviceName, methodName, this, results, 0);
            }
            catch (TargetInvocationException e)
            {
                throw new COMException(e.InnerException.Message, e.InnerException);
            }
            return results;
        }
    }

    /// <summary>
    ///     The host's service manager: its Configuration names each service and the class id of the
    ///     plug-in class that serves it; the class is found among this program's assemblies.
    /// </summary>
    public class XSplitServicesMgr
    {
        internal static readonly Dictionary<string, IXSplitServicesPrivateInstance> Services = new Dictionary<string, IXSplitServicesPrivateInstance>(StringComparer.OrdinalIgnoreCase);

        private string _configuration;

        public string Configuration
        {
            get { return _configuration; }
            set
            {
                _configuration = value;
                foreach (var service in XDocument.Parse(value).Descendants("service"))
                {
                    var clsid = new Guid((string)service.Attribute("clsid"));
                    var type = Assemblies().SelectMany(LoadableTypes).FirstOrDefault(t => t.GUID == clsid && typeof(IXSplitServicesPrivateInstance).IsAssignableFrom(t));
                    if (type != null)
                        Services[(string)service.Attribute("name")] = (IXSplitServicesPrivateInstance)Activator.CreateInstance(type);
                }
            }
        }

        private static IEnumerable<Assembly> Assemblies()
        {
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                Assembly assembly = null;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (Exception)
                {
                    // not a .NET assembly
                }
                if (assembly != null)
                    yield return assembly;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }
    }
}

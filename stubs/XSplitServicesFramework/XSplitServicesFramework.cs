// Stand-in for the XSplit services framework, the host that loads the services plug-ins (its COM
// type library XSplitServicesFrameworkLib and the HRESULT codes the plug-ins return). Only the
// members the plug-ins use: a storage of named string values and named objects, which answers an
// empty string for a name it does not hold, and the callback interfaces the host implements.
using System.Collections.Generic;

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

    public class XSplitServicesQuery
    {
    }
}

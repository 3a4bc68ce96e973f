using System;
using System.Runtime.InteropServices;
using XSplitServicesFrameworkLib;

namespace Azubu
{
    /// <summary>
    ///     The entry the XSplit services framework loads: hands the "Azubu" service's methods on to
    ///     <see cref="Azubu" />, as 015's XSplitService does for Twitch.
    /// </summary>
    [Guid("6EE7F001-C7D7-4FA3-B721-C6F696AA0622"),
    ClassInterface(ClassInterfaceType.None),
    ComVisible(true)
    ]
    public class XSplitService : IXSplitServicesPrivateInstance
    {
        public void CallServiceMethod(
            string serviceName, string methodName,
            IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults,
            long hEvBreak)
        {
            if (string.Equals(serviceName, "Azubu", StringComparison.OrdinalIgnoreCase))
            {
                typeof(Azubu).GetMethod(methodName).Invoke(null, new object[] { pParams, pResults });
            }
        }
    }
}

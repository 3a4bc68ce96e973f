using System;
using System.Reflection;
using System.Runtime.InteropServices;
using XSplitServicesFrameworkLib;

namespace Twitch
{
    [Guid("6EE7F001-C7D7-4FA3-B721-C6F696AA0621"),
    // Prevent explicit interface exposure to COM environment, its strongly recommended for your safety.
    ClassInterface(ClassInterfaceType.None),
    ComVisible(true)
    ]
    public class XSplitService : IXSplitServicesPrivateInstance
    {
        #region IXSplitServicesPrivateInstance implementation

        public void CallServiceMethod(
            string serviceName, string methodName,
            IXSplitServicesPrivateStorage pParams, IXSplitServicesPrivateStorage pResults,
            long hEvBreak)
        {
            if (string.Equals(serviceName, "Twitch", StringComparison.OrdinalIgnoreCase))
            {
                // Use generic interface acessor for detect target method
                typeof(Twitch).GetMethod(methodName).Invoke(this, new object[] { pParams, pResults });
            }
        }

        #endregion

    }
}

/*
 * Handles SetWatermarkPosition on a pool thread by deserializing the payload into a
 * WatermarkPosition and handing it to FPSService.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Handler
{
    [Export(typeof(IHandler))]
    class SetWatermarkPositionHandler : BaseHandler
    {
        public override string Command
        {
            get { return "SetWatermarkPosition"; }
        }

        protected override Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            return Task.Run(() =>
            {
                HandleResult result = null;
                var position = JsonHelper.JsonDeserialize<WatermarkPosition>(json);
                // If deserialization yields null, the service is not called.
                if (position == null)
                    return result;

                FPSService.Instance.SetWatermarkPositionAsync(position);
                // Null is returned both after the service call and when deserialization yields
                // null.
                return result;
            });
        }
    }
}

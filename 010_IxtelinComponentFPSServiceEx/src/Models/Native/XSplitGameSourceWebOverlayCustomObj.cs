/*
 * Forwards each overlay frame callback to the FrameCB event, passing the frame object itself. With
 * no subscribers, the frame is ignored.
 */
using System;
using VHMediaCOMLib;

namespace Ixtelin.Component.FPSServiceEx.Models.Native
{
    class XSplitGameSourceWebOverlayCustomObj : IXSplitGameSourceWebOverlayCustom
    {
        public event EventHandler<IXSplitGameSourceWebOverlayFrame> FrameCB;

        public void OnFrame(IXSplitGameSourceWebOverlayFrame frame)
        {
            var handler = FrameCB;
            if (handler != null)
                handler(this, frame);
        }
    }

}

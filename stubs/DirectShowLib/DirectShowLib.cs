// Stand-in for DirectShowLib (Windows DirectShow capture devices), with the members the component
// uses to route a capture card's crossbar. DirectShow is a device layer that this machine does not
// have: no device category lists any device, so the crossbar is never reached.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;

namespace DirectShowLib
{
    public enum PhysicalConnectorType
    {
        Video_Tuner = 1,
        Video_Composite,
        Video_SVideo,
        Video_RGB,
        Video_YRYBY,
        Video_SerialDigital,
        Video_ParallelDigital,
        Video_SCSI,
        Video_AUX,
        Video_1394,
        Video_USB,
        Video_VideoDecoder,
        Video_VideoEncoder,
        Video_SCART,
        Video_Black,
        Audio_Tuner = 0x1000,
    }

    public enum FindDirection
    {
        UpstreamOnly,
        DownstreamOnly,
    }

    public static class FilterCategory
    {
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }

    public interface IBaseFilter
    {
    }

    public interface IGraphBuilder
    {
        int AddFilter(IBaseFilter filter, string name);
    }

    public interface ICaptureGraphBuilder2
    {
        int SetFiltergraph(IGraphBuilder graph);

        int FindInterface(FindDirection direction, Guid? category, IBaseFilter filter, Guid iid, out object found);
    }

    public interface IAMCrossbar
    {
        int get_PinCounts(out int outputPinCount, out int inputPinCount);

        int CanRoute(int outputPinIndex, int inputPinIndex);

        int Route(int outputPinIndex, int inputPinIndex);

        int get_IsRoutedTo(int outputPinIndex, out int inputPinIndex);

        int get_CrossbarPinInfo(bool isInputPin, int pinIndex, out int pinIndexRelated, out PhysicalConnectorType physicalType);
    }

    public class FilterGraph : IGraphBuilder
    {
        public int AddFilter(IBaseFilter filter, string name) => 0;
    }

    public class CaptureGraphBuilder2 : ICaptureGraphBuilder2
    {
        public int SetFiltergraph(IGraphBuilder graph) => 0;

        public int FindInterface(FindDirection direction, Guid? category, IBaseFilter filter, Guid iid, out object found)
        {
            found = null;
            return -1;
        }
    }

    public class DsDevice
    {
        public string DevicePath { get; private set; }

        public IMoniker Mon { get; private set; }

        /// <summary>The devices of a category: none here.</summary>
        public static DsDevice[] GetDevicesOfCat(Guid category) => new DsDevice[0];
    }
}

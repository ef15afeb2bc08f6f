/*
 * Lists the capture object's three events for managed callers; the attribute names the COM source
 * interface and the provider class behind add and remove.
 */
using System.Runtime.InteropServices;

namespace CynoRex
{
    [ComVisible(false)]
    [ComEventInterface(typeof(_IVideoCaptureEvents), typeof(_IVideoCaptureEvents_EventProvider))]
    public interface _IVideoCaptureEvents_Event
    {
        event _IVideoCaptureEvents_FrameReceivedEventHandler FrameReceived;
        event _IVideoCaptureEvents_StateChangedEventHandler StateChanged;
        event _IVideoCaptureEvents_ErrorEventHandler Error;
    }
}

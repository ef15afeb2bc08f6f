/*
 * Managed signature for StateChanged handlers, receiving the capture object and a
 * VideoCaptureStateEnum value.
 */
using System.Runtime.InteropServices;

namespace CynoRex
{
    [ComVisible(false)]
    public delegate void _IVideoCaptureEvents_StateChangedEventHandler(
        [MarshalAs(UnmanagedType.Interface)] CynoRex.VideoCapture vidCap,
        CynoRex.VideoCaptureStateEnum State);
}

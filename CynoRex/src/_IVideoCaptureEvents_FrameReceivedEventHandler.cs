/*
 * Managed signature for FrameReceived handlers; ComVisible false hides the delegate type from COM.
 */
using System.Runtime.InteropServices;

namespace CynoRex
{
    [ComVisible(false)]
    public delegate void _IVideoCaptureEvents_FrameReceivedEventHandler(
        [MarshalAs(UnmanagedType.Interface)] CynoRex.VideoCapture vidCap,
        [MarshalAs(UnmanagedType.Interface)] CynoRex.FrameImage frame);
}

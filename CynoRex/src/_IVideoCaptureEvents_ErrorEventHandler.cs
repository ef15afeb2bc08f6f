/*
 * Managed signature for Error handlers, receiving the capture object and an integer error code.
 */
using System.Runtime.InteropServices;

namespace CynoRex
{
    [ComVisible(false)]
    public delegate void _IVideoCaptureEvents_ErrorEventHandler(
        [MarshalAs(UnmanagedType.Interface)] CynoRex.VideoCapture vidCap,
        int errorCode);
}

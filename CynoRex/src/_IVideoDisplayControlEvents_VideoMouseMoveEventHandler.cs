/*
 * Managed handler signature for VideoMouseMove, which adds an integer keys value after X and Y.
 */
using System.Runtime.InteropServices;

namespace CynoRex
{
    [ComVisible(false)]
    public delegate void _IVideoDisplayControlEvents_VideoMouseMoveEventHandler(
        [MarshalAs(UnmanagedType.Interface)] VideoDisplayControl vidDispControl,
        int X, int Y, int keys);
}

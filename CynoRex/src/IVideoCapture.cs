/*
 * Declares the native capture interface that VideoCaptureClass implements: starting and stopping
 * capture, exchanging configuration as XML strings, refreshing overlays and fetching the current
 * frame.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    /// <summary>
    /// Without an InterfaceType attribute this interface is treated as dual, so early-bound calls
    /// use vtable slots in declaration order. Reordering these members would send calls to the
    /// wrong native method.
    /// </summary>
    [ComImport]
    [Guid("9CA41286-ED2E-456B-9A5C-164717A84DF9")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IVideoCapture
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void StartCapture();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void StopCapture();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        void GetConfigXml(
            [MarshalAs(UnmanagedType.BStr)] out string configXml);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        void SetConfigXml(
            [MarshalAs(UnmanagedType.BStr), In] string configXml);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        void UpdateOverlays();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        void GetCurrentFrame([MarshalAs(UnmanagedType.Interface)] out CynoRex.FrameImage frame);
    }
}

/*
 * Dispatch-only event interface through which the native capture object reports new frames, state
 * changes and error codes, with each call naming the VideoCapture that raised it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    /// <summary>
    /// As an IDispatch interface, its calls arrive through Invoke keyed by DispId, so the DispIds,
    /// not the member order, must match the native source.
    /// </summary>
    [ComImport]
    [Guid("10C557EE-EC68-4330-BF7D-BD990F85ED1E")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface _IVideoCaptureEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1), PreserveSig]
        void FrameReceived(
            [MarshalAs(UnmanagedType.Interface)] CynoRex.VideoCapture vidCap,
            [MarshalAs(UnmanagedType.Interface)] CynoRex.FrameImage frame);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2), PreserveSig]
        void StateChanged(
            [MarshalAs(UnmanagedType.Interface)] CynoRex.VideoCapture vidCap,
            CynoRex.VideoCaptureStateEnum State);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3), PreserveSig]
        void Error(
            [MarshalAs(UnmanagedType.Interface)] CynoRex.VideoCapture vidCap,
            int errorCode);
    }
}

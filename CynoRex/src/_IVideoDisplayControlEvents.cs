/*
 * Dispatch-only event interface through which the display control reports mouse down, up and move
 * over the video. Each call passes the control and the X and Y coordinates, and move adds an
 * integer keys value.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [Guid("8F897058-F736-4F4C-A2A3-687F9F4D1965")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    public interface _IVideoDisplayControlEvents
    {
        /// <summary>
        /// PreserveSig keeps these signatures as declared, with no conversion of HRESULTs into
        /// exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1), PreserveSig]
        void VideoMouseDown(
            [MarshalAs(UnmanagedType.Interface)] VideoDisplayControl vidDispControl,
            int X, int Y);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2), PreserveSig]
        void VideoMouseUp(
            [MarshalAs(UnmanagedType.Interface)] VideoDisplayControl vidDispControl,
            int X, int Y);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3), PreserveSig]
        void VideoMouseMove(
            [MarshalAs(UnmanagedType.Interface)] VideoDisplayControl vidDispControl,
            int X, int Y, int keys);
    }
}

/*
 * Declares the display control's interface: a settable VideoCapture source, a ShowMotionZones
 * flag, a read-only overlay collection and UpdateOverlays.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [Guid("32FBD980-57C3-416B-810C-E8A8FAF3B248")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IVideoDisplayControl
    {
        /// <summary>
        /// Each property accessor takes its own vtable slot, so the properties and their accessors
        /// must keep the native order.
        /// </summary>
        [DispId(1)]
        VideoCapture VideoCaptureSource
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }
        [DispId(2)]
        bool ShowMotionZones
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
        /// <summary>
        /// Overlays has no setter, so callers change the collection through the returned object
        /// rather than replacing it.
        /// </summary>
        [DispId(3)]
        OverlayCollection Overlays
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void UpdateOverlays();
    }
}

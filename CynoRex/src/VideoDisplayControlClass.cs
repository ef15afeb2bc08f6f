/*
 * Creatable COM wrapper for the video display control, flagged as a control in its type
 * information. Its properties bind a VideoCapture source, toggle motion-zone display and expose
 * the overlay collection. Mouse down, up and move on the video arrive as managed events through
 * _IVideoDisplayControlEvents.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("CynoRex._IVideoDisplayControlEvents\0\0")]
    [Guid("36C6D1BE-DF51-4A4D-B1F0-2D8422FAB6A7")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    public class VideoDisplayControlClass : IVideoDisplayControl, VideoDisplayControl, _IVideoDisplayControlEvents_Event
    {
        /// <summary>
        /// Setting VideoCaptureSource passes the capture object as an interface pointer, and the
        /// getter wraps the pointer that native code returns.
        /// </summary>
        [DispId(1)]
        public extern virtual VideoCapture VideoCaptureSource
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.Interface)]
            set;
        }

        [DispId(2)]
        public extern virtual bool ShowMotionZones
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(3)]
        public extern virtual OverlayCollection Overlays
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public extern virtual void UpdateOverlays();

        /// <summary>
        /// Adding and removing handlers is implemented by the runtime against the native event
        /// source named in ComSourceInterfaces.
        /// </summary>
        public virtual extern event _IVideoDisplayControlEvents_VideoMouseDownEventHandler VideoMouseDown;

        public virtual extern event _IVideoDisplayControlEvents_VideoMouseUpEventHandler VideoMouseUp;

        public virtual extern event _IVideoDisplayControlEvents_VideoMouseMoveEventHandler VideoMouseMove;
    }
}

/*
 * Creatable COM wrapper for video capture. Constructing it activates the native object, its extern
 * methods forward start, stop, configuration, overlay and frame calls, and three events surface
 * notifications from the _IVideoCaptureEvents source interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    /// <summary>
    /// The ComSourceInterfaces string below is a null-separated list of source interface names
    /// ending in a double null; here it names one interface.
    /// </summary>
    [ComImport]
    [ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("CynoRex._IVideoCaptureEvents\0\0")]
    [Guid("921C1241-1FA6-4928-B3C0-3DF9232349F9")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class VideoCaptureClass : IVideoCapture, VideoCapture, _IVideoCaptureEvents_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public extern virtual void StartCapture();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public extern virtual void StopCapture();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        public extern virtual void GetConfigXml(
            [MarshalAs(UnmanagedType.BStr)] out string configXml);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public extern virtual void SetConfigXml(
            [MarshalAs(UnmanagedType.BStr), In] string configXml);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public extern virtual void UpdateOverlays();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        public extern virtual void GetCurrentFrame(
            [MarshalAs(UnmanagedType.Interface)] out FrameImage frame);

        /// <summary>
        /// Adding or removing a handler is carried out by the runtime against the native object's
        /// event source, with no managed backing field.
        /// </summary>
        public virtual extern event _IVideoCaptureEvents_FrameReceivedEventHandler FrameReceived;

        public virtual extern event _IVideoCaptureEvents_StateChangedEventHandler StateChanged;

        public virtual extern event _IVideoCaptureEvents_ErrorEventHandler Error;
    }
}

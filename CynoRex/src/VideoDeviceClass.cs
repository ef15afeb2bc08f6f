/*
 * Creatable COM wrapper for a video device. Constructing it activates the native object, and its
 * extern methods exchange XML configuration, call ShowProperties and obtain another VideoDevice
 * through MakeCopy.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("2989DBF3-E379-478E-8E20-7C5EA35163E6")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class VideoDeviceClass : IVideoDevice, VideoDevice
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public extern virtual void GetConfigXml(
            [MarshalAs(UnmanagedType.BStr)] out string configXml);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public extern virtual void SetConfigXml(
            [MarshalAs(UnmanagedType.BStr), In] string configXml);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public extern virtual void ShowProperties();

        /// <summary>
        /// MakeCopy returns its result through an out interface pointer that the runtime wraps; a
        /// null native pointer becomes null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        public extern virtual void MakeCopy(
            [MarshalAs(UnmanagedType.Interface)] out VideoDevice copy);
    }
}

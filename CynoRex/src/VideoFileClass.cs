/*
 * Creatable COM wrapper for a video file whose settings are read and written as XML strings.
 * Constructing it activates the native object by Guid.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("2163EDF7-77E3-4A3A-9226-ED6B73906233")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class VideoFileClass : IVideoFile, VideoFile
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public extern virtual void GetConfigXml(
            [MarshalAs(UnmanagedType.BStr)] out string configXml);

        /// <summary>
        /// The In string goes one way, into native code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public extern virtual void SetConfigXml(
            [MarshalAs(UnmanagedType.BStr), In] string configXml);
    }
}

/*
 * Creatable COM wrapper for an output video file whose settings are read and written as XML
 * strings. Constructing it activates the native object by its Guid.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("72480A5A-EBA2-41C3-8104-F6D369F4036F")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class OutputVideoFileClass : IOutputVideoFile, OutputVideoFile
    {
        /// <summary>
        /// The out string is a native BSTR converted by the marshaler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public extern virtual void GetConfigXml(
            [MarshalAs(UnmanagedType.BStr)] out string configXml);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public extern virtual void SetConfigXml(
            [MarshalAs(UnmanagedType.BStr), In] string configXml);
    }
}

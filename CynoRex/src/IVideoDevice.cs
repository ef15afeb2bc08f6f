/*
 * Declares the native video device interface: XML configuration in and out, a ShowProperties call,
 * and MakeCopy, which returns a VideoDevice through an out interface pointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [Guid("8A40EA7D-692C-40EE-9258-6436D1724739")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IVideoDevice
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void GetConfigXml(
            [MarshalAs(UnmanagedType.BStr)] out string configXml);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void SetConfigXml(
            [MarshalAs(UnmanagedType.BStr), In] string configXml);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void ShowProperties();
        /// <summary>
        /// The returned pointer is wrapped by the runtime for managed use, and a null native
        /// pointer arrives as a null reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void MakeCopy(
            [MarshalAs(UnmanagedType.Interface)] out VideoDevice copy);
    }
}

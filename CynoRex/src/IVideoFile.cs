/*
 * Declares a native video file interface whose two members read and write its configuration as an
 * XML string marshaled as a BSTR.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [Guid("70AF59AC-483A-4935-B493-833D39869646")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IVideoFile
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void GetConfigXml(
            [MarshalAs(UnmanagedType.BStr)] out string configXml);
        /// <summary>
        /// In marks the string as flowing only into native code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void SetConfigXml(
            [MarshalAs(UnmanagedType.BStr), In] string configXml);
    }
}

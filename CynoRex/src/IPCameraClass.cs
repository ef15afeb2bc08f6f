/*
 * Wraps a creatable native COM object: constructing it activates the object through its Guid, and
 * each extern member forwards the call to native code.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9EC20369-0FDC-431C-858B-8EFAA2D889F4")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class IPCameraClass : IIPCamera, IPCamera
    {
        /// <summary>
        /// configXml arrives as a BSTR that the marshaler turns into a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public extern virtual void GetConfigXml([MarshalAs(UnmanagedType.BStr)] out string configXml);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public extern virtual void SetConfigXml([In, MarshalAs(UnmanagedType.BStr)] string configXml);
    }
}

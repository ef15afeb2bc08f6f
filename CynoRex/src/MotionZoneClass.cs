/*
 * Creatable COM wrapper for a motion zone: constructing it activates the native object by Guid,
 * and its extern methods read and write the zone's settings as an XML string.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("F1F1FD36-F01B-440E-8149-47DDDFBB614C")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class MotionZoneClass : IMotionZone, MotionZone
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public extern virtual void GetConfigXml(
            [MarshalAs(UnmanagedType.BStr)] out string configXml);

        /// <summary>
        /// In keeps the string one-way, into native code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public extern virtual void SetConfigXml(
            [MarshalAs(UnmanagedType.BStr), In] string configXml);
    }
}

/*
 * Creatable COM wrapper for capture utilities that passes a trace file name and a developer
 * license key to the native object as BSTR strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0653A7C2-9541-43DD-840B-1C6D7A66A40D")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class VideoCaptureUtilsClass : IVideoCaptureUtils, VideoCaptureUtils
    {
        /// <summary>
        /// Both methods forward the string with no managed checks.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public extern virtual void SetTraceFile(
            [MarshalAs(UnmanagedType.BStr)] string traceFileName);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public extern virtual void SetDeveloperLicenseKey(
            [MarshalAs(UnmanagedType.BStr)] string licenseKey);
    }
}

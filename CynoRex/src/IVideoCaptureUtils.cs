/*
 * Declares native helper calls that take a trace file name and a developer license key, each
 * passed as a BSTR.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [Guid("CBC37783-5C75-475B-8611-93C9CA7BD3EC")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IVideoCaptureUtils
    {
        /// <summary>
        /// Member order fixes the vtable slots, so it must match the native interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void SetTraceFile([MarshalAs(UnmanagedType.BStr)] string traceFileName);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void SetDeveloperLicenseKey(
            [MarshalAs(UnmanagedType.BStr)] string licenseKey);
    }
}

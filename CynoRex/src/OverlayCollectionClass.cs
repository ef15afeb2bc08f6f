/*
 * Creatable COM wrapper for a native overlay collection. Adding, removing by object or by index,
 * and clearing each forward directly to the native object.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("9479C137-135E-467D-9360-471E37E25D0E")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class OverlayCollectionClass : IOverlayCollection, OverlayCollection
    {
        /// <summary>
        /// The overlay is typed as object and passed as an IUnknown pointer, so no overlay type is
        /// checked in managed code before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public extern virtual void Add(
            [MarshalAs(UnmanagedType.IUnknown)] object overlay);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public extern virtual void Remove(
            [MarshalAs(UnmanagedType.IUnknown)] object overlay);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public extern virtual void RemoveAt(int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public extern virtual void Clear();
    }
}

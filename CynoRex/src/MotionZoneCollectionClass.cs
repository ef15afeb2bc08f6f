/*
 * Creatable COM wrapper for a native collection of MotionZone objects. Its extern methods add,
 * remove by reference or by index, and clear, each forwarding straight to the native object.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("23B5181A-9C39-462A-AF40-034A4532A287")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class MotionZoneCollectionClass : IMotionZoneCollection, MotionZoneCollection
    {
        /// <summary>
        /// Zones cross as typed MotionZone interface pointers, so only MotionZone references
        /// compile here, unlike the overlay collection's IUnknown parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public extern virtual void Add(
            [MarshalAs(UnmanagedType.Interface)] MotionZone zone);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public extern virtual void Remove(
            [MarshalAs(UnmanagedType.Interface)] MotionZone zone);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public extern virtual void RemoveAt(int index);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public extern virtual void Clear();
    }
}

using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [Guid("32FBD980-57C3-416B-810C-E8A8FAF3B248")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IVideoDisplayControl
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void UpdateOverlays();
    }
}

/*
 * Creatable COM wrapper for an image overlay whose SetImageBufferRGBA call passes a pixel buffer,
 * together with its width, height and stride, to native code.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("88F1B1E3-CBE5-4FD5-BF16-FEAA4ABB6082")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class ImageOverlayClass : IImageOverlay, ImageOverlay
    {
        /// <summary>
        /// The managed Array crosses as a SAFEARRAY declared with VARIANT elements.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public extern virtual void SetImageBufferRGBA(
            [In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] Array buffer,
            int Width, int Height, int Stride);
    }
}

/*
 * Pixel formats numbered from 0, with PIXFMT_NONE as 0.
 */
namespace CynoRex
{
    public enum PixelFormatEnum
    {
        PIXFMT_NONE,
        PIXFMT_GRAYSCALE,
        PIXFMT_RGB24,
        PIXFMT_RGBA,
        PIXFMT_YUV420,
    }
}

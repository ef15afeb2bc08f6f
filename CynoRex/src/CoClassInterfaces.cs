/*
 * Declares the coclass interfaces through which callers create and use each COM object. Each is a
 * [ComImport] interface marked [CoClass], so C# lets `new CodecFFV1()` and the like create the
 * named class and return it as the interface. None adds members of its own; each only inherits the
 * interface it wraps. Two of them also inherit an _Event interface, so handlers can be attached to
 * the created object.
 */
using System.Runtime.InteropServices;

namespace CynoRex
{
    // The coclass interfaces: each carries its I-interface's Guid and names the class that `new` creates.
    [ComImport, Guid("15DDD9EB-2A3A-49DF-BA64-90BB2D74BCD7"), CoClass(typeof(CodecFFV1Class))]
    public interface CodecFFV1 : ICodecFFV1
    {
    }

    [ComImport, Guid("9EAB5018-D435-468A-8A93-165BEDE9AC54"), CoClass(typeof(CodecMPEG2Class))]
    public interface CodecMPEG2 : ICodecMPEG2
    {
    }

    [ComImport, Guid("1E855C99-D73C-4EA1-82B1-CC2812B65DD2"), CoClass(typeof(CodecMPEG4Class))]
    public interface CodecMPEG4 : ICodecMPEG4
    {
    }

    [ComImport, Guid("BDB5CFCC-22A5-4296-9D02-85485BEB39E0"), CoClass(typeof(FrameImageClass))]
    public interface FrameImage : IFrameImage
    {
    }

    [ComImport, Guid("890B4A72-9A2E-4113-9642-50D1383465CC"), CoClass(typeof(IPCameraClass))]
    public interface IPCamera : IIPCamera
    {
    }

    [ComImport, Guid("39A5483D-152C-4628-80D6-28DC92F97751"), CoClass(typeof(ImageOverlayClass))]
    public interface ImageOverlay : IImageOverlay
    {
    }

    [ComImport, Guid("96DD6AF2-3802-43BF-A159-09BBA412FAFE"), CoClass(typeof(MotionZoneClass))]
    public interface MotionZone : IMotionZone
    {
    }

    [ComImport, Guid("0970CF50-678B-4E7F-A686-25F32D433072"), CoClass(typeof(MotionZoneCollectionClass))]
    public interface MotionZoneCollection : IMotionZoneCollection
    {
    }

    [ComImport, Guid("6804FF4B-913B-4B82-A761-5CCAF6650205"), CoClass(typeof(OutputVideoFileClass))]
    public interface OutputVideoFile : IOutputVideoFile
    {
    }

    [ComImport, Guid("95817658-0CDA-4B86-AC88-54591E232068"), CoClass(typeof(OverlayCollectionClass))]
    public interface OverlayCollection : IOverlayCollection
    {
    }

    /// <summary>
    /// Also inherits _IVideoCaptureEvents_Event, which puts FrameReceived, StateChanged and Error
    /// on a VideoCapture variable. The [ComEventInterface] on that interface names the provider
    /// that carries out add and remove.
    /// </summary>
    [ComImport, Guid("9CA41286-ED2E-456B-9A5C-164717A84DF9"), CoClass(typeof(VideoCaptureClass))]
    public interface VideoCapture : IVideoCapture, _IVideoCaptureEvents_Event
    {
    }

    [ComImport, Guid("CBC37783-5C75-475B-8611-93C9CA7BD3EC"), CoClass(typeof(VideoCaptureUtilsClass))]
    public interface VideoCaptureUtils : IVideoCaptureUtils
    {
    }

    [ComImport, Guid("8A40EA7D-692C-40EE-9258-6436D1724739"), CoClass(typeof(VideoDeviceClass))]
    public interface VideoDevice : IVideoDevice
    {
    }

    /// <summary>
    /// Likewise inherits the display's _Event interface, so its three mouse events can be reached
    /// from a VideoDisplayControl variable.
    /// </summary>
    [ComImport, Guid("32FBD980-57C3-416B-810C-E8A8FAF3B248"), CoClass(typeof(VideoDisplayControlClass))]
    public interface VideoDisplayControl : IVideoDisplayControl, _IVideoDisplayControlEvents_Event
    {
    }

    [ComImport, Guid("70AF59AC-483A-4935-B493-833D39869646"), CoClass(typeof(VideoFileClass))]
    public interface VideoFile : IVideoFile
    {
    }
}

// A caller's use of the library: capture, events, an overlay through a display object, a frame saved as PNG.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using CynoRex;
using CynoRex.Stubs;

class Program
{
    /// <summary>
    /// Returns 2 unless given exactly a licence key and an output path, and returns 0 after saving
    /// a frame.
    /// </summary>
    static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: Example.exe LICENCE-KEY FRAME.png");
            return 2;
        }
        var utils = new VideoCaptureUtils();
        // The trace file sits beside the output, so frame.png gives frame.trace.txt. It is set
        // before the licence call so that call is traced as well.
        utils.SetTraceFile(Path.ChangeExtension(args[1], ".trace.txt"));
        try
        {
            // A refused key is reported and the run goes on; the format prints ErrorCode as eight
            // hex digits.
            utils.SetDeveloperLicenseKey(args[0]);
        }
        catch (COMException e)
        {
            Console.WriteLine($"licence key refused (0x{e.ErrorCode:X8}); running as an evaluation copy");
        }

        var capture = new VideoCapture();
        capture.SetConfigXml("<VideoCapture><Device index=\"0\"/></VideoCapture>");
        // Mono does not create the event provider that [ComEventInterface] names, as .NET Framework
        // does for `capture.StateChanged += ...`; the stand-in in stubs/ takes that step.
        var events = ComEvents.Of<_IVideoCaptureEvents_Event>(capture);
        var frames = 0;
        events.StateChanged += (sender, state) => Console.WriteLine($"state changed: {state}");
        // The handler counts with Interlocked and the loop reads with Volatile.Read, so the count
        // stays right if frames are raised on a thread other than Main's.
        events.FrameReceived += (sender, frame) => Interlocked.Increment(ref frames);
        capture.StartCapture();
        // Polls every 20 ms until at least five frames have arrived.
        while (Volatile.Read(ref frames) < 5)
            Thread.Sleep(20);

        // 96 x 48 pixels at 4 bytes each makes 18432 bytes. Every pixel gets R 255, G 200, B 0, A
        // 180, and the stride of 384 leaves no padding between rows.
        var rgba = new byte[96 * 48 * 4];
        for (var i = 0; i < rgba.Length; i += 4)
        {
            rgba[i] = 255; rgba[i + 1] = 200; rgba[i + 2] = 0; rgba[i + 3] = 180;
        }
        var overlay = new ImageOverlay();
        overlay.SetImageBufferRGBA(rgba, 96, 48, 96 * 4);
        var display = new VideoDisplayControl();
        // The overlay reaches the capture's frames through the display: set the source, add the
        // overlay, then call UpdateOverlays.
        display.VideoCaptureSource = capture;
        display.Overlays.Add(overlay);
        display.UpdateOverlays();

        capture.GetCurrentFrame(out var current);
        // The bitmap handle comes back as a number and is wrapped in an IntPtr for FromHbitmap;
        // the Bitmap is disposed once it is saved.
        current.GetHBitmap(out var handle);
        using (var bitmap = Image.FromHbitmap(new IntPtr(handle)))
            bitmap.Save(args[1], ImageFormat.Png);
        capture.StopCapture();
        ((IDisposable)events).Dispose();
        Console.WriteLine($"received {frames} frames; saved {args[1]}");
        return 0;
    }
}

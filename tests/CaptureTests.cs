/*
 * Tests capture, overlays and display properties on live VideoCapture objects, fetching frames
 * through CurrentFrame, which retries until a frame is ready.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using CynoRex;
using Xunit;

public class CaptureTests
{
    /// <summary>
    /// Retries every 20 ms while GetCurrentFrame or GetHBitmap throws COMException. Once waited
    /// reaches 3000 the filter no longer matches and the exception escapes, so at most 151 attempts
    /// run.
    /// </summary>
    internal static Bitmap CurrentFrame(VideoCapture capture)
    {
        for (var waited = 0; ; waited += 20)
        {
            try
            {
                capture.GetCurrentFrame(out var frame);
                frame.GetHBitmap(out var handle);
                return Image.FromHbitmap(new IntPtr(handle));
            }
            catch (COMException) when (waited < 3000)
            {
                Thread.Sleep(20);
            }
        }
    }

    [Fact]
    public void CaptureGivesFramesUntilStopped()
    {
        var capture = new VideoCapture();
        // Starting before SetConfigXml throws, and so does a second start while capture is
        // running.
        Assert.Throws<COMException>(() => capture.StartCapture());
        capture.SetConfigXml("<capture device=\"0\"/>");
        capture.StartCapture();
        Assert.Throws<COMException>(() => capture.StartCapture());
        using (var frame = CurrentFrame(capture))
            Assert.Equal(new Size(320, 240), frame.Size);
        // After StopCapture a frame is still returned but no longer changes: the pixel read 100 ms
        // later is the same.
        capture.StopCapture();
        var stopped = CurrentFrame(capture).GetPixel(0, 0);
        Thread.Sleep(100);
        Assert.Equal(stopped, CurrentFrame(capture).GetPixel(0, 0));
    }

    [Fact]
    public void OverlayOnTheDisplayShowsOnTheCaptureFrames()
    {
        var capture = new VideoCapture();
        capture.SetConfigXml("<capture/>");
        capture.StartCapture();
        var display = new VideoDisplayControl();
        display.VideoCaptureSource = capture;
        var overlay = new ImageOverlay();
        // The test i % 16 < 12 fills bytes 0 to 11 of each row, which are pixels 0 to 2, and
        // leaves bytes 12 to 15 as zero padding.
        var pixels = new byte[2 * 16];   // 3 x 2 pixels, rows 16 bytes apart
        for (var i = 0; i < pixels.Length; i += 4)
            if (i % 16 < 12)
            {
                pixels[i] = 200; pixels[i + 1] = 10; pixels[i + 2] = 30; pixels[i + 3] = 255;
            }
        // A stride of 11 is less than the 12 bytes of a 3-pixel row, and a height of 3 needs more
        // than the 32 bytes given.
        Assert.Throws<ArgumentException>(() => overlay.SetImageBufferRGBA(pixels, 3, 2, 11));
        Assert.Throws<ArgumentException>(() => overlay.SetImageBufferRGBA(pixels, 3, 3, 16));
        overlay.SetImageBufferRGBA(pixels, 3, 2, 16);
        display.Overlays.Add(overlay);
        // Waits for a first frame before calling UpdateOverlays.
        CurrentFrame(capture);
        display.UpdateOverlays();
        // The RGBA bytes 200, 10, 30, 255 read back as ARGB 255, 200, 10, 30. Pixel (2,1) is the
        // overlay's last pixel, and (3,0) lies just past its right edge.
        Assert.Equal(Color.FromArgb(255, 200, 10, 30), CurrentFrame(capture).GetPixel(0, 0));
        Thread.Sleep(100);
        Assert.Equal(Color.FromArgb(255, 200, 10, 30), CurrentFrame(capture).GetPixel(2, 1));
        Assert.NotEqual(Color.FromArgb(255, 200, 10, 30), CurrentFrame(capture).GetPixel(3, 0));
        capture.StopCapture();
    }

    [Fact]
    public void DisplayPropertiesReadBackWhatWasSet()
    {
        var display = new VideoDisplayControl();
        var capture = new VideoCapture();
        display.VideoCaptureSource = capture;
        display.ShowMotionZones = true;
        Assert.Same(capture, display.VideoCaptureSource);
        Assert.True(display.ShowMotionZones);
        // Overlays returns the same collection object on every read.
        Assert.Same(display.Overlays, display.Overlays);
        display.VideoCaptureSource = null;
        display.ShowMotionZones = false;
        Assert.Null(display.VideoCaptureSource);
        Assert.False(display.ShowMotionZones);
    }
}

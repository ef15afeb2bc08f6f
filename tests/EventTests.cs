/*
 * Tests event delivery through the providers that ComEvents.Of creates. It covers the capture's
 * state, frame and error events, the display's mouse events with their arguments, and how add,
 * remove and Dispose change which handlers run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using CynoRex;
using CynoRex.Stubs;
using Xunit;

public class EventTests
{
    // The stand-in's display has no window: this plays its mouse (0 down, 1 up, 2 move).
    [DllImport("ole32")]
    static extern int PlayMouse([MarshalAs(UnmanagedType.IUnknown)] object display, int mouseEvent, int x, int y, int keys);

    [Fact]
    public void CaptureRaisesStateFrameAndErrorEvents()
    {
        var capture = new VideoCapture();
        var events = ComEvents.Of<_IVideoCaptureEvents_Event>(capture);
        var states = new List<VideoCaptureStateEnum>();
        var errors = new List<int>();
        var sizes = new List<Size>();
        events.StateChanged += (sender, state) => states.Add(state);
        events.Error += (sender, error) => errors.Add(error);
        // The handler locks the size list, which guards against frames being raised on another
        // thread.
        events.FrameReceived += (sender, frame) =>
        {
            frame.GetHBitmap(out var handle);
            lock (sizes) sizes.Add(Image.FromHbitmap(new IntPtr(handle)).Size);
        };

        // The failed start raises Error exactly once with this code and adds no state change, as
        // the later state list shows.
        Assert.Throws<COMException>(() => capture.StartCapture());
        Assert.Equal(new[] { unchecked((int)0x80004005) }, errors);
        capture.SetConfigXml("<capture/>");
        capture.StartCapture();
        // Waits up to about 3 s for two frames.
        for (var waited = 0; waited < 3000 && sizes.Count < 2; waited += 20)
            Thread.Sleep(20);
        capture.StopCapture();

        // A run gives exactly these four states, in this order.
        Assert.Equal(new[] { VideoCaptureStateEnum.VCS_Starting, VideoCaptureStateEnum.VCS_Started,
            VideoCaptureStateEnum.VCS_Stopping, VideoCaptureStateEnum.VCS_Stopped }, states.ToArray());
        Assert.True(sizes.Count >= 2);
        Assert.All(sizes, size => Assert.Equal(new Size(320, 240), size));
        ((IDisposable)events).Dispose();
    }

    [Fact]
    public void MouseEventsReachHandlersWithTheirArguments()
    {
        var display = new VideoDisplayControl();
        var events = ComEvents.Of<_IVideoDisplayControlEvents_Event>(display);
        var seen = new List<string>();
        events.VideoMouseDown += (sender, x, y) => seen.Add($"down {x},{y} {sender != null}");
        events.VideoMouseUp += (sender, x, y) => seen.Add($"up {x},{y}");
        events.VideoMouseMove += (sender, x, y, keys) => seen.Add($"move {x},{y},{keys}");

        // Event numbers 0, 2 and 1 play a down, a move with keys 1, and an up; the assertion shows
        // the handlers run in that order.
        PlayMouse(display, 0, 10, 20, 0);
        PlayMouse(display, 2, 11, 21, 1);
        PlayMouse(display, 1, 12, 22, 0);

        Assert.Equal(new[] { "down 10,20 True", "move 11,21,1", "up 12,22" }, seen);
    }

    [Fact]
    public void ProviderAdvisesOneSinkPerHandlerAndUnadvisesOnRemoveAndDispose()
    {
        var display = new VideoDisplayControl();
        var events = ComEvents.Of<_IVideoDisplayControlEvents_Event>(display);
        var seen = new List<string>();
        _IVideoDisplayControlEvents_VideoMouseDownEventHandler first = (s, x, y) => seen.Add("first");
        _IVideoDisplayControlEvents_VideoMouseDownEventHandler second = (s, x, y) => seen.Add("second");
        Action click = () => { seen.Clear(); PlayMouse(display, 0, 1, 1, 0); };

        // Removing a handler that was never added changes nothing.
        events.VideoMouseUp -= (s, x, y) => seen.Add("never added");
        events.VideoMouseDown += first;
        // Adding the same handler twice makes it run twice per click, once for each sink.
        events.VideoMouseDown += first;
        events.VideoMouseDown += second;
        click();
        Assert.Equal(new[] { "first", "first", "second" }, seen);

        // Each remove takes away one registration, so first still has one left and second has
        // none.
        events.VideoMouseDown -= first;
        events.VideoMouseDown -= second;
        click();
        Assert.Equal(new[] { "first" }, seen);

        // second is no longer present, so removing it again does nothing.
        events.VideoMouseDown -= first;
        events.VideoMouseDown -= second;
        click();
        Assert.Empty(seen);

        events.VideoMouseDown += second;
        // A click plays only a mouse-down, so the move handler does not run.
        events.VideoMouseMove += (s, x, y, keys) => seen.Add("move");
        click();
        Assert.Equal(new[] { "second" }, seen);

        ((IDisposable)events).Dispose();
        // After Dispose neither the down handler nor the move handler runs, yet adding a handler
        // again delivers events once more.
        click();
        PlayMouse(display, 2, 1, 1, 0);
        Assert.Empty(seen);
        events.VideoMouseDown += first;
        click();
        Assert.Equal(new[] { "first" }, seen);
    }
}

/*
 * Tests the configuration XML of each settings object, copying a device, and the trace file kept
 * by VideoCaptureUtils. Parallel runs are turned off for the whole assembly because the trace file
 * records calls on any object, so other tests' calls could add lines to it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using CynoRex;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SettingsTests
{
    [Fact]
    public void EachKindGivesBackTheXmlLastSet()
    {
        var ffv1 = new CodecFFV1(); var mpeg2 = new CodecMPEG2(); var mpeg4 = new CodecMPEG4();
        var device = new VideoDevice(); var file = new VideoFile(); var camera = new IPCamera();
        var output = new OutputVideoFile(); var zone = new MotionZone();
        // Each entry pairs a name with that object's setter and a getter that unwraps the out
        // parameter.
        var kinds = new (string, Action<string>, Func<string>)[]
        {
            ("CodecFFV1", ffv1.SetConfigXml, () => { ffv1.GetConfigXml(out var x); return x; }),
            ("CodecMPEG2", mpeg2.SetConfigXml, () => { mpeg2.GetConfigXml(out var x); return x; }),
            ("CodecMPEG4", mpeg4.SetConfigXml, () => { mpeg4.GetConfigXml(out var x); return x; }),
            ("VideoDevice", device.SetConfigXml, () => { device.GetConfigXml(out var x); return x; }),
            ("VideoFile", file.SetConfigXml, () => { file.GetConfigXml(out var x); return x; }),
            ("IPCamera", camera.SetConfigXml, () => { camera.GetConfigXml(out var x); return x; }),
            ("OutputVideoFile", output.SetConfigXml, () => { output.GetConfigXml(out var x); return x; }),
            ("MotionZone", zone.SetConfigXml, () => { zone.GetConfigXml(out var x); return x; }),
        };
        foreach (var (name, set, get) in kinds)
        {
            // A new object gives back <Name/>. After that, each set replaces the whole string,
            // non-ASCII text included.
            Assert.Equal($"<{name}/>", get());
            set("<settings bitrate=\"800\">Zürich</settings>");
            Assert.Equal("<settings bitrate=\"800\">Zürich</settings>", get());
            set("<settings bitrate=\"1200\"/>");
            Assert.Equal("<settings bitrate=\"1200\"/>", get());
        }
    }

    [Fact]
    public void EmptyXmlIsRejectedAndKeepsTheSettings()
    {
        var codec = new CodecMPEG4();
        codec.SetConfigXml("<mpeg4 gop=\"12\"/>");
        // An empty string throws ArgumentException and leaves the earlier XML in place.
        Assert.Throws<ArgumentException>(() => codec.SetConfigXml(""));
        codec.GetConfigXml(out var xml);
        Assert.Equal("<mpeg4 gop=\"12\"/>", xml);
    }

    [Fact]
    public void MakeCopyGivesAnIndependentDeviceWithTheSameSettings()
    {
        var device = new VideoDevice();
        device.SetConfigXml("<device index=\"0\"/>");
        device.MakeCopy(out var copy);
        // Changing the original after MakeCopy leaves the copy's XML as it was.
        device.SetConfigXml("<device index=\"1\"/>");
        copy.GetConfigXml(out var xml);
        Assert.Equal("<device index=\"0\"/>", xml);
        copy.ShowProperties();
    }

    [Fact]
    public void TraceFileGetsALinePerCallAndNoKeyIsAccepted()
    {
        var path = Path.GetTempFileName();
        var utils = new VideoCaptureUtils();
        try
        {
            utils.SetTraceFile(path);
            // The key is refused with this HRESULT, yet the call is still written to the trace.
            var error = Assert.Throws<COMException>(() => utils.SetDeveloperLicenseKey("ABCD-1234-EFGH-5678"));
            Assert.Equal(unchecked((int)0x80040112), error.ErrorCode);
            new VideoDevice().ShowProperties();
        }
        finally
        {
            // The expected lines contain neither this call nor the VideoFile call after it. Each
            // traced call gives one line, in the form Class.Method.
            utils.SetTraceFile("");
        }
        new VideoFile().SetConfigXml("<file/>");
        Assert.Equal(new[] { "VideoCaptureUtils.SetTraceFile", "VideoCaptureUtils.SetDeveloperLicenseKey", "VideoDevice.ShowProperties" },
            File.ReadAllLines(path));
    }
}

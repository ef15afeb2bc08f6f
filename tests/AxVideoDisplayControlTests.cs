/*
 * Checks the Windows Forms wrapper of the display control while no ActiveX control exists behind
 * it. The multicaster's calls reach the wrapper's events with x, y and keys in the event arguments
 * and the wrapper as sender. A property read or a method call throws InvalidActiveXStateException.
 */
using System.Windows.Forms;
using AxCynoRex;
using Xunit;

public class AxVideoDisplayControlTests
{
    [Fact]
    public void MouseEventsReachHandlersAndCallsWithoutOcxThrow()
    {
        var form = new Form();
        var control = new AxVideoDisplayControl();
        form.Controls.Add(control);
        var seen = new System.Collections.Generic.List<string>();
        control.VideoMouseDown += (s, e) => seen.Add($"down {e.x},{e.y} {s == control}");
        control.VideoMouseUp += (s, e) => seen.Add($"up {e.x},{e.y}");
        control.VideoMouseMove += (s, e) => seen.Add($"move {e.x},{e.y},{e.keys}");

        var multicaster = new AxVideoDisplayControlEventMulticaster(control);
        multicaster.VideoMouseDown(null, 1, 2);
        multicaster.VideoMouseUp(null, 3, 4);
        multicaster.VideoMouseMove(null, 5, 6, 7);

        Assert.Equal(new[] { "down 1,2 True", "up 3,4", "move 5,6,7" }, seen);
        Assert.Throws<AxHost.InvalidActiveXStateException>(() => control.ShowMotionZones);
        Assert.Throws<AxHost.InvalidActiveXStateException>(() => control.UpdateOverlays());
    }
}

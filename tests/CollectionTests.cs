/*
 * Checks that both collections throw ArgumentException when asked to remove an item they no longer
 * hold or a position out of range.
 */
using System;
using CynoRex;
using Xunit;

public class CollectionTests
{
    [Fact]
    public void MotionZonesAreHeldUntilRemovedByObjectPositionOrClear()
    {
        var zones = new MotionZoneCollection();
        MotionZone first = new MotionZone(), second = new MotionZone(), third = new MotionZone();
        zones.Add(first); zones.Add(second); zones.Add(third);
        // RemoveAt(1) takes out second, so Remove(second) throws. After Remove(first) only third
        // is left, so position 1 is out of range.
        zones.RemoveAt(1);
        Assert.Throws<ArgumentException>(() => zones.Remove(second));
        zones.Remove(first);
        Assert.Throws<ArgumentException>(() => zones.RemoveAt(1));
        zones.Clear();
        Assert.Throws<ArgumentException>(() => zones.Remove(third));
        Assert.Throws<ArgumentException>(() => zones.RemoveAt(0));
    }

    [Fact]
    public void OverlaysAreHeldUntilRemovedByObjectPositionOrClear()
    {
        var overlays = new OverlayCollection();
        ImageOverlay first = new ImageOverlay(), second = new ImageOverlay();
        overlays.Add(first); overlays.Add(second);
        overlays.Remove(second);
        Assert.Throws<ArgumentException>(() => overlays.Remove(second));
        Assert.Throws<ArgumentException>(() => overlays.RemoveAt(-1));
        overlays.RemoveAt(0);
        Assert.Throws<ArgumentException>(() => overlays.Remove(first));
        // An overlay removed earlier can be added again, and Clear then empties the collection.
        overlays.Add(first);
        overlays.Clear();
        Assert.Throws<ArgumentException>(() => overlays.RemoveAt(0));
    }
}

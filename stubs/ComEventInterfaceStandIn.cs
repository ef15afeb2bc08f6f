// Stand-in of the step that the .NET Framework runtime takes for [ComEventInterface] and that
// Mono does not take (there `capture.FrameReceived += h` on a [ComImport] class throws): it reads
// the attribute of the _Event interface, creates the event provider that it names with the COM
// object, and returns that provider as the _Event interface. Tests and the example subscribe
// through it.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CynoRex.Stubs
{
    public static class ComEvents
    {
        public static T Of<T>(object comObject) where T : class
        {
            var attribute = (ComEventInterfaceAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ComEventInterfaceAttribute));
            return (T)Activator.CreateInstance(attribute.EventProvider,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { comObject }, null);
        }
    }
}

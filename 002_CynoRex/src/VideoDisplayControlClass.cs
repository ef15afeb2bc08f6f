using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CynoRex
{
    [ComImport]
    [ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("CynoRex._IVideoDisplayControlEvents\0\0")]
    [Guid("36C6D1BE-DF51-4A4D-B1F0-2D8422FAB6A7")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
    public class VideoDisplayControlClass : IVideoDisplayControl, VideoDisplayControl, _IVideoDisplayControlEvents_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        public extern virtual void UpdateOverlays();
    }
}

/*
 * Lists the display control's three mouse events for managed callers; the attribute names the COM
 * source interface and the provider class that carries out add and remove.
 */
using System.Runtime.InteropServices;

namespace CynoRex
{
    [ComVisible(false)]
    [ComEventInterface(typeof(_IVideoDisplayControlEvents), typeof(_IVideoDisplayControlEvents_EventProvider))]
    public interface _IVideoDisplayControlEvents_Event
    {
        event _IVideoDisplayControlEvents_VideoMouseDownEventHandler VideoMouseDown;
        event _IVideoDisplayControlEvents_VideoMouseUpEventHandler VideoMouseUp;
        event _IVideoDisplayControlEvents_VideoMouseMoveEventHandler VideoMouseMove;
    }
}

/*
 * Routes the display's three explicit mouse events to the provider's add_ and remove_ methods.
 * Finalize unadvises all remaining sinks under a lock on the provider, then releases the
 * connection point and clears both fields.
 */
namespace CynoRex
{
    internal sealed partial class _IVideoDisplayControlEvents_EventProvider
    {
        event _IVideoDisplayControlEvents_VideoMouseDownEventHandler _IVideoDisplayControlEvents_Event.VideoMouseDown
        {
            add { add_VideoMouseDown(value); }
            remove { remove_VideoMouseDown(value); }
        }

        event _IVideoDisplayControlEvents_VideoMouseUpEventHandler _IVideoDisplayControlEvents_Event.VideoMouseUp
        {
            add { add_VideoMouseUp(value); }
            remove { remove_VideoMouseUp(value); }
        }

        event _IVideoDisplayControlEvents_VideoMouseMoveEventHandler _IVideoDisplayControlEvents_Event.VideoMouseMove
        {
            add { add_VideoMouseMove(value); }
            remove { remove_VideoMouseMove(value); }
        }

        /// <summary>
        /// Unadvises every sink still in the list and releases the connection point, leaving the
        /// provider as the last remove leaves it.
        /// </summary>
#pragma warning disable CS0465
        public void Finalize()
#pragma warning restore CS0465
        {
            // The same lock object as any other code locking this provider, so the list is not
            // walked while another holder changes it.
            lock (this)
            {
                // Returns at once when there is no connection point, as after an earlier teardown,
                // since the helper list is then null too.
                if (m_ConnectionPoint == null)
                    return;
                // One Unadvise per helper, each identified by the cookie that helper holds.
                foreach (_IVideoDisplayControlEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                // Releasing and then nulling the connection point, along with the list, makes a
                // second call stop at the null check.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}

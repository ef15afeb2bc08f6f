/*
 * Forwards each explicitly implemented capture event's add and remove to the provider's matching
 * add_ or remove_ method. Finalize tears every subscription down in one step, working on the
 * sink-helper list and the connection point and leaving both null.
 */
namespace CynoRex
{
    internal sealed partial class _IVideoCaptureEvents_EventProvider
    {
        event _IVideoCaptureEvents_FrameReceivedEventHandler _IVideoCaptureEvents_Event.FrameReceived
        {
            add { add_FrameReceived(value); }
            remove { remove_FrameReceived(value); }
        }

        event _IVideoCaptureEvents_StateChangedEventHandler _IVideoCaptureEvents_Event.StateChanged
        {
            add { add_StateChanged(value); }
            remove { remove_StateChanged(value); }
        }

        event _IVideoCaptureEvents_ErrorEventHandler _IVideoCaptureEvents_Event.Error
        {
            add { add_Error(value); }
            remove { remove_Error(value); }
        }

        /// <summary>
        /// Unadvises every sink still in the list and releases the connection point, leaving the
        /// provider as the last remove leaves it.
        /// </summary>
#pragma warning disable CS0465
        public void Finalize()
#pragma warning restore CS0465
        {
            // Locks on the provider so the teardown runs as one step for any other code that takes
            // the same lock.
            lock (this)
            {
                // A null connection point means the teardown has already run or none was ever set,
                // and returning here keeps a repeat call away from the nulled list.
                if (m_ConnectionPoint == null)
                    return;
                // Each sink helper's cookie identifies its own advise on the connection point, so
                // one Unadvise is made per helper.
                foreach (_IVideoCaptureEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                // Setting both fields to null after the release makes the check above return on
                // any later call.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
        }
    }
}

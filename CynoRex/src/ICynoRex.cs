/*
 * Declares the COM interop layer for a native video component. Dual interfaces with
 * GetConfigXml/SetConfigXml pairs read and write settings as whole XML strings. Creatable classes
 * make the native objects, two collections take overlays and motion zones, and a frame interface
 * hands out a bitmap handle. Events reach managed code through connection points: an event
 * provider holds the component's connection-point container and finds the event interface's
 * connection point on the first subscription. It then advises one sink helper per handler, and
 * each sink forwards native callbacks to the one delegate it carries. Removing the last handler
 * releases the connection point and resets the provider, so the next subscription starts over.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CynoRex
{
    /// <summary>
    /// Dual, non-extensible dispatch interface. The Guid must equal the interface id the native
    /// object answers to, and the member order and DispIds must stay in step with the native type
    /// library, since early-bound calls go by slot order and late-bound calls go by DispId.
    /// </summary>
    [ComImport, Guid("15DDD9EB-2A3A-49DF-BA64-90BB2D74BCD7")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ICodecFFV1
    {
        /// <summary>
        /// Returns all current settings as one XML string; the marshaler converts the returned BSTR
        /// into a managed string and frees the native copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        void GetConfigXml([MarshalAs(UnmanagedType.BStr)] out string configXml);

        /// <summary>
        /// Sends a full XML settings string in as a BSTR; [In] means nothing is marshaled back to
        /// the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        void SetConfigXml([In, MarshalAs(UnmanagedType.BStr)] string configXml);
    }

    /// <summary>
    /// Creatable class. Because it is ComImport with a class Guid, `new CodecFFV1Class()` asks COM
    /// to create the native object, and ClassInterface None adds no extra managed class interface.
    /// </summary>
    [ComImport, Guid("1043C529-D1FE-44B4-994B-414DF80C46C5"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class CodecFFV1Class : ICodecFFV1, CodecFFV1
    {
        /// <summary>
        /// Extern and InternalCall, so the runtime supplies the body and forwards the call to the
        /// native object's implementation of this member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        public virtual extern void GetConfigXml([MarshalAs(UnmanagedType.BStr)] out string configXml);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        public virtual extern void SetConfigXml([In, MarshalAs(UnmanagedType.BStr)] string configXml);
    }

    /// <summary>
    /// The same XML get/set pair as the FFV1 interface, under its own interface id.
    /// </summary>
    [ComImport, Guid("9EAB5018-D435-468A-8A93-165BEDE9AC54"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface ICodecMPEG2
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        void GetConfigXml([MarshalAs(UnmanagedType.BStr)] out string configXml);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        void SetConfigXml([In, MarshalAs(UnmanagedType.BStr)] string configXml);
    }

    /// <summary>
    /// The Guid here is the class id used to create the native object, which is distinct from the
    /// ICodecMPEG2 interface id.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), Guid("C8503D41-39A5-4803-AE0F-544AACC9FEC4")]
    public class CodecMPEG2Class : ICodecMPEG2, CodecMPEG2
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        public virtual extern void GetConfigXml([MarshalAs(UnmanagedType.BStr)] out string configXml);

        /// <summary>
        /// Keeps the same DispId as the interface member it implements.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        public virtual extern void SetConfigXml([In, MarshalAs(UnmanagedType.BStr)] string configXml);
    }

    /// <summary>
    /// A third codec interface with the same XML settings pair and its own interface id.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("1E855C99-D73C-4EA1-82B1-CC2812B65DD2")]
    public interface ICodecMPEG4
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        void GetConfigXml([MarshalAs(UnmanagedType.BStr)] out string configXml);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        void SetConfigXml([In, MarshalAs(UnmanagedType.BStr)] string configXml);
    }

    /// <summary>
    /// Declares the same two members as ICodecMPEG4, with matching DispIds, because the class
    /// implements that interface.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("3C61F9EA-88E0-483C-8B3D-A8C1D2AE18C2"), ClassInterface(ClassInterfaceType.None)]
    public class CodecMPEG4Class : ICodecMPEG4, CodecMPEG4
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(1)]
        public virtual extern void GetConfigXml([MarshalAs(UnmanagedType.BStr)] out string configXml);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(2)]
        public virtual extern void SetConfigXml([In, MarshalAs(UnmanagedType.BStr)] string configXml);
    }

    [ComImport, Guid("BDB5CFCC-22A5-4296-9D02-85485BEB39E0"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IFrameImage
    {
        /// <summary>
        /// Hands back the frame's bitmap as a native handle in a 64-bit out value, which is wide
        /// enough for a handle in both 32-bit and 64-bit processes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(8)]
        void GetHBitmap(out long hBitmap);
    }

    [ComImport, Guid("FB28E77B-5F04-4B5A-81A7-AC1266D9A2E0"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class FrameImageClass : IFrameImage, FrameImage
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(8)]
        public virtual extern void GetHBitmap(out long hBitmap);
    }

    /// <summary>
    /// Only the XML get/set pair is declared here. DispIds 4 and 5 must match the native interface,
    /// because calls made through IDispatch find members by these numbers.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("890B4A72-9A2E-4113-9642-50D1383465CC")]
    public interface IIPCamera
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(4)]
        void GetConfigXml([MarshalAs(UnmanagedType.BStr)] out string configXml);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(5)]
        void SetConfigXml([In, MarshalAs(UnmanagedType.BStr)] string configXml);
    }

    [ComImport, Guid("39A5483D-152C-4628-80D6-28DC92F97751"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IImageOverlay
    {
        /// <summary>
        /// The Array is marshaled as a SAFEARRAY. Stride is the byte distance between the starts of
        /// two rows: for example, a 100-pixel row at 4 bytes per pixel gives a stride of at least
        /// 400.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(3)]
        void SetImageBufferRGBA([In, MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] Array buffer, int Width, int Height, int Stride);
    }

    [ComImport, Guid("96DD6AF2-3802-43BF-A159-09BBA412FAFE"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IMotionZone
    {
        /// <summary>
        /// Reads or writes one zone's settings as XML, in the same way as the codec interfaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(6)]
        void GetConfigXml([MarshalAs(UnmanagedType.BStr)] out string configXml);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(7)]
        void SetConfigXml([In, MarshalAs(UnmanagedType.BStr)] string configXml);
    }

    [ComImport, Guid("0970CF50-678B-4E7F-A686-25F32D433072"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IMotionZoneCollection
    {
        /// <summary>
        /// Passes the zone's interface pointer to the native collection (MarshalAs Interface), not
        /// a managed copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(3)]
        void Add([MarshalAs(UnmanagedType.Interface)] MotionZone zone);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(4)]
        void Remove([MarshalAs(UnmanagedType.Interface)] MotionZone zone);

        /// <summary>
        /// Removes by position instead of by object reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(5)]
        void RemoveAt(int index);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(6)]
        void Clear();
    }

    [ComImport, Guid("6804FF4B-913B-4B82-A761-5CCAF6650205"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
    public interface IOutputVideoFile
    {
        /// <summary>
        /// XML get/set pair for the output file's settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(3)]
        void GetConfigXml([MarshalAs(UnmanagedType.BStr)] out string configXml);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(4)]
        void SetConfigXml([In, MarshalAs(UnmanagedType.BStr)] string configXml);
    }

    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable), Guid("95817658-0CDA-4B86-AC88-54591E232068")]
    public interface IOverlayCollection
    {
        /// <summary>
        /// Overlays are passed as plain IUnknown pointers, so this declaration puts no type limit
        /// on the object handed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(3)]
        void Add([MarshalAs(UnmanagedType.IUnknown)] object overlay);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(4)]
        void Remove([MarshalAs(UnmanagedType.IUnknown)] object overlay);

        /// <summary>
        /// Removes by position; Clear empties the whole collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(5)]
        void RemoveAt(int index);

        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(6)]
        void Clear();
    }

    /// <summary>
    /// Hidden sink that COM calls back on the display control's event interface. Each instance the
    /// provider creates carries exactly one handler plus the cookie returned by Advise.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IVideoDisplayControlEvents_SinkHelper : _IVideoDisplayControlEvents
    {
        /// <summary>
        /// These fields are public so the provider can set them after construction. Only the field
        /// for the subscribed event is non-null, so the other two callbacks do nothing on this
        /// sink.
        /// </summary>
        public _IVideoDisplayControlEvents_VideoMouseDownEventHandler m_VideoMouseDownDelegate;
        public _IVideoDisplayControlEvents_VideoMouseUpEventHandler m_VideoMouseUpDelegate;
        public _IVideoDisplayControlEvents_VideoMouseMoveEventHandler m_VideoMouseMoveDelegate;
        /// <summary>
        /// Cookie from IConnectionPoint.Advise; Unadvise needs it to end this particular
        /// connection.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Called by the native control. Forwards x and y unchanged to the handler, and returns
        /// quietly when this sink was advised for a different event.
        /// </summary>
        public void VideoMouseDown(VideoDisplayControl sender, int x, int y)
        {
            if (m_VideoMouseDownDelegate != null)
            {
                m_VideoMouseDownDelegate.Invoke(sender, x, y);
                return;
            }
        }

        public void VideoMouseUp(VideoDisplayControl sender, int x, int y)
        {
            if (m_VideoMouseUpDelegate != null)
            {
                m_VideoMouseUpDelegate.Invoke(sender, x, y);
                return;
            }
        }

        /// <summary>
        /// Unlike down and up, the move callback also carries the keys value, which is passed
        /// through as received.
        /// </summary>
        public void VideoMouseMove(VideoDisplayControl sender, int x, int y, int keys)
        {
            if (m_VideoMouseMoveDelegate != null)
            {
                m_VideoMouseMoveDelegate.Invoke(sender, x, y, keys);
                return;
            }
        }

        /// <summary>
        /// Internal, so only this assembly creates sinks. Every field starts empty, and the
        /// provider fills in the cookie and one delegate after Advise.
        /// </summary>
        internal _IVideoDisplayControlEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_VideoMouseDownDelegate = null;
            m_VideoMouseUpDelegate = null;
            m_VideoMouseMoveDelegate = null;
        }
    }

    internal sealed partial class _IVideoDisplayControlEvents_EventProvider : _IVideoDisplayControlEvents_Event, IDisposable
    {
        /// <summary>
        /// Set once by the constructor; Init asks it for the event connection point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Holds one sink per subscribed handler. It is null before the first add and again after
        /// the last remove, always together with m_ConnectionPoint.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Null until the first subscription; a null value here is what makes an add call Init.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// Finds the connection point for the event interface _IVideoDisplayControlEvents,
        /// and starts a fresh sink list. It is called only from the add methods, while the lock is
        /// held.
        /// </summary>
        private void Init()
        {
            Guid tmp;
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;

            tmp = typeof(_IVideoDisplayControlEvents).GUID;
            // A failing HRESULT surfaces as an exception, which leaves m_ConnectionPoint null so
            // the next add tries again.
            m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            m_ConnectionPoint = pCP;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Each handler gets its own sink and its own Advise, so N subscribers mean N native
        /// connections. Adding the same handler twice means it is called twice for each event.
        /// </summary>
        public void add_VideoMouseDown(_IVideoDisplayControlEvents_VideoMouseDownEventHandler handler)
        {
            _IVideoDisplayControlEvents_SinkHelper sinkHelper;
            int dwCookie;

            // The lock serializes subscribe and unsubscribe across threads, keeping the list, the
            // connection point and their lazy setup consistent.
            lock (this)
            {
                if (m_ConnectionPoint == null)
                    this.Init();

                sinkHelper = new _IVideoDisplayControlEvents_SinkHelper();
                dwCookie = 0;
                // Advise runs before the delegate is stored, so a callback that arrives in between
                // finds no handler on this sink and is not forwarded.
                m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_VideoMouseDownDelegate = handler;
                // Stored so that remove can find this sink again and unadvise it with its cookie.
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Finds the first sink whose down delegate equals handler (same target and method),
        /// unadvises it and stops. An unknown handler, or a provider with no subscriptions, does
        /// nothing.
        /// </summary>
        public void remove_VideoMouseDown(_IVideoDisplayControlEvents_VideoMouseDownEventHandler handler)
        {
            int nEventSinkHelpers, i;
            _IVideoDisplayControlEvents_SinkHelper sinkHelper;

            lock (this)
            {

                // The list is null before any subscription and after the last removal; in that
                // case there is nothing to remove.
                if (m_aEventSinkHelpers != null)
                {
                    nEventSinkHelpers = m_aEventSinkHelpers.Count;
                    for (i = 0; i < nEventSinkHelpers; i++)
                    {
                        sinkHelper = (_IVideoDisplayControlEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sinkHelper.m_VideoMouseDownDelegate != null && sinkHelper.m_VideoMouseDownDelegate.Equals(handler))
                        {
                            // The sink is removed from the list before Unadvise. The method
                            // returns right after, so the shifted indices and the count taken
                            // before removal are never used again.
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            // nEventSinkHelpers is the count before removal, so a value of 1 means
                            // the list is now empty. For example, with 3 sinks, removing one
                            // leaves 2 and keeps the connection point; removing the last one, at
                            // count 1, releases it.
                            if (nEventSinkHelpers <= 1)
                            {
                                // Drops the runtime's reference to the connection point and clears
                                // both fields, so the next add calls Init again and gets a fresh
                                // one.
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The same steps as add_VideoMouseDown, except the handler goes into the up slot of a new
        /// sink.
        /// </summary>
        public void add_VideoMouseUp(_IVideoDisplayControlEvents_VideoMouseUpEventHandler handler)
        {
            _IVideoDisplayControlEvents_SinkHelper sinkHelper;
            int dwCookie;

            lock (this)
            {
                if (m_ConnectionPoint == null)
                    this.Init();

                sinkHelper = new _IVideoDisplayControlEvents_SinkHelper();
                dwCookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_VideoMouseUpDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Matches only sinks whose up delegate is set, so a handler subscribed to several events
        /// is removed only from this one.
        /// </summary>
        public void remove_VideoMouseUp(_IVideoDisplayControlEvents_VideoMouseUpEventHandler handler)
        {
            int nEventSinkHelpers, i;
            _IVideoDisplayControlEvents_SinkHelper sinkHelper;

            lock (this)
            {

                if (m_aEventSinkHelpers != null)
                {
                    nEventSinkHelpers = m_aEventSinkHelpers.Count;
                    for (i = 0; i < nEventSinkHelpers; i++)
                    {
                        sinkHelper = (_IVideoDisplayControlEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sinkHelper.m_VideoMouseUpDelegate != null && sinkHelper.m_VideoMouseUpDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if (nEventSinkHelpers <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The same steps again, storing the handler in the move slot.
        /// </summary>
        public void add_VideoMouseMove(_IVideoDisplayControlEvents_VideoMouseMoveEventHandler handler)
        {
            _IVideoDisplayControlEvents_SinkHelper sinkHelper;
            int dwCookie;

            lock (this)
            {
                if (m_ConnectionPoint == null)
                    this.Init();

                sinkHelper = new _IVideoDisplayControlEvents_SinkHelper();
                dwCookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_VideoMouseMoveDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// The last sink of any kind to go, whichever event it served, releases the shared
        /// connection point.
        /// </summary>
        public void remove_VideoMouseMove(_IVideoDisplayControlEvents_VideoMouseMoveEventHandler handler)
        {
            int nEventSinkHelpers, i;
            _IVideoDisplayControlEvents_SinkHelper sinkHelper;

            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    nEventSinkHelpers = m_aEventSinkHelpers.Count;
                    for (i = 0; i < nEventSinkHelpers; i++)
                    {
                        sinkHelper = (_IVideoDisplayControlEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sinkHelper.m_VideoMouseMoveDelegate != null && sinkHelper.m_VideoMouseMoveDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if (nEventSinkHelpers <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the object does not implement
        /// IConnectionPointContainer. No connection is made until the first add.
        /// </summary>
        public _IVideoDisplayControlEvents_EventProvider(Object pConnectionPointContainer)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pConnectionPointContainer;
        }

        /// <summary>
        /// Runs Finalize directly, then SuppressFinalize stops the garbage collector from running
        /// it again for this object.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Sink for the capture object's event interface. As with the display sink, each instance
    /// carries one of three handlers and its Advise cookie.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _IVideoCaptureEvents_SinkHelper : _IVideoCaptureEvents
    {
        public _IVideoCaptureEvents_FrameReceivedEventHandler m_FrameReceivedDelegate;
        public _IVideoCaptureEvents_StateChangedEventHandler m_StateChangedDelegate;
        public _IVideoCaptureEvents_ErrorEventHandler m_ErrorDelegate;
        public int m_dwCookie;

        /// <summary>
        /// Hands the frame object from the native callback straight to the handler; this method
        /// makes no copy.
        /// </summary>
        public void FrameReceived(VideoCapture sender, FrameImage frame)
        {
            if (m_FrameReceivedDelegate != null)
            {
                m_FrameReceivedDelegate(sender, frame);
                return;
            }
        }

        /// <summary>
        /// The state arrives as a VideoCaptureStateEnum value and is forwarded as is.
        /// </summary>
        public void StateChanged(VideoCapture sender, VideoCaptureStateEnum state)
        {
            if (m_StateChangedDelegate != null)
            {
                m_StateChangedDelegate(sender, state);
                return;
            }
        }

        /// <summary>
        /// The error is the raw integer from the component, forwarded without translation.
        /// </summary>
        public void Error(VideoCapture sender, int error)
        {
            if (m_ErrorDelegate != null)
            {
                m_ErrorDelegate(sender, error);
                return;
            }
        }

        /// <summary>
        /// Starts with no handler and a zero cookie; the provider assigns both after Advise.
        /// </summary>
        internal _IVideoCaptureEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_FrameReceivedDelegate = null;
            m_StateChangedDelegate = null;
            m_ErrorDelegate = null;
        }
    }

    internal sealed partial class _IVideoCaptureEvents_EventProvider : _IVideoCaptureEvents_Event, IDisposable
    {
        /// <summary>
        /// The capture object's container, cast in the constructor.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        private System.Collections.ArrayList m_aEventSinkHelpers;
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;

        /// <summary>
        /// The same lazy setup as the display provider, but for the capture event interface's Guid.
        /// The two providers share no state.
        /// </summary>
        private void Init()
        {
            Guid tmp;
            System.Runtime.InteropServices.ComTypes.IConnectionPoint pCP = null;

            tmp = typeof(_IVideoCaptureEvents).GUID;
            m_ConnectionPointContainer.FindConnectionPoint(ref tmp, out pCP);
            m_ConnectionPoint = pCP;
            m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Every advised sink receives every frame callback and invokes only its own delegate.
        /// Sinks that serve state or error handlers also get frame calls, but ignore them.
        /// </summary>
        public void add_FrameReceived(_IVideoCaptureEvents_FrameReceivedEventHandler handler)
        {
            _IVideoCaptureEvents_SinkHelper sinkHelper;
            int dwCookie;

            lock (this)
            {
                if (m_ConnectionPoint == null)
                    this.Init();

                sinkHelper = new _IVideoCaptureEvents_SinkHelper();
                dwCookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_FrameReceivedDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Removes one matching sink per call. A handler added twice needs two calls to stop
        /// receiving frames.
        /// </summary>
        public void remove_FrameReceived(_IVideoCaptureEvents_FrameReceivedEventHandler handler)
        {
            int nEventSinkHelpers, i;
            _IVideoCaptureEvents_SinkHelper sinkHelper;

            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    nEventSinkHelpers = m_aEventSinkHelpers.Count;
                    for (i = 0; i < nEventSinkHelpers; i++)
                    {
                        sinkHelper = (_IVideoCaptureEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sinkHelper.m_FrameReceivedDelegate != null && sinkHelper.m_FrameReceivedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if (nEventSinkHelpers <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The same pattern, with the handler stored in the state slot.
        /// </summary>
        public void add_StateChanged(_IVideoCaptureEvents_StateChangedEventHandler handler)
        {
            _IVideoCaptureEvents_SinkHelper sinkHelper;
            int dwCookie;

            lock (this)
            {
                if (m_ConnectionPoint == null)
                    this.Init();

                sinkHelper = new _IVideoCaptureEvents_SinkHelper();
                dwCookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_StateChangedDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Matches only sinks whose state delegate is set; sinks for other events are left alone.
        /// </summary>
        public void remove_StateChanged(_IVideoCaptureEvents_StateChangedEventHandler handler)
        {
            int nEventSinkHelpers, i;
            _IVideoCaptureEvents_SinkHelper sinkHelper;

            lock (this)
            {

                if (m_aEventSinkHelpers != null)
                {
                    nEventSinkHelpers = m_aEventSinkHelpers.Count;
                    for (i = 0; i < nEventSinkHelpers; i++)
                    {
                        sinkHelper = (_IVideoCaptureEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sinkHelper.m_StateChangedDelegate != null && sinkHelper.m_StateChangedDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if (nEventSinkHelpers <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// The same pattern, with the handler stored in the error slot.
        /// </summary>
        public void add_Error(_IVideoCaptureEvents_ErrorEventHandler handler)
        {
            _IVideoCaptureEvents_SinkHelper sinkHelper;
            int dwCookie;

            lock (this)
            {
                if (m_ConnectionPoint == null)
                    this.Init();

                sinkHelper = new _IVideoCaptureEvents_SinkHelper();
                dwCookie = 0;
                m_ConnectionPoint.Advise(sinkHelper, out dwCookie);
                sinkHelper.m_dwCookie = dwCookie;
                sinkHelper.m_ErrorDelegate = handler;
                m_aEventSinkHelpers.Add(sinkHelper);
            }
        }

        /// <summary>
        /// Like the other removers, this releases the connection point only when the removed sink
        /// was the last one in the list.
        /// </summary>
        public void remove_Error(_IVideoCaptureEvents_ErrorEventHandler handler)
        {
            int nEventSinkHelpers, i;
            _IVideoCaptureEvents_SinkHelper sinkHelper;

            lock (this)
            {
                if (m_aEventSinkHelpers != null)
                {
                    nEventSinkHelpers = m_aEventSinkHelpers.Count;
                    for (i = 0; i < nEventSinkHelpers; i++)
                    {
                        sinkHelper = (_IVideoCaptureEvents_SinkHelper)m_aEventSinkHelpers[i];
                        if (sinkHelper.m_ErrorDelegate != null && sinkHelper.m_ErrorDelegate.Equals(handler))
                        {
                            m_aEventSinkHelpers.RemoveAt(i);
                            m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                            if (nEventSinkHelpers <= 1)
                            {
                                System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
                                m_ConnectionPoint = null;
                                m_aEventSinkHelpers = null;
                            }
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException if the capture object does not implement
        /// IConnectionPointContainer; the connection point is looked up later.
        /// </summary>
        public _IVideoCaptureEvents_EventProvider(Object pConnectionPointContainer)
        {
            m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)pConnectionPointContainer;
        }

        /// <summary>
        /// Runs Finalize directly, then SuppressFinalize prevents a second run by the garbage
        /// collector.
        /// </summary>
        public void Dispose()
        {
            Finalize();
            GC.SuppressFinalize(this);
        }
    }

}

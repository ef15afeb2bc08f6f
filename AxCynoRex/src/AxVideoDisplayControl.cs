/*
 * Hosts a COM ActiveX control in Windows Forms through AxHost, passing its properties, one method
 * and three mouse events through to .NET code. AxHost calls AttachInterfaces to store the
 * control's interface in ocx. It then calls CreateSink to register an
 * AxVideoDisplayControlEventMulticaster on the control's event connection point, and DetachSink
 * later disconnects it. Each property and UpdateOverlays forwards to ocx and throws
 * InvalidActiveXStateException while ocx is null. Incoming COM events reach the multicaster, which
 * wraps their arguments in an event object and calls the matching Raise method here.
 */
namespace AxCynoRex
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    /// <summary>
    /// The class id matches the string given to the base constructor, and VideoMouseDown is the
    /// event a designer offers by default.
    /// </summary>
    [DefaultEvent("VideoMouseDown"), DesignTimeVisible(true), AxHost.ClsidAttribute("{36c6d1be-df51-4a4d-b1f0-2d8422fab6a7}")]
    public class AxVideoDisplayControl : AxHost
    {
        /// <summary>
        /// Set only by AttachInterfaces; it stays null until then, or if the cast there fails, and
        /// every member below checks it first.
        /// </summary>
        private CynoRex.IVideoDisplayControl ocx;
        /// <summary>
        /// Receives the COM events and routes them back to this instance through the Raise methods.
        /// </summary>
        private AxVideoDisplayControlEventMulticaster eventMulticaster;
        /// <summary>
        /// Holds the connection made in CreateSink so that DetachSink can disconnect it.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;

        /// <summary>
        /// AxHost uses this class id to create the COM control being wrapped.
        /// </summary>
        public AxVideoDisplayControl() : base("36c6d1be-df51-4a4d-b1f0-2d8422fab6a7")
        {
        }

        /// <summary>
        /// Hidden from the property grid and not serialized by the designer, so it is set in code;
        /// get and set both go straight to the control.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(1)]
        public virtual CynoRex.VideoCapture VideoCaptureSource
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("VideoCaptureSource", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.VideoCaptureSource;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("VideoCaptureSource", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.VideoCaptureSource = value;
            }
        }

        /// <summary>
        /// Unlike VideoCaptureSource this stays visible in the property grid, but the designer
        /// still does not serialize it.
        /// </summary>
        [DispId(2), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual bool ShowMotionZones
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ShowMotionZones", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ShowMotionZones;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("ShowMotionZones", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ShowMotionZones = value;
            }
        }

        /// <summary>
        /// Read-only here; the collection returned is whatever the control exposes.
        /// </summary>
        [Browsable(false), DispId(3), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual CynoRex.OverlayCollection Overlays
        {
            get
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException("Overlays", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Overlays;
            }
        }

        public event _IVideoDisplayControlEvents_VideoMouseDownEventHandler VideoMouseDown;

        public event _IVideoDisplayControlEvents_VideoMouseUpEventHandler VideoMouseUp;

        public event _IVideoDisplayControlEvents_VideoMouseMoveEventHandler VideoMouseMove;

        /// <summary>
        /// Like the properties, this throws while ocx is null instead of doing nothing.
        /// </summary>
        public virtual void UpdateOverlays()
        {
            if (this.ocx == null)
            {
                throw new AxHost.InvalidActiveXStateException("UpdateOverlays", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.UpdateOverlays();
        }

        /// <summary>
        /// Any exception while building the sink or connecting is caught, so no VideoMouse events
        /// arrive, though properties still work once ocx is set.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                this.eventMulticaster = new AxVideoDisplayControlEventMulticaster(this);
                this.cookie = new AxHost.ConnectionPointCookie(this.ocx, eventMulticaster, typeof(CynoRex._IVideoDisplayControlEvents));
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// If CreateSink failed, cookie is null and the resulting exception is caught, so detaching
        /// never throws.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                this.cookie.Disconnect();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// A failed cast is caught and leaves ocx null, so later member calls throw
        /// InvalidActiveXStateException.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                this.ocx = (CynoRex.IVideoDisplayControl)this.GetOcx();
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Called by the multicaster; nothing happens when no handler is subscribed.
        /// </summary>
        internal void RaiseOnVideoMouseDown(object sender, _IVideoDisplayControlEvents_VideoMouseDownEvent e)
        {
            if (this.VideoMouseDown != null)
            {
                this.VideoMouseDown(sender, e);
            }
        }
        internal void RaiseOnVideoMouseUp(object sender, _IVideoDisplayControlEvents_VideoMouseUpEvent e)
        {
            if (this.VideoMouseUp != null)
            {
                this.VideoMouseUp(sender, e);
            }
        }
        internal void RaiseOnVideoMouseMove(object sender, _IVideoDisplayControlEvents_VideoMouseMoveEvent e)
        {
            if (this.VideoMouseMove != null)
            {
                this.VideoMouseMove(sender, e);
            }
        }
    }

    /// <summary>
    /// Carries the COM event arguments as public fields; x and y pass through without conversion.
    /// </summary>
    public class _IVideoDisplayControlEvents_VideoMouseDownEvent
    {
        public CynoRex.VideoDisplayControl vidDispControl;
        public int x;
        public int y;

        public _IVideoDisplayControlEvents_VideoMouseDownEvent(CynoRex.VideoDisplayControl vidDispControl, int x, int y)
        {
            this.vidDispControl = vidDispControl;
            this.x = x;
            this.y = y;
        }
    }

    public class _IVideoDisplayControlEvents_VideoMouseUpEvent
    {
        public CynoRex.VideoDisplayControl vidDispControl;
        public int x;
        public int y;

        public _IVideoDisplayControlEvents_VideoMouseUpEvent(CynoRex.VideoDisplayControl vidDispControl, int x, int y)
        {
            this.vidDispControl = vidDispControl;
            this.x = x;
            this.y = y;
        }
    }

    public class _IVideoDisplayControlEvents_VideoMouseMoveEvent
    {
        public CynoRex.VideoDisplayControl vidDispControl;
        public int x;
        public int y;
        /// <summary>
        /// Passed through as the raw integer the control supplies.
        /// </summary>
        public int keys;

        public _IVideoDisplayControlEvents_VideoMouseMoveEvent(CynoRex.VideoDisplayControl vidDispControl, int x, int y, int keys)
        {
            this.vidDispControl = vidDispControl;
            this.x = x;
            this.y = y;
            this.keys = keys;
        }
    }

    /// <summary>
    /// With ClassInterfaceType.None, COM sees only the implemented event interface, which the
    /// connection point calls into.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxVideoDisplayControlEventMulticaster : CynoRex._IVideoDisplayControlEvents
    {
        private AxVideoDisplayControl parent;

        public AxVideoDisplayControlEventMulticaster(AxVideoDisplayControl parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// The sender becomes the wrapper, so handlers get the AxHost control as sender and the COM
        /// control in vidDispControl.
        /// </summary>
        public virtual void VideoMouseDown(CynoRex.VideoDisplayControl vidDispControl, int x, int y)
        {
            _IVideoDisplayControlEvents_VideoMouseDownEvent e = new _IVideoDisplayControlEvents_VideoMouseDownEvent(vidDispControl, x, y);
            this.parent.RaiseOnVideoMouseDown(this.parent, e);
        }

        public virtual void VideoMouseUp(CynoRex.VideoDisplayControl vidDispControl, int x, int y)
        {
            _IVideoDisplayControlEvents_VideoMouseUpEvent e = new _IVideoDisplayControlEvents_VideoMouseUpEvent(vidDispControl, x, y);
            this.parent.RaiseOnVideoMouseUp(this.parent, e);
        }

        /// <summary>
        /// Same pattern as the other two events, with keys carried alongside the coordinates.
        /// </summary>
        public virtual void VideoMouseMove(CynoRex.VideoDisplayControl vidDispControl, int x, int y, int keys)
        {
            _IVideoDisplayControlEvents_VideoMouseMoveEvent e = new _IVideoDisplayControlEvents_VideoMouseMoveEvent(vidDispControl, x, y, keys);
            this.parent.RaiseOnVideoMouseMove(this.parent, e);
        }
    }

    /// <summary>
    /// Each handler takes the wrapper as sender and the matching event object built by the
    /// multicaster.
    /// </summary>
    public delegate void _IVideoDisplayControlEvents_VideoMouseDownEventHandler(object sender, _IVideoDisplayControlEvents_VideoMouseDownEvent e);
    public delegate void _IVideoDisplayControlEvents_VideoMouseMoveEventHandler(object sender, _IVideoDisplayControlEvents_VideoMouseMoveEvent e);
    public delegate void _IVideoDisplayControlEvents_VideoMouseUpEventHandler(object sender, _IVideoDisplayControlEvents_VideoMouseUpEvent e);
}

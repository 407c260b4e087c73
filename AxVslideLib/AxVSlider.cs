/*
 * Hosts an ActiveX slider control on a Windows Forms surface by deriving from AxHost and creating
 * the control from its class id. AttachInterfaces stores the control's interface in ocx, and the
 * typed properties and AboutBox forward to it. CreateSink connects an AxVSliderEventMulticaster to
 * the control's event source through a connection point. The multicaster turns each incoming COM
 * event into an argument object and calls back into AxVSlider, which raises the matching .NET
 * event with the host as sender. For key events, changes a handler makes to the key value are
 * copied back to the control through ref parameters.
 */
namespace AxVslideLib
{
	using System;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// <para> 
	/// 	Implements the VB <c>Slider</c> control, which allows the user to select from a range of
	/// values by moving a slider along a track.
	/// </para>
	/// </summary>
	[DefaultEvent("Change")]
	[DesignTimeVisible(true)]
	[AxHost.ClsidAttribute("{afe33be5-6dfc-101d-85f5-6eba1ee93af4}")]
	public class AxVSlider : AxHost
	{
		/// <summary>
		/// Set by AttachInterfaces and null until then. It also stays null if the cast there
		/// throws. While it is null, every forwarding property except BackColor, ForeColor and
		/// Enabled throws, and so does AboutBox.
		/// </summary>
		private VslideLib._DVslide ocx = null;
		/// <summary>
		/// Event sink created in CreateSink; it holds a back reference to this host so it can raise
		/// the .NET events.
		/// </summary>
		private AxVSliderEventMulticaster eventMulticaster = null;
		/// <summary>
		/// Link between the control's event source and eventMulticaster; DetachSink disconnects it.
		/// </summary>
		private AxHost.ConnectionPointCookie cookie = null;
		/// <summary>
		/// <para> 
		/// 	The event <paramref name="sender"/> will be of type <c>AxVslideLib.AxVSlider</c>.
		/// </para>
		/// <seealso cref="VslideLib._DVslideEvents.KeyUp"/>
		/// </summary>
		public event _DVslideEvents_KeyUpEventHandler KeyUpEvent = null;
		/// <summary>
		/// <para> 
		/// 	The event <paramref name="sender"/> will be of type <c>AxVslideLib.AxVSlider</c>.
		/// </para>
		/// <seealso cref="VslideLib._DVslideEvents.KeyPress"/>
		/// </summary>
		public event _DVslideEvents_KeyPressEventHandler KeyPressEvent = null;
		/// <summary>
		/// <para> 
		/// 	The event <paramref name="sender"/> will be of type <c>AxVslideLib.AxVSlider</c>.
		/// </para>
		/// <seealso cref="VslideLib._DVslideEvents.KeyDown"/>
		/// </summary>
		public event _DVslideEvents_KeyDownEventHandler KeyDownEvent = null;
		/// <summary>
		/// <para> 
		/// 	The event <paramref name="sender"/> will be of type <c>AxVslideLib.AxVSlider</c>.
		/// </para>
		/// <seealso cref="VslideLib._DVslideEvents.MouseUp"/>
		/// </summary>
		public event _DVslideEvents_MouseUpEventHandler MouseUpEvent = null;
		/// <summary>
		/// <para> 
		/// 	The event <paramref name="sender"/> will be of type <c>AxVslideLib.AxVSlider</c>.
		/// </para>
		/// <seealso cref="VslideLib._DVslideEvents.MouseMove"/>
		/// </summary>
		public event _DVslideEvents_MouseMoveEventHandler MouseMoveEvent = null;
		/// <summary>
		/// <para> 
		/// 	The event <paramref name="sender"/> will be of type <c>AxVslideLib.AxVSlider</c>.
		/// </para>
		/// <seealso cref="VslideLib._DVslideEvents.MouseDown"/>
		/// </summary>
		public event _DVslideEvents_MouseDownEventHandler MouseDownEvent = null;
		
		/// <summary>
		/// <para> 
		/// 	The event <paramref name="sender"/> will be of type <c>AxVslideLib.AxVSlider</c>.
		/// </para>
		/// <seealso cref="VslideLib._DVslideEvents.Scroll"/>
		/// </summary>
		public event EventHandler Scroll = null;
		/// <summary>
		/// <para> 
		/// 	The event <paramref name="sender"/> will be of type <c>AxVslideLib.AxVSlider</c>.
		/// </para>
		/// <seealso cref="VslideLib._DVslideEvents.Change"/>
		/// </summary>
		public event EventHandler Change = null;


		/// <summary>
		/// The string passed to AxHost is the same class id as the ClsidAttribute on the class;
		/// AxHost uses it to create the control.
		/// </summary>
		public AxVSlider() : base("afe33be5-6dfc-101d-85f5-6eba1ee93af4")
		{
			// Gives AxHost a callback for showing the control's about box; AboutBox throws if ocx
			// is not yet set.
			SetAboutBoxDelegate(new AboutBoxDelegate(this.AboutBox)); 
		}

		#region Property BevelInner

		/// <summary>
		/// Every typed property follows this pattern. Hidden keeps the designer from writing the
		/// value into form code, and DispId matches the control's dispatch id for the property.
		/// Each accessor forwards straight to ocx.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(1)]
		public virtual VslideLib.BevelConstants BevelInner
		{
			get
			{
				// Guards against use before the control is attached; the exception names the
				// property and whether it was a get or a set.
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("BevelInner", AxHost.ActiveXInvokeKind.PropertyGet);
				// Returns whatever the control reports; no caching, so each read is a call into
				// the control.
				return ocx.BevelInner;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("BevelInner", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.BevelInner = value;
			}
		}

		#endregion

		#region Property BevelOuter

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(2)]
		public virtual VslideLib.BevelConstants BevelOuter
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("BevelOuter", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.BevelOuter;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("BevelOuter", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.BevelOuter = value;
			}
		}

		#endregion

		#region Property BevelWidth

		/// <summary>
		/// Same forwarding pattern; the value is a 16-bit short, so callers must keep it within the
		/// short range.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(3)]
		public virtual short BevelWidth
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("BevelWidth", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.BevelWidth;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("BevelWidth", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.BevelWidth = value;
			}
		}

		#endregion

		#region Property BorderWidth

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(4)]
		public virtual short BorderWidth
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("BorderWidth", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.BorderWidth;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("BorderWidth", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.BorderWidth = value;
			}
		}

		#endregion

		#region Property Gap

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(5)]
		public virtual short Gap
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("Gap", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.Gap;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("Gap", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.Gap = value;
			}
		}

		#endregion

		#region Property LargeChange

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(6)]
		public virtual short LargeChange
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("LargeChange", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.LargeChange;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("LargeChange", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.LargeChange = value;
			}
		}

		#endregion

		#region Property ThumbHeight

		/// <summary>
		/// Unlike most size properties here, ThumbHeight is an int, so it takes the full 32-bit
		/// range.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(7)]
		public virtual int ThumbHeight
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("ThumbHeight", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.ThumbHeight;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("ThumbHeight", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.ThumbHeight = value;
			}
		}

		#endregion

		#region Property ThumbStyle

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(8)]
		public virtual VslideLib.ThumbStyleConstants ThumbStyle
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("ThumbStyle", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.ThumbStyle;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("ThumbStyle", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.ThumbStyle = value;
			}
		}

		#endregion

		#region Property ThumbWidth

		/// <summary>
		/// Int-typed like ThumbHeight; the value is passed to the control unchecked.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(9)]
		public virtual int ThumbWidth
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("ThumbWidth", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.ThumbWidth;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("ThumbWidth", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.ThumbWidth = value;
			}
		}

		#endregion

		#region Property TickColor

		/// <summary>
		/// ComAliasName records that the COM side stores this colour as an unsigned 32-bit OLE
		/// colour rather than a Color.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(10)]
		[ComAliasName("System.UInt32")]
		public virtual Color TickColor
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TickColor", AxHost.ActiveXInvokeKind.PropertyGet);
				// Converts the control's OLE colour value into a System.Drawing.Color on each
				// read.
				return AxHost.GetColorFromOleColor(ocx.TickColor);
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TickColor", AxHost.ActiveXInvokeKind.PropertySet);
				// Converts the Color back to an OLE colour value before handing it to the control.
				ocx.TickColor = AxHost.GetOleColorFromColor(value);
			}
		}

		#endregion

		#region Property TickCount

		/// <summary>
		/// Short-typed count; no range check here, so any short, including zero or negatives,
		/// reaches the control.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(11)]
		public virtual short TickCount
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TickCount", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.TickCount;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TickCount", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.TickCount = value;
			}
		}

		#endregion

		#region Property TickLength

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(12)]
		public virtual short TickLength
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TickLength", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.TickLength;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TickLength", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.TickLength = value;
			}
		}

		#endregion

		#region Property TickMarks

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(13)]
		public virtual VslideLib.TickMarkConstants TickMarks
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TickMarks", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.TickMarks;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TickMarks", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.TickMarks = value;
			}
		}

		#endregion

		#region Property TickWidth

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(14)]
		public virtual short TickWidth
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TickWidth", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.TickWidth;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TickWidth", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.TickWidth = value;
			}
		}

		#endregion

		#region Property TrackBevel

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(15)]
		public virtual VslideLib.BevelConstants TrackBevel
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TrackBevel", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.TrackBevel;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TrackBevel", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.TrackBevel = value;
			}
		}

		#endregion

		#region Property TrackWidth

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(16)]
		public virtual short TrackWidth
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TrackWidth", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.TrackWidth;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("TrackWidth", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.TrackWidth = value;
			}
		}

		#endregion

		#region Property Value

		/// <summary>
		/// The current position. No check against Min or Max is made here; the value goes to the
		/// control as given.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(17)]
		public virtual short Value
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("Value", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.Value;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("Value", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.Value = value;
			}
		}

		#endregion

		#region Property Max

		/// <summary>
		/// Upper end of the range, forwarded unchanged; nothing here enforces Min not greater than
		/// Max.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(18)]
		public virtual short Max
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("Max", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.Max;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("Max", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.Max = value;
			}
		}

		#endregion

		#region Property Min

		/// <summary>
		/// Lower end of the range, forwarded unchanged like Max.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(19)]
		public virtual short Min
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("Min", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.Min;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("Min", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.Min = value;
			}
		}

		#endregion

		#region Property BackColor

		/// <summary>
		/// Browsable makes it show in the property grid. DispId -501 is the standard OLE dispatch
		/// id for the background colour.
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(-501)]
		[ComAliasName("System.UInt32")]
		public override Color BackColor
		{
			get
			{
				// Reads from the control only when it is attached and PropsValid() is true;
				// otherwise falls back to the base value, so this getter does not throw before the
				// control exists.
				if (ocx != null && PropsValid())
					return AxHost.GetColorFromOleColor(ocx.BackColor);
				else
					return base.BackColor;
			}
			set
			{
				// The base is set first so the host keeps the colour even when ocx is null; it is
				// then pushed to the control if one is attached.
				base.BackColor = value;
				if (ocx != null)
					ocx.BackColor = AxHost.GetOleColorFromColor(value);
			}
		}

		#endregion

		#region Property ForeColor

		/// <summary>
		/// DispId -513 is the standard OLE dispatch id for the foreground colour; same fallback
		/// scheme as BackColor.
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(-513)]
		[ComAliasName("System.UInt32")]
		public override Color ForeColor
		{
			get
			{
				// Falls back to base.ForeColor while the control is absent or PropsValid() is
				// false.
				if (ocx != null && PropsValid())
					return AxHost.GetColorFromOleColor(ocx.ForeColor);
				else
					return base.ForeColor;
			}
			set
			{
				// Stored on the base first, then converted and forwarded if the control is
				// attached.
				base.ForeColor = value;
				if (ocx != null)
					ocx.ForeColor = AxHost.GetOleColorFromColor(value);
			}
		}

		#endregion

		#region Property Enabled

		/// <summary>
		/// DispId -514 is the standard OLE dispatch id for the enabled state; same fallback scheme
		/// as the colours.
		/// </summary>
		[Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(-514)]
		public override bool Enabled
		{
			get
			{
				// Reports the control's own flag when available, else the base flag.
				if (ocx != null && PropsValid())
					return ocx.Enabled;
				else
					return base.Enabled;
			}
			set
			{
				// The base is updated first so the host's enabled state follows the value even
				// without a control.
				base.Enabled = value;
				if (ocx != null)
					ocx.Enabled = value;
			}
		}

		#endregion

		#region Property hWnd

		/// <summary>
		/// DispId -515 is the standard OLE dispatch id for the window handle; here it is typed
		/// short and forwarded like the other properties.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(-515)]
		public virtual short hWnd
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("hWnd", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.hWnd;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("hWnd", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.hWnd = value;
			}
		}

		#endregion

		#region Property Version

		/// <summary>
		/// A string property forwarded both ways; it throws like the others when ocx is null.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DispId(20)]
		public virtual System.String Version
		{
			get
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("Version", AxHost.ActiveXInvokeKind.PropertyGet);
				return ocx.Version;
			}
			set
			{
				if (ocx == null)
					throw new AxHost.InvalidActiveXStateException("Version", AxHost.ActiveXInvokeKind.PropertySet);
				ocx.Version = value;
			}
		}

		#endregion

		#region Method AboutBox

		/// <summary>
		/// Also used by the about-box callback registered in the constructor; throws with the
		/// MethodInvoke kind when the control is not attached.
		/// </summary>
		public virtual void AboutBox()
		{
			if (ocx == null)
				throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
			ocx.AboutBox();
		}

		#endregion

		/// <summary>
		/// Called by AxHost to hook up events. The multicaster must exist before the cookie,
		/// because the cookie connects ocx's event source to it for the _DVslideEvents interface.
		/// This needs ocx already set by AttachInterfaces. Any exception is caught here, leaving
		/// eventMulticaster and cookie as they were, so no .NET events are raised.
		/// </summary>
		protected override void CreateSink()
		{
			// Create the event multicaster object to support multiple
			// event hook-ups.
			try
			{
				// Create an instance of the default event sink to
				// handle the events generated by the ActiveX control.
				eventMulticaster = new AxVSliderEventMulticaster( this );

				// Create a connection point cookie to hook up the
				// ActiveX control's event source to the event sink.
				cookie = new AxHost.ConnectionPointCookie( ocx, eventMulticaster, typeof( VslideLib._DVslideEvents ) );
			}
			catch (Exception e)
			{
			}

		}

		/// <summary>
		/// Undoes CreateSink by ending the connection point link.
		/// </summary>
		protected override void DetachSink()
		{
			// Disconnect the event cookie
			try
			{
				// If CreateSink failed, cookie is null and this throws NullReferenceException,
				// which the catch below absorbs.
				cookie.Disconnect();
			}
			catch (Exception e)
			{
			}

		}

		/// <summary>
		/// Called by AxHost once the control exists, so the typed interface can be cached for the
		/// properties.
		/// </summary>
		protected override void AttachInterfaces()
		{
			try
			{
				// GetOcx returns the underlying control object; if the cast to _DVslide throws,
				// the exception is caught and ocx stays null.
				ocx = (VslideLib._DVslide) this.GetOcx();
			}
			catch (Exception e)
			{
			}

		}


		/// <summary>
		/// Each RaiseOn method is called only by AxVSliderEventMulticaster, with the host as
		/// sender. The null check skips the call when no handler is subscribed.
		/// </summary>
		internal void RaiseOnKeyUpEvent(object sender, _DVslideEvents_KeyUpEvent e)
		{
			if (KeyUpEvent != null)
				KeyUpEvent(sender, e);
		}
		internal void RaiseOnKeyPressEvent(object sender, _DVslideEvents_KeyPressEvent e)
		{
			if (KeyPressEvent != null)
				KeyPressEvent(sender, e);
		}
		internal void RaiseOnKeyDownEvent(object sender, _DVslideEvents_KeyDownEvent e)
		{
			if (KeyDownEvent != null)
				KeyDownEvent(sender, e);
		}
		internal void RaiseOnMouseUpEvent(object sender, _DVslideEvents_MouseUpEvent e)
		{
			if (MouseUpEvent != null)
				MouseUpEvent(sender, e);
		}
		internal void RaiseOnMouseMoveEvent(object sender, _DVslideEvents_MouseMoveEvent e)
		{
			if (MouseMoveEvent != null)
				MouseMoveEvent(sender, e);
		}
		internal void RaiseOnMouseDownEvent(object sender, _DVslideEvents_MouseDownEvent e)
		{
			if (MouseDownEvent != null)
				MouseDownEvent(sender, e);
		}
		/// <summary>
		/// Scroll and Change carry no data, so plain EventHandler and EventArgs are used.
		/// </summary>
		internal void RaiseOnScroll(object sender, EventArgs e)
		{
			if (Scroll != null)
				Scroll(sender, e);
		}
		internal void RaiseOnChange(object sender, EventArgs e)
		{
			if (Change != null)
				Change(sender, e);
		}
	}

	#region _DVslideEvents Event Stubs

	/// <include file='_DVslideEvents.uex' path='docs/doc[@for="AxVSliderEventMulticaster.KeyUp"]/*' />
	public class _DVslideEvents_KeyUpEvent
	{
		/// <summary>
		/// Public and writable on purpose: a KeyUp handler may change keyCode, and the multicaster
		/// copies it back to the control afterwards; shift is not copied back.
		/// </summary>
		public short keyCode;
		public short shift;
		public _DVslideEvents_KeyUpEvent(short keyCode, short shift)
		{
			this.keyCode = keyCode;
			this.shift = shift;
		}
	}
	/// <include file='_DVslideEvents.uex' path='docs/doc[@for="AxVSliderEventMulticaster.KeyPress"]/*' />
	public class _DVslideEvents_KeyPressEvent
	{
		/// <summary>
		/// A handler may overwrite keyAscii; KeyPress returns the new value to the control through
		/// its ref parameter.
		/// </summary>
		public short keyAscii;
		public _DVslideEvents_KeyPressEvent(short keyAscii)
		{
			this.keyAscii = keyAscii;
		}
	}
	/// <include file='_DVslideEvents.uex' path='docs/doc[@for="AxVSliderEventMulticaster.KeyDown"]/*' />
	public class _DVslideEvents_KeyDownEvent
	{
		/// <summary>
		/// Same as the KeyUp arguments: only keyCode flows back to the control.
		/// </summary>
		public short keyCode;
		public short shift;
		public _DVslideEvents_KeyDownEvent(short keyCode, short shift)
		{
			this.keyCode = keyCode;
			this.shift = shift;
		}
	}
	/// <include file='_DVslideEvents.uex' path='docs/doc[@for="AxVSliderEventMulticaster.MouseUp"]/*' />
	public class _DVslideEvents_MouseUpEvent
	{
		/// <summary>
		/// Mouse fields are only filled in; MouseUp does not read them back, so handler changes
		/// stay local.
		/// </summary>
		public short button;
		public short shift;
		public int x;
		public int y;
		public _DVslideEvents_MouseUpEvent(short button, short shift, int x, int y)
		{
			this.button = button;
			this.shift = shift;
			this.x = x;
			this.y = y;
		}
	}
	/// <include file='_DVslideEvents.uex' path='docs/doc[@for="AxVSliderEventMulticaster.MouseMove"]/*' />
	public class _DVslideEvents_MouseMoveEvent
	{
		public short button;
		public short shift;
		public int x;
		public int y;
		public _DVslideEvents_MouseMoveEvent(short button, short shift, int x, int y)
		{
			this.button = button;
			this.shift = shift;
			this.x = x;
			this.y = y;
		}
	}
	/// <include file='_DVslideEvents.uex' path='docs/doc[@for="AxVSliderEventMulticaster.MouseDown"]/*' />
	public class _DVslideEvents_MouseDownEvent
	{
		public short button;
		public short shift;
		public int x;
		public int y;
		public _DVslideEvents_MouseDownEvent(short button, short shift, int x, int y)
		{
			this.button = button;
			this.shift = shift;
			this.x = x;
			this.y = y;
		}
	}
	#endregion

	#region Event Delegate Definitions

	/// <summary>
	/// Delegates for the events that carry arguments; the sender is always the AxVSlider instance
	/// that raised them.
	/// </summary>
	public delegate void _DVslideEvents_KeyDownEventHandler(object sender, _DVslideEvents_KeyDownEvent e);
	public delegate void _DVslideEvents_KeyPressEventHandler(object sender, _DVslideEvents_KeyPressEvent e);
	public delegate void _DVslideEvents_KeyUpEventHandler(object sender, _DVslideEvents_KeyUpEvent e);
	public delegate void _DVslideEvents_MouseDownEventHandler(object sender, _DVslideEvents_MouseDownEvent e);
	public delegate void _DVslideEvents_MouseMoveEventHandler(object sender, _DVslideEvents_MouseMoveEvent e);
	public delegate void _DVslideEvents_MouseUpEventHandler(object sender, _DVslideEvents_MouseUpEvent e);

	#endregion

	/// <summary>
	/// Handles the events from the VB6 <c>Slider</c> control.
	/// </summary>
	public class AxVSliderEventMulticaster : VslideLib._DVslideEvents
	{
	
		/// <summary>
		/// The host whose RaiseOn methods receive every event; set once in the constructor.
		/// </summary>
		private AxVSlider parent;
	
		public AxVSliderEventMulticaster(AxVSlider parent)
		{
			this.parent = parent;
		}

		#region EventHandlers

		/// <summary>
		/// The control passes keyCode by reference. The value is wrapped, handlers run, and then
		/// e.keyCode is written back. For example, if the control sends 65 and a handler sets
		/// e.keyCode = 0, the control sees 0 after the call returns.
		/// </summary>
		public virtual void KeyUp(ref short keyCode, short shift)
		{
			_DVslideEvents_KeyUpEvent e = new _DVslideEvents_KeyUpEvent(keyCode, shift);
			parent.RaiseOnKeyUpEvent(parent, e);
			keyCode = e.keyCode;
		}

		/// <summary>
		/// Same round trip for keyAscii: a handler that sets e.keyAscii to 0 makes the control
		/// receive 0 in place of the original character code.
		/// </summary>
		public virtual void KeyPress(ref short keyAscii)
		{
			_DVslideEvents_KeyPressEvent e = new _DVslideEvents_KeyPressEvent(keyAscii);
			parent.RaiseOnKeyPressEvent(parent, e);
			keyAscii = e.keyAscii;
		}

		/// <summary>
		/// Mirrors KeyUp: keyCode is returned to the control after handlers run, and shift is
		/// passed in only.
		/// </summary>
		public virtual void KeyDown(ref short keyCode, short shift)
		{
			_DVslideEvents_KeyDownEvent e = new _DVslideEvents_KeyDownEvent(keyCode, shift);
			parent.RaiseOnKeyDownEvent(parent, e);
			keyCode = e.keyCode;
		}

		/// <summary>
		/// All parameters arrive by value, so nothing is returned to the control; a new argument
		/// object is built per event.
		/// </summary>
		public virtual void MouseUp(short button, short shift, int x, int y)
		{
			_DVslideEvents_MouseUpEvent e = new _DVslideEvents_MouseUpEvent(button, shift, x, y);
			parent.RaiseOnMouseUpEvent(parent, e);
		}

		/// <summary>
		/// Raised for every mouse move the control reports; each call allocates a new argument
		/// object.
		/// </summary>
		public virtual void MouseMove(short button, short shift, int x, int y)
		{
			_DVslideEvents_MouseMoveEvent e = new _DVslideEvents_MouseMoveEvent(button, shift, x, y);
			parent.RaiseOnMouseMoveEvent(parent, e);
		}

		/// <summary>
		/// Same shape as MouseUp; handlers only observe button, shift and coordinates.
		/// </summary>
		public virtual void MouseDown(short button, short shift, int x, int y)
		{
			_DVslideEvents_MouseDownEvent e = new _DVslideEvents_MouseDownEvent(button, shift, x, y);
			parent.RaiseOnMouseDownEvent(parent, e);
		}


		/// <summary>
		/// A new EventArgs is created per notification and the host is passed as sender, not the
		/// COM object.
		/// </summary>
		public virtual void Scroll()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnScroll(parent, e);
		}

		/// <summary>
		/// Forwards the control's Change notification; the new position can be read from the host's
		/// Value property inside the handler.
		/// </summary>
		public virtual void Change()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnChange(parent, e);
		}

		#endregion
	}
}

/*
 * Wraps a COM control, which has Value, Min, Max, bevel and tick properties, so that .NET code can
 * read and write its properties and subscribe to its events. Property and AboutBox calls on
 * VSliderClass go out through IDispatch by DispId. Adding a handler to one of the eight events
 * reaches _DVslideEvents_EventProvider, which on first use finds the control's connection point
 * for _DVslideEvents. The provider then creates one sink helper for that handler, advises it and
 * keeps it in a list, and the control calls back into the helper, which forwards to the delegate.
 * Removing a handler unadvises its helper, and removing the last helper releases the connection
 * point so the next add starts over. Every add and remove call on one provider runs under a lock
 * on that provider.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace VslideLib
{
    /// <summary>
    /// The interface list wires the Change, Scroll, mouse and key events of _DVslideEvents to this
    /// class through the event provider.
    /// </summary>
    [ComImport, ComSourceInterfaces("VslideLib._DVslideEvents\0\0"), TypeLibType((short) 38), Guid("AFE33BE5-6DFC-101D-85F5-6EBA1EE93AF4"), ClassInterface((short) 0)]
    public class VSliderClass : _DVslide, VSlider, _DVslideEvents_Event
    {
        /// <summary>
        /// DispId -552 is the standard dispatch id for AboutBox, so the call reaches the control's
        /// About box through IDispatch.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(-552)]
        public virtual extern void AboutBox();
        /// <summary>
        /// No extern accessor here has a .NET body; the runtime sends each get and set through
        /// IDispatch::Invoke with the DispId shown, so these ids must match the ones on _DVslide
        /// and in the control's type library.
        /// </summary>
        [DispId(1)]
        public virtual extern BevelConstants BevelInner { get; set; }
        [DispId(2)]
        public virtual extern BevelConstants BevelOuter { get; set; }
        [DispId(3)]
        public virtual extern short BevelWidth { get; set; }
        [DispId(4)]
        public virtual extern short BorderWidth { get; set; }
        [DispId(5)]
        public virtual extern short Gap { get; set; }
        /// <summary>
        /// LargeChange, like Value, Min and Max, is a short, so only values from -32768 to 32767
        /// can pass through it.
        /// </summary>
        [DispId(6)]
        public virtual extern short LargeChange { get; set; }
        [DispId(7)]
        public virtual extern int ThumbHeight { get; set; }
        [DispId(8)]
        public virtual extern ThumbStyleConstants ThumbStyle { get; set; }
        [DispId(9)]
        public virtual extern int ThumbWidth { get; set; }
        /// <summary>
        /// Colours travel as a raw uint OLE colour value, not a .NET Color; any conversion is up to
        /// the caller.
        /// </summary>
        [DispId(10)]
        public virtual extern uint TickColor { get; set; }
        [DispId(11)]
        public virtual extern short TickCount { get; set; }
        [DispId(12)]
        public virtual extern short TickLength { get; set; }
        [DispId(13)]
        public virtual extern TickMarkConstants TickMarks { get; set; }
        [DispId(14)]
        public virtual extern short TickWidth { get; set; }
        [DispId(15)]
        public virtual extern BevelConstants TrackBevel { get; set; }
        [DispId(16)]
        public virtual extern short TrackWidth { get; set; }
        /// <summary>
        /// Nothing on the .NET side checks Value against Min and Max; the value goes to the control
        /// as given.
        /// </summary>
        [DispId(17)]
        public virtual extern short Value { get; set; }
        [DispId(18)]
        public virtual extern short Max { get; set; }
        [DispId(19)]
        public virtual extern short Min { get; set; }
        /// <summary>
        /// -501 is the standard OLE dispatch id for BackColor, and -513, -514 and -515 below are
        /// the standard ids for ForeColor, Enabled and hWnd, so hosts treat these four as stock
        /// properties.
        /// </summary>
        [DispId(-501)]
        public virtual extern uint BackColor { get; set; }
        [DispId(-513)]
        public virtual extern uint ForeColor { get; set; }
        [DispId(-514)]
        public virtual extern bool Enabled { get; set; }
        [DispId(-515)]
        public virtual extern short hWnd { get; set; }
        /// <summary>
        /// Version is marshaled as a BSTR in both directions.
        /// </summary>
        [DispId(20)]
        public virtual extern string Version { get; set; }
        /// <summary>
        /// These events satisfy _DVslideEvents_Event; a handler added here goes to the event
        /// provider named by ComEventInterface, not to a field on this class.
        /// </summary>
        public virtual extern event _DVslideEvents_ChangeEventHandler Change;
        public virtual extern event _DVslideEvents_ScrollEventHandler Scroll;
        public virtual extern event _DVslideEvents_MouseDownEventHandler MouseDown;
        public virtual extern event _DVslideEvents_MouseMoveEventHandler MouseMove;
        public virtual extern event _DVslideEvents_MouseUpEventHandler MouseUp;
        public virtual extern event _DVslideEvents_KeyDownEventHandler KeyDown;
        public virtual extern event _DVslideEvents_KeyPressEventHandler KeyPress;
        public virtual extern event _DVslideEvents_KeyUpEventHandler KeyUp;
    }

    /// <summary>
    /// InterfaceType 2 marks a dispatch-only interface, so members are called by DispId rather than
    /// by vtable slot.
    /// </summary>
    [ComImport, InterfaceType((short) 2), Guid("AFE33BE6-6DFC-101D-85F5-6EBA1EE93AF4"), TypeLibType((short) 16)]
    public interface _DVslide
    {
        /// <summary>
        /// The DispIds on this interface repeat those on VSliderClass; if the two disagree, a call
        /// reaches a different member of the control.
        /// </summary>
        [DispId(-552), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void AboutBox();
        [DispId(1)]
        BevelConstants BevelInner { get; set; }
        [DispId(2)]
        BevelConstants BevelOuter { get; set; }
        [DispId(3)]
        short BevelWidth { get; set; }
        [DispId(4)]
        short BorderWidth { get; set; }
        [DispId(5)]
        short Gap { get; set; }
        [DispId(6)]
        short LargeChange { get; set; }
        [DispId(7)]
        int ThumbHeight { get; set; }
        [DispId(8)]
        ThumbStyleConstants ThumbStyle { get; set; }
        [DispId(9)]
        int ThumbWidth { get; set; }
        [DispId(10)]
        uint TickColor { get; set; }
        [DispId(11)]
        short TickCount { get; set; }
        [DispId(12)]
        short TickLength { get; set; }
        [DispId(13)]
        TickMarkConstants TickMarks { get; set; }
        [DispId(14)]
        short TickWidth { get; set; }
        [DispId(15)]
        BevelConstants TrackBevel { get; set; }
        [DispId(16)]
        short TrackWidth { get; set; }
        [DispId(17)]
        short Value { get; set; }
        [DispId(18)]
        short Max { get; set; }
        [DispId(19)]
        short Min { get; set; }
        [DispId(-501)]
        uint BackColor { get; set; }
        [DispId(-513)]
        uint ForeColor { get; set; }
        [DispId(-514)]
        bool Enabled { get; set; }
        [DispId(-515)]
        short hWnd { get; set; }
        [DispId(20)]
        string Version { get; set; }
    }

    /// <summary>
    /// VSlider shares the Guid of _DVslide and names VSliderClass as its coclass, so C# code can
    /// write new VSlider() and get a VSliderClass, seen through one type that has both the
    /// properties and the events.
    /// </summary>
    [ComImport, Guid("AFE33BE6-6DFC-101D-85F5-6EBA1EE93AF4"), CoClass(typeof(VSliderClass))]
    public interface VSlider : _DVslide, _DVslideEvents_Event
    {
    }

    /// <summary>
    /// Dispatch-only source interface that the control calls back on; _DVslideEvents_SinkHelper
    /// implements it, and Init looks up its connection point by this interface's GUID.
    /// </summary>
    [ComImport, Guid("AFE33BE7-6DFC-101D-85F5-6EBA1EE93AF4"), InterfaceType((short) 2)]
    public interface _DVslideEvents
    {
        /// <summary>
        /// Change and Scroll pass no arguments, so a handler learns the new position only by
        /// reading Value.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void Change();
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(2)]
        void Scroll();
        /// <summary>
        /// The negative DispIds are the standard ids for stock mouse and key events; X and Y are in
        /// pixels, as their aliases state.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(-605)]
        void MouseDown(short Button, short Shift, [ComAliasName("StdType.OLE_XPOS_PIXELS")] int X, [ComAliasName("StdType.OLE_YPOS_PIXELS")] int Y);
        [DispId(-606), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void MouseMove(short Button, short Shift, [ComAliasName("StdType.OLE_XPOS_PIXELS")] int X, [ComAliasName("StdType.OLE_YPOS_PIXELS")] int Y);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(-607)]
        void MouseUp(short Button, short Shift, [ComAliasName("StdType.OLE_XPOS_PIXELS")] int X, [ComAliasName("StdType.OLE_YPOS_PIXELS")] int Y);
        /// <summary>
        /// KeyDown and KeyUp take the key code by ref and the shift state by value, so only the key
        /// code can be handed back to the control.
        /// </summary>
        [DispId(-602), MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        void KeyDown(ref short KeyCode, short Shift);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(-603)]
        void KeyPress(ref short KeyAscii);
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall), DispId(-604)]
        void KeyUp(ref short KeyCode, short Shift);
    }

    /// <summary>
    /// ComEventInterface links this .NET event interface to _DVslideEvents and to
    /// _DVslideEvents_EventProvider, so the runtime creates the provider and hands it the add and
    /// remove calls; ComVisible false keeps the interface out of COM's view.
    /// </summary>
    [ComVisible(false), ComEventInterface(typeof(_DVslideEvents), typeof(_DVslideEvents_EventProvider))]
    public interface _DVslideEvents_Event
    {
        event _DVslideEvents_ChangeEventHandler Change;
        event _DVslideEvents_ScrollEventHandler Scroll;
        event _DVslideEvents_MouseDownEventHandler MouseDown;
        event _DVslideEvents_MouseMoveEventHandler MouseMove;
        event _DVslideEvents_MouseUpEventHandler MouseUp;
        event _DVslideEvents_KeyDownEventHandler KeyDown;
        event _DVslideEvents_KeyPressEventHandler KeyPress;
        event _DVslideEvents_KeyUpEventHandler KeyUp;
    }

    /// <summary>
    /// Object the control calls back on; ClassInterface None leaves _DVslideEvents as the only
    /// interface COM sees on it. Each helper gets just one delegate field set, so its methods for
    /// the other seven events find null and return without doing anything.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DVslideEvents_SinkHelper : _DVslideEvents
    {
        /// <summary>
        /// Cookie returned by Advise; Unadvise needs it to detach this helper.
        /// </summary>
        public int m_dwCookie;
        /// <summary>
        /// The delegate fields are public so the provider can set one after Advise; in the shown
        /// code only the field matching the add_ method is set, and the others stay null.
        /// </summary>
        public _DVslideEvents_ChangeEventHandler m_ChangeDelegate;
        public _DVslideEvents_KeyDownEventHandler m_KeyDownDelegate;
        public _DVslideEvents_KeyPressEventHandler m_KeyPressDelegate;
        public _DVslideEvents_KeyUpEventHandler m_KeyUpDelegate;
        public _DVslideEvents_MouseDownEventHandler m_MouseDownDelegate;
        public _DVslideEvents_MouseMoveEventHandler m_MouseMoveDelegate;
        public _DVslideEvents_MouseUpEventHandler m_MouseUpDelegate;
        public _DVslideEvents_ScrollEventHandler m_ScrollDelegate;

        /// <summary>
        /// Because the constructor is internal, only code in this assembly, such as the provider,
        /// can create helpers, and each one starts with cookie 0 and no delegates.
        /// </summary>
        internal _DVslideEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
            this.m_KeyUpDelegate = null;
            this.m_KeyPressDelegate = null;
            this.m_KeyDownDelegate = null;
            this.m_MouseUpDelegate = null;
            this.m_MouseMoveDelegate = null;
            this.m_MouseDownDelegate = null;
            this.m_ScrollDelegate = null;
            this.m_ChangeDelegate = null;
        }

        /// <summary>
        /// The control calls every method of the interface on each advised sink, so each forwarding
        /// method checks its own delegate for null before calling it.
        /// </summary>
        public void Change()
        {
            if (this.m_ChangeDelegate != null)
            {
                this.m_ChangeDelegate();
            }
        }

        /// <summary>
        /// The key code is passed by ref so a handler can change or clear it and the control sees
        /// the new value.
        /// </summary>
        public void KeyDown(ref short KeyCode, short Shift)
        {
            if (this.m_KeyDownDelegate != null)
            {
                this.m_KeyDownDelegate(ref KeyCode, Shift);
            }
        }

        /// <summary>
        /// A handler may change KeyAscii, for example set it to 0, and the change goes back to the
        /// control through the ref argument.
        /// </summary>
        public void KeyPress(ref short KeyAscii)
        {
            if (this.m_KeyPressDelegate != null)
            {
                this.m_KeyPressDelegate(ref KeyAscii);
            }
        }

        /// <summary>
        /// KeyCode goes to the handler by ref as in KeyDown, while Shift is a copy the handler
        /// cannot send back.
        /// </summary>
        public void KeyUp(ref short KeyCode, short Shift)
        {
            if (this.m_KeyUpDelegate != null)
            {
                this.m_KeyUpDelegate(ref KeyCode, Shift);
            }
        }

        /// <summary>
        /// Button, Shift, X and Y reach the delegate unchanged; the helper does no coordinate
        /// conversion.
        /// </summary>
        public void MouseDown(short Button, short Shift, int X, int Y)
        {
            if (this.m_MouseDownDelegate != null)
            {
                this.m_MouseDownDelegate(Button, Shift, X, Y);
            }
        }

        /// <summary>
        /// MouseMove forwards the same four values as MouseDown, with the same null check.
        /// </summary>
        public void MouseMove(short Button, short Shift, int X, int Y)
        {
            if (this.m_MouseMoveDelegate != null)
            {
                this.m_MouseMoveDelegate(Button, Shift, X, Y);
            }
        }

        public void MouseUp(short Button, short Shift, int X, int Y)
        {
            if (this.m_MouseUpDelegate != null)
            {
                this.m_MouseUpDelegate(Button, Shift, X, Y);
            }
        }

        /// <summary>
        /// Scroll, like Change, only signals the delegate and passes no data.
        /// </summary>
        public void Scroll()
        {
            if (this.m_ScrollDelegate != null)
            {
                this.m_ScrollDelegate();
            }
        }

    }

    internal sealed partial class _DVslideEvents_EventProvider : _DVslideEvents_Event, IDisposable
    {
        /// <summary>
        /// Holds one sink helper per active subscription, mixed across all eight events; it is
        /// created and dropped together with m_ConnectionPoint.
        /// </summary>
        private ArrayList m_aEventSinkHelpers = null;
        /// <summary>
        /// The add_ methods test this field for null to decide whether Init must run first.
        /// </summary>
        private UCOMIConnectionPoint m_ConnectionPoint = null;
        /// <summary>
        /// Set once in the constructor and never cleared, so Init can look up the connection point
        /// again after the last handler is removed.
        /// </summary>
        private UCOMIConnectionPointContainer m_ConnectionPointContainer = null;

        /// <summary>
        /// Nothing is advised here; the first add_ call is what connects to the control.
        /// </summary>
        public _DVslideEvents_EventProvider(object pContainer)
        {
            // The cast fails at once with InvalidCastException if the object passed in does not
            // implement the connection point container interface.
            this.m_ConnectionPointContainer = (UCOMIConnectionPointContainer) pContainer;
        }


        /// <summary>
        /// Runs lazily from the first add_ call while the lock is held, so the connection point and
        /// the helper list are created together and stay null until a handler is attached.
        /// </summary>
        private void Init()
        {
            // If the control has no connection point for this interface, FindConnectionPoint fails
            // and throws, and m_ConnectionPoint stays null.
            UCOMIConnectionPoint pPoint = null;
            // The byte array is the little-endian layout of the _DVslideEvents interface GUID, so
            // this looks up the connection point for the event interface declared above; the two
            // must stay in step.
            Guid iidVslide = new Guid(new byte[] { 0xe7, 0x3b, 0xe3, 0xaf, 0xfc, 0x6d, 0x1d, 0x10, 0x85, 0xf5, 110, 0xba, 30, 0xe9, 0x3a, 0xf4 });
            this.m_ConnectionPointContainer.FindConnectionPoint(ref iidVslide, out pPoint);
            this.m_ConnectionPoint = pPoint;
            // The list is created only after the lookup succeeds, so the two fields become
            // non-null together.
            this.m_aEventSinkHelpers = new ArrayList();
        }

        /// <summary>
        /// add_Change runs the sequence every add_ method below shares: lazy Init, a new helper,
        /// Advise, then the cookie and the one delegate field are stored and the helper is added to
        /// the list.
        /// </summary>
        public void add_Change(_DVslideEvents_ChangeEventHandler handler)
        {
            // Locking on the instance keeps Init, Advise and the list change atomic against other
            // add_ and remove_ calls on this provider.
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _DVslideEvents_SinkHelper helper = new _DVslideEvents_SinkHelper();
                int pdwCookie = 0;
                // Every handler gets its own sink helper and Advise cookie, so the control calls
                // each subscriber separately and one remove_ call detaches exactly one
                // subscription.
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                // The cookie is stored on the helper because Unadvise in the matching remove_
                // method needs it to end that subscription.
                helper.m_dwCookie = pdwCookie;
                // The delegate is assigned after Advise, so a Change callback that arrives between
                // the two finds the field null and is skipped.
                helper.m_ChangeDelegate = handler;
                // If Advise throws, the helper never reaches the list, and the finally block still
                // releases the lock.
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same sequence as add_Change, but the handler goes into m_KeyDownDelegate, so this
        /// helper's KeyDown reaches only this handler.
        /// </summary>
        public void add_KeyDown(_DVslideEvents_KeyDownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _DVslideEvents_SinkHelper helper = new _DVslideEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_KeyDownDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The helper's KeyPress passes the ref KeyAscii straight through to this handler.
        /// </summary>
        public void add_KeyPress(_DVslideEvents_KeyPressEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _DVslideEvents_SinkHelper helper = new _DVslideEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_KeyPressDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps as add_KeyDown, storing the handler in m_KeyUpDelegate.
        /// </summary>
        public void add_KeyUp(_DVslideEvents_KeyUpEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _DVslideEvents_SinkHelper helper = new _DVslideEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_KeyUpDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Whichever add_ method runs first, mouse or otherwise, creates the single connection
        /// point that every event type then shares.
        /// </summary>
        public void add_MouseDown(_DVslideEvents_MouseDownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _DVslideEvents_SinkHelper helper = new _DVslideEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_MouseDownDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Each MouseMove subscription gets its own helper, so two handlers mean the control calls
        /// two sinks for each move.
        /// </summary>
        public void add_MouseMove(_DVslideEvents_MouseMoveEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _DVslideEvents_SinkHelper helper = new _DVslideEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_MouseMoveDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps, storing the handler in m_MouseUpDelegate.
        /// </summary>
        public void add_MouseUp(_DVslideEvents_MouseUpEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _DVslideEvents_SinkHelper helper = new _DVslideEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_MouseUpDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same steps, storing the handler in m_ScrollDelegate.
        /// </summary>
        public void add_Scroll(_DVslideEvents_ScrollEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                if (this.m_ConnectionPoint == null)
                {
                    this.Init();
                }
                _DVslideEvents_SinkHelper helper = new _DVslideEvents_SinkHelper();
                int pdwCookie = 0;
                this.m_ConnectionPoint.Advise(helper, out pdwCookie);
                helper.m_dwCookie = pdwCookie;
                helper.m_ScrollDelegate = handler;
                this.m_aEventSinkHelpers.Add(helper);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        public void Dispose()
        {
            // Dispose calls the type's non-public Finalize through reflection and then suppresses
            // finalization, so that cleanup runs at most once.
            this.GetType().GetMethod("Finalize", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// remove_Change detaches at most one subscription; if nothing matches, the list and the
        /// connection point are left as they were.
        /// </summary>
        public void remove_Change(_DVslideEvents_ChangeEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                // m_aEventSinkHelpers is null before the first add_ call and after the last
                // handler is removed; a remove_ call in either state finds no helper and does
                // nothing.
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                // For example, with helpers [Scroll, Change] count is 2; the Change helper at
                // index 1 is removed and unadvised, count <= 1 is false, so the connection point
                // stays open for the Scroll helper.
                for (int i = 0; i < count; i++)
                {
                    // Helpers for other events have a null m_ChangeDelegate and are skipped by the
                    // test below. Delegate Equals compares target and method, so a newly built
                    // delegate for the same method and object still matches.
                    _DVslideEvents_SinkHelper helper = (_DVslideEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    // Only the first helper whose delegate equals the handler is removed, so a
                    // handler added twice needs two removals before it stops firing.
                    if ((helper.m_ChangeDelegate != null) && helper.m_ChangeDelegate.Equals(handler))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        // The helper is taken out of the list before Unadvise; if Unadvise throws,
                        // the list no longer holds it while the control may still call it.
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        // count was read before RemoveAt, so a value of 1 means the list is now
                        // empty; the connection point is then released and both fields are nulled
                        // so the next add_ call runs Init again.
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        // The loop stops right after RemoveAt, so it never reads the shifted
                        // indices with the old count.
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same scan as remove_Change, matching on m_KeyDownDelegate; removing the last helper of
        /// any type releases the connection point.
        /// </summary>
        public void remove_KeyDown(_DVslideEvents_KeyDownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _DVslideEvents_SinkHelper helper = (_DVslideEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_KeyDownDelegate != null) && helper.m_KeyDownDelegate.Equals(handler))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same scan, matching on m_KeyPressDelegate.
        /// </summary>
        public void remove_KeyPress(_DVslideEvents_KeyPressEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _DVslideEvents_SinkHelper helper = (_DVslideEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_KeyPressDelegate != null) && helper.m_KeyPressDelegate.Equals(handler))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same scan, matching on m_KeyUpDelegate.
        /// </summary>
        public void remove_KeyUp(_DVslideEvents_KeyUpEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _DVslideEvents_SinkHelper helper = (_DVslideEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_KeyUpDelegate != null) && helper.m_KeyUpDelegate.Equals(handler))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same scan, matching on m_MouseDownDelegate.
        /// </summary>
        public void remove_MouseDown(_DVslideEvents_MouseDownEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _DVslideEvents_SinkHelper helper = (_DVslideEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_MouseDownDelegate != null) && helper.m_MouseDownDelegate.Equals(handler))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same scan, matching on m_MouseMoveDelegate.
        /// </summary>
        public void remove_MouseMove(_DVslideEvents_MouseMoveEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _DVslideEvents_SinkHelper helper = (_DVslideEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_MouseMoveDelegate != null) && helper.m_MouseMoveDelegate.Equals(handler))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same scan, matching on m_MouseUpDelegate.
        /// </summary>
        public void remove_MouseUp(_DVslideEvents_MouseUpEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _DVslideEvents_SinkHelper helper = (_DVslideEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_MouseUpDelegate != null) && helper.m_MouseUpDelegate.Equals(handler))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Same scan, matching on m_ScrollDelegate; the last removal nulls both fields so that a
        /// later add_Scroll runs Init again.
        /// </summary>
        public void remove_Scroll(_DVslideEvents_ScrollEventHandler handler)
        {
            Monitor.Enter(this);
            try
            {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                for (int i = 0; i < count; i++)
                {
                    _DVslideEvents_SinkHelper helper = (_DVslideEvents_SinkHelper) this.m_aEventSinkHelpers[i];
                    if ((helper.m_ScrollDelegate != null) && helper.m_ScrollDelegate.Equals(handler))
                    {
                        this.m_aEventSinkHelpers.RemoveAt(i);
                        this.m_ConnectionPoint.Unadvise(helper.m_dwCookie);
                        if (count <= 1)
                        {
                            Marshal.ReleaseComObject(this.m_ConnectionPoint);
                            this.m_ConnectionPoint = null;
                            this.m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(this);
            }
        }
    }

    /// <summary>
    /// These delegates are not visible to COM; they are used only by the .NET event plumbing.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DVslideEvents_ChangeEventHandler();

    /// <summary>
    /// This signature matches _DVslideEvents.KeyDown, so the sink helper can pass its arguments
    /// straight through, ref included.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DVslideEvents_KeyDownEventHandler(ref short KeyCode, short Shift);

    [ComVisible(false)]
    public delegate void _DVslideEvents_KeyPressEventHandler(ref short KeyAscii);

    [ComVisible(false)]
    public delegate void _DVslideEvents_KeyUpEventHandler(ref short KeyCode, short Shift);

    /// <summary>
    /// ComAliasName keeps the pixel typedefs from the event interface on the X and Y parameters of
    /// the mouse delegates.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DVslideEvents_MouseDownEventHandler(short Button, short Shift, [ComAliasName("StdType.OLE_XPOS_PIXELS")] int X, [ComAliasName("StdType.OLE_YPOS_PIXELS")] int Y);

    [ComVisible(false)]
    public delegate void _DVslideEvents_MouseMoveEventHandler(short Button, short Shift, [ComAliasName("StdType.OLE_XPOS_PIXELS")] int X, [ComAliasName("StdType.OLE_YPOS_PIXELS")] int Y);

    [ComVisible(false)]
    public delegate void _DVslideEvents_MouseUpEventHandler(short Button, short Shift, [ComAliasName("StdType.OLE_XPOS_PIXELS")] int X, [ComAliasName("StdType.OLE_YPOS_PIXELS")] int Y);

    /// <summary>
    /// Scroll handlers, like Change handlers, take no parameters.
    /// </summary>
    [ComVisible(false)]
    public delegate void _DVslideEvents_ScrollEventHandler();
}

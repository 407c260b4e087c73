/*
 * Tests the ActiveX wrapper event plumbing for the slider and the graph object. The multicaster
 * tests call sink methods directly, checking that each wrapper raises its own events with itself
 * as sender and that changed ref arguments come back. The provider tests create the event provider
 * named by the event interface's ComEventInterface attribute over a fake connection-point
 * container. They check that adding a handler advises a sink for that event and that the sink
 * reaches the handler. They also check that removing the handler unadvises its cookie and that
 * Dispose unadvises every sink.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using AxSolmeTo;
using AxVslideLib;
using Xunit;

namespace DN9340.Tests
{
    public class ComWrapperTests
    {
        // Stands in for the OCX: a connection-point container with one connection point, for the
        // event interface IID it is given, which keeps the advised sinks by cookie.
        private sealed class Ocx : UCOMIConnectionPointContainer, UCOMIConnectionPoint
        {
            /// <summary>
            /// The IID of the event interface this fake serves; FindConnectionPoint compares every
            /// request against it.
            /// </summary>
            private readonly Guid m_iid;
            /// <summary>
            /// Cookies start at 100 and rise by one per Advise, which is why the tests expect 100
            /// and 101.
            /// </summary>
            private int m_nextCookie = 100;
            /// <summary>
            /// The sinks still advised, by cookie; the tests call each of them to simulate the
            /// control firing an event.
            /// </summary>
            public readonly Dictionary<int, object> Sinks = new Dictionary<int, object>();
            /// <summary>
            /// Every cookie passed to Unadvise, in call order, kept after its sink has left Sinks.
            /// </summary>
            public readonly List<int> Unadvised = new List<int>();

            public Ocx(Type eventInterface) { m_iid = eventInterface.GUID; }

            public void FindConnectionPoint(ref Guid riid, out UCOMIConnectionPoint ppCP)
            {
                // A request for any other IID throws a COMException with HRESULT 0x80040200, so a
                // provider built for the wrong interface fails instead of advising.
                if (riid != m_iid)
                    throw new COMException("CONNECT_E_NOCONNECTION", unchecked((int) 0x80040200));
                ppCP = this;
            }
            public void EnumConnectionPoints(out UCOMIEnumConnectionPoints ppEnum) { throw new NotSupportedException(); }
            public void GetConnectionInterface(out Guid pIID) { pIID = m_iid; }
            public void GetConnectionPointContainer(out UCOMIConnectionPointContainer ppCPC) { ppCPC = this; }
            public void Advise(object pUnkSink, out int pdwCookie) { pdwCookie = m_nextCookie++; Sinks.Add(pdwCookie, pUnkSink); }
            public void Unadvise(int dwCookie) { Unadvised.Add(dwCookie); Sinks.Remove(dwCookie); }
            public void EnumConnections(out UCOMIEnumConnections ppEnum) { throw new NotSupportedException(); }
        }

        // The provider the runtime would create for += on the coclass, read from ComEventInterface.
        private static T Provider<T>(Ocx ocx)
        {
            // The provider type comes from the ComEventInterface attribute on the _Event
            // interface, and it is created with the fake as its connection-point container.
            Type provider = typeof(T).GetCustomAttribute<ComEventInterfaceAttribute>().EventProvider;
            return (T) Activator.CreateInstance(provider, ocx);
        }

        [Fact]
        public void SliderMulticaster_RaisesWrapperEventsWithWrapperAsSender()
        {
            AxVSlider slider = new AxVSlider();
            // The multicaster is built around the wrapper, and calling its methods stands in for
            // the control firing events.
            AxVSliderEventMulticaster sink = new AxVSliderEventMulticaster(slider);
            var got = new List<string>();
            slider.Change += (o, e) => got.Add("Change " + (o == slider));
            slider.MouseDownEvent += (o, e) => got.Add("MouseDown " + (o == slider) + " " + e.button + " " + e.x + "," + e.y);
            sink.Change();
            // The arguments map to button 1, shift 0, x 10 and y 20, and the handler reads button,
            // x and y.
            sink.MouseDown(1, 0, 10, 20);
            Assert.Equal(new[] { "Change True", "MouseDown True 1 10,20" }, got);
        }

        [Fact]
        public void SliderMulticaster_KeyArgumentsComeBackChanged()
        {
            AxVSlider slider = new AxVSlider();
            AxVSliderEventMulticaster sink = new AxVSliderEventMulticaster(slider);
            slider.KeyPressEvent += (o, e) => e.keyAscii = (short) 'X';
            slider.KeyDownEvent += (o, e) => e.keyCode = (short) (e.keyCode + e.shift);
            short ascii = (short) 'a', code = 38;
            // The KeyPress handler sets 'X', and the KeyDown handler adds shift to keyCode, 38 + 2
            // = 40. The asserts show both values come back through the ref arguments.
            sink.KeyPress(ref ascii);
            sink.KeyDown(ref code, 2);
            Assert.Equal((short) 'X', ascii);
            Assert.Equal((short) 40, code);
        }

        [Fact]
        public void GraphMulticaster_RaisesWrapperEventsWithWrapperAsSender()
        {
            AxOBRINO_GraphObject graph = new AxOBRINO_GraphObject();
            AxOBRINO_GraphObjectEventMulticaster sink = new AxOBRINO_GraphObjectEventMulticaster(graph);
            var got = new List<string>();
            graph.FilterGainChanged += (o, e) => got.Add("Gain " + (o == graph) + " " + e.sChannel + " " + e.lType + " " + e.snDx + " " + e.fGain);
            graph.MouseUpEvent += (o, e) => got.Add("MouseUp " + (o == graph));
            // The arguments map to sChannel 1, lType 3, snDx 2 and fGain -4.5, as the expected
            // text shows.
            sink.FilterGainChanged(1, 3, 2, -4.5f);
            sink.MouseUp();
            Assert.Equal(new[] { "Gain True 1 3 2 -4.5", "MouseUp True" }, got);
        }

        [Fact]
        public void SliderProvider_AdvisesSinkReachingHandler_AndUnadvisesItsCookie()
        {
            Ocx ocx = new Ocx(typeof(VslideLib._DVslideEvents));
            var events = Provider<VslideLib._DVslideEvents_Event>(ocx);
            var got = new List<string>();
            VslideLib._DVslideEvents_KeyPressEventHandler first = (ref short k) => { got.Add("first " + (char) k); k = (short) 'X'; };
            VslideLib._DVslideEvents_ChangeEventHandler second = () => got.Add("second");
            events.KeyPress += first;
            events.Change += second;
            // Each event added gets its own sink and cookie: KeyPress gets 100 and Change gets
            // 101.
            Assert.Equal(new[] { 100, 101 }, ocx.Sinks.Keys);
            short key = (short) 'a';
            // Each sink is given both calls, yet got holds one entry of each, so the KeyPress sink
            // reaches only first and the Change sink only second. first sees 'a' and sets key to
            // 'X'.
            foreach (VslideLib._DVslideEvents sink in ocx.Sinks.Values) { sink.KeyPress(ref key); sink.Change(); }
            Assert.Equal((short) 'X', key);
            // Removing the only KeyPress handler unadvises cookie 100. The Change sink stays, so
            // the next round adds only "second" and key stays 'X'.
            events.KeyPress -= first;
            Assert.Equal(new[] { 100 }, ocx.Unadvised);
            foreach (VslideLib._DVslideEvents sink in ocx.Sinks.Values) { sink.KeyPress(ref key); sink.Change(); }
            Assert.Equal(new[] { "first a", "second", "second" }, got);
        }

        [Fact]
        public void GraphProvider_AdvisesSinkReachingHandler_AndUnadvisesItsCookie()
        {
            Ocx ocx = new Ocx(typeof(SolmeTo._IOBRINO_GraphObjectEvents));
            var events = Provider<SolmeTo._IOBRINO_GraphObjectEvents_Event>(ocx);
            var got = new List<string>();
            SolmeTo._IOBRINO_GraphObjectEvents_FilterGainChangedEventHandler first = (c, t, b, g) => got.Add("gain " + c + " " + t + " " + b + " " + g);
            // The band and gain arrays arrive as objects and are cast back, and the handler reads
            // index 1 of each.
            SolmeTo._IOBRINO_GraphObjectEvents_MultiBandGraphicEQChangeEventHandler second = (c, b, g) => got.Add("bands " + c + " " + ((short[]) b)[1] + " " + ((float[]) g)[1]);
            events.FilterGainChanged -= first;   // nothing added yet: does nothing
            events.FilterGainChanged += first;
            events.MultiBandGraphicEQChange += second;
            foreach (SolmeTo._IOBRINO_GraphObjectEvents sink in ocx.Sinks.Values) sink.FilterGainChanged(1, 3, 2, -4.5f);
            // After this removal only the band sink is left, so the gain call with 0 adds nothing
            // and the band call adds "bands 0 5 2.5".
            events.FilterGainChanged -= first;
            Assert.Equal(new[] { 100 }, ocx.Unadvised);
            foreach (SolmeTo._IOBRINO_GraphObjectEvents sink in ocx.Sinks.Values) { sink.FilterGainChanged(1, 3, 2, 0f); sink.MultiBandGraphicEQChange(0, new short[] { 4, 5 }, new float[] { -3f, 2.5f }); }
            Assert.Equal(new[] { "gain 1 3 2 -4.5", "bands 0 5 2.5" }, got);
        }

        [Fact]
        public void Providers_DisposeUnadvisesEverySink()
        {
            Ocx slider = new Ocx(typeof(VslideLib._DVslideEvents));
            var sliderEvents = Provider<VslideLib._DVslideEvents_Event>(slider);
            sliderEvents.Change += () => { };
            sliderEvents.Scroll += () => { };
            ((IDisposable) sliderEvents).Dispose();
            Ocx graph = new Ocx(typeof(SolmeTo._IOBRINO_GraphObjectEvents));
            var graphEvents = Provider<SolmeTo._IOBRINO_GraphObjectEvents_Event>(graph);
            graphEvents.MouseUp += () => { };
            graphEvents.FilterQChanged += (c, t, b, q) => { };
            ((IDisposable) graphEvents).Dispose();
            // Dispose unadvises both cookies each provider had advised, in advise order.
            Assert.Equal(new[] { 100, 101 }, slider.Unadvised);
            Assert.Equal(new[] { 100, 101 }, graph.Unadvised);
        }
    }
}

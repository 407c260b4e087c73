/*
 * Each multicaster takes its wrapper in the constructor, and its methods are called here directly
 * with fixed arguments. Every wrapper event has a handler that prints what arrives, so the output
 * lines follow the order of the calls. The key handlers also write new values into their event
 * args, and the value of key printed after a call shows what the ref argument holds on return.
 */
using System;
using AxSolmeTo;
using AxVslideLib;

namespace ComWrappers
{
    // Creates each ActiveX wrapper with its event multicaster (the sink the OCX would call) and
    // fires one event of each kind. The wrappers are never put on a form: under Mono there is no
    // COM, so no OCX is created and a form holding a wrapper cannot be shown.
    internal static class Program
    {
        private static void Main()
        {
            AxVSlider slider = new AxVSlider();
            AxVSliderEventMulticaster s = new AxVSliderEventMulticaster(slider);
            slider.Change += (o, e) => Console.WriteLine("Slider Change from {0}", o.GetType().Name);
            slider.Scroll += (o, e) => Console.WriteLine("Slider Scroll from {0}", o.GetType().Name);
            slider.KeyDownEvent += (o, e) => { Console.WriteLine("Slider KeyDown keyCode={0} shift={1}", e.keyCode, e.shift); e.keyCode = 0; };
            slider.KeyPressEvent += (o, e) => { Console.WriteLine("Slider KeyPress keyAscii={0}", e.keyAscii); e.keyAscii = (short) 'X'; };
            slider.KeyUpEvent += (o, e) => Console.WriteLine("Slider KeyUp keyCode={0} shift={1}", e.keyCode, e.shift);
            slider.MouseDownEvent += (o, e) => Console.WriteLine("Slider MouseDown button={0} x={1} y={2}", e.button, e.x, e.y);
            slider.MouseMoveEvent += (o, e) => Console.WriteLine("Slider MouseMove button={0} x={1} y={2}", e.button, e.x, e.y);
            slider.MouseUpEvent += (o, e) => Console.WriteLine("Slider MouseUp button={0} x={1} y={2}", e.button, e.x, e.y);
            s.Change();
            s.Scroll();
            // One short is reused for the three ref calls: 38 with shift 1 for KeyDown, 'a' (97)
            // for KeyPress, then 38 with shift 0 for KeyUp.
            short key = 38;
            s.KeyDown(ref key, 1);
            Console.WriteLine("  keyCode back to the OCX: {0}", key);
            key = (short) 'a';
            s.KeyPress(ref key);
            // The cast back to char prints a letter; the KeyPress handler puts 'X' into keyAscii.
            Console.WriteLine("  keyAscii back to the OCX: {0}", (char) key);
            key = 38;
            s.KeyUp(ref key, 0);
            s.MouseDown(1, 0, 10, 20);
            s.MouseMove(1, 0, 11, 25);
            s.MouseUp(1, 0, 12, 30);

            AxOBRINO_GraphObject graph = new AxOBRINO_GraphObject();
            AxOBRINO_GraphObjectEventMulticaster g = new AxOBRINO_GraphObjectEventMulticaster(graph);
            graph.FilterGainChanged += (o, e) => Console.WriteLine("Graph FilterGainChanged from {0} ch={1} type={2} band={3} gain={4}", o.GetType().Name, e.sChannel, e.lType, e.snDx, e.fGain);
            graph.FilterFrequencyChanged += (o, e) => Console.WriteLine("Graph FilterFrequencyChanged ch={0} type={1} band={2} freq={3}", e.sChannel, e.lType, e.snDx, e.fFrequency);
            graph.FilterQChanged += (o, e) => Console.WriteLine("Graph FilterQChanged ch={0} type={1} band={2} q={3}", e.sChannel, e.lType, e.snDx, e.fQ);
            graph.DynamicsBandGainChanged += (o, e) => Console.WriteLine("Graph DynamicsBandGainChanged ch={0} band={1} gain={2} hi={3}", e.cChannel, e.snDx, e.fGain, e.bHighBand);
            // The band and gain arrays are cast back to short[] and float[], the types passed to
            // MultiBandGraphicEQChange below.
            graph.MultiBandGraphicEQChange += (o, e) => Console.WriteLine("Graph MultiBandGraphicEQChange ch={0} bands={1} gains={2}", e.sChannel, string.Join(",", (short[]) e.avnBands), string.Join(",", (float[]) e.avfGains));
            graph.MouseUpEvent += (o, e) => Console.WriteLine("Graph MouseUp from {0}", o.GetType().Name);
            // The arguments are channel 1, type 3, band 2 and the value, the order in which the
            // handlers print them.
            g.FilterGainChanged(1, 3, 2, -4.5f);
            g.FilterFrequencyChanged(1, 3, 2, 1000f);
            g.FilterQChanged(1, 3, 2, 1.4f);
            // The arguments are channel 0, band 1, gain 6 and true for the high band.
            g.DynamicsBandGainChanged(0, 1, 6f, true);
            g.MultiBandGraphicEQChange(0, new short[] { 4, 5, 6 }, new float[] { -3f, 0f, 2.5f });
            g.MouseUp();
        }
    }
}

/*
 * Drives a unit's five channel pages against a simulated unit server over loopback. It checks that
 * edits in page controls reach the server's channel bytes, and that values read from the unit
 * reach the controls. Pages builds the pages with window handles, Nth picks controls by position,
 * and Wait polls because writes travel on the comms thread. The meter test feeds a fixed packet
 * straight to ChannelPage.MeterValue without any server.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DN9340_UI;
using DN9340Managed;
using DN9340Unit;
using EthernetCommsAddIn;
using KTControls;
using KTMidas;
using KTMidas.Comms;
using Xunit;

namespace DN9340.Tests
{
    public class PagesTests
    {
        // The pages as a shown window has them: with handles, so that model events from the comms
        // thread are posted to this thread rather than run on their own.
        private static ChannelPage[] Pages(CDN9340 unit, short channel)
        {
            ChannelPage[] pages = ChannelPage.CreatePages(unit.Memory, channel, Enumerable.Range(0, 5).Select(i => new TabPage()).ToArray());
            foreach (ChannelPage page in pages)
                Assert.NotEqual(IntPtr.Zero, page.Handle);
            return pages;
        }

        private static T Nth<T>(Control page, int n) where T : Control
        {
            // Index n counts controls of type T placed directly on the page first, then those
            // inside group boxes, in control order; moving a control into or out of a GroupBox
            // shifts the indices the tests use.
            return page.Controls.OfType<T>().Concat(page.Controls.OfType<GroupBox>().SelectMany(g => g.Controls.OfType<T>())).ElementAt(n);
        }

        private static bool Wait(Func<bool> done)
        {
            // Polls up to 40 times at 50 ms, about two seconds, and returns the final check;
            // callers here ignore it and let the later asserts report the failure.
            for (int i = 0; i < 40 && !done(); i++)
                Thread.Sleep(50);
            return done();
        }

        [Fact]
        public void EachPageSetsItsValueOnTheUnit()
        {
            UnitState state = new UnitState(1, 0, "Stage Left");
            UnitServer server = new UnitServer(IPAddress.Loopback, 0, new[] { state });
            server.Start();
            CDN9340 unit = TestUnits.Connect(TestUnits.Socket(server.Port), 1);
            try
            {
                ChannelPage[] pages = Pages(unit, 2);
                // UI channel 2 is index 1 in the server's working memory, where channels are
                // zero-based.
                byte[] c = state.Working.Channel[1];
                foreach (ChannelPage page in pages)
                    page.UpdateFromModel();
                Nth<KTNumeric>(pages[0], 0).Value = 6.5m;                 // gain
                Nth<KTNumeric>(pages[1], 0).Value = 1;                    // filters used
                Nth<KTNumeric>(pages[2], 1).Value = 4.5m;                 // band 1 level
                Nth<KTCheckBox>(pages[3], 2).Checked = false;             // graphic band 1 out
                Nth<KTNumeric>(pages[4], 0).Value = 200;                  // dynamic band 1 frequency
                // Raw values in these tests: gain 2.0 dB is stored as 421 and 6.5 dB as 466, 10
                // counts per dB; band level -9.0 dB is 30 and 4.5 dB is 165, again 10 per dB.
                Wait(() => c[1] == (466 & 0xFF) && c[202] == 1 && c[101] == 165 && c[64] == 1 && c[156] == 70);
                // Gain is two bytes, high byte first: 466 gives 1 and 210.
                Assert.Equal(new[] { 466 >> 8, 466 & 0xFF, 1, 165, 1, 70 }, new[] { c[0], c[1], c[202], c[101], c[64], c[156] }.Select(b => (int)b));
                // The model also holds the new gain as a float, not only the server bytes.
                Assert.Equal(6.5f, unit.Memory.Channel(2).Gain);
            }
            finally
            {
                unit.Dispose();
                server.Stop();
            }
        }

        [Fact]
        public void PagesShowWhatGetAllReadsFromTheUnit()
        {
            UnitState state = new UnitState(1, 0, "Stage Left");
            byte[] c = state.Working.Channel[0];
            c[0] = 421 >> 8; c[1] = 421 & 0xFF;       // +2.0 dB
            c[101] = 30;                              // band 1 level -9.0 dB
            UnitServer server = new UnitServer(IPAddress.Loopback, 0, new[] { state });
            server.Start();
            CDN9340 unit = TestUnits.Connect(TestUnits.Socket(server.Port), 1);
            try
            {
                ChannelPage[] pages = Pages(unit, 1);
                // Reads the whole memory from the server before the two pages refresh their
                // controls.
                Assert.True(unit.Memory.GetAllValues());
                pages[0].UpdateFromModel();
                pages[2].UpdateFromModel();
                Assert.Equal(2.0m, Nth<KTNumeric>(pages[0], 0).Value);
                Assert.Equal(-9.0m, Nth<KTNumeric>(pages[2], 1).Value);
            }
            finally
            {
                unit.Dispose();
                server.Stop();
            }
        }

        [Theory]
        [InlineData(1, MeterData.ChanAInputData, 255)]     // 0 dB is the top of the meter
        [InlineData(1, MeterData.ChanAOutputData, 0xE8)]
        [InlineData(2, MeterData.ChanAInputData, 0xB0)]
        [InlineData(2, MeterData.ChanAInputClip, 1)]
        [InlineData(2, MeterData.ChanADynEQ2, 7)]
        public void MeterPacketItemsGoToTheirChannel(short channel, MeterData item, int expected)
        {
            byte[] data = { 0x00, 0, 0xE8, 0, 3, 4, 0xB0, 1, 0xFE, 0, 0, 7, 0 };
            // The same packet gives a different value for each channel and item, so the lookup
            // must pick the right slot for both.
            Assert.Equal(expected, ChannelPage.MeterValue(data, channel, item));
        }
    }
}

/*
 * Tests drive the system memories dialog against a simulated unit server (UnitBars). They call its
 * private click handlers through Priv and pump the message loop until the status bar, a progress
 * bar or a unit flag reaches the expected state. Each test opens the dialog on one unit, starts a
 * write, read or recall, and checks the status text, the unit's row or what the unit window then
 * holds.
 */
using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using DN9340_UI.SystemMemories;
using DN9340Unit;
using Xunit;

namespace DN9340.Tests
{
    public class MemoryTests
    {
        // The memory dialog on unit 1 (its channel-1 bar, as the fast-nav window passes it), with
        // every unit ticked.
        private static CKT_SystemMemories Open(UnitBars units)
        {
            CKT_SystemMemories dlg = new CKT_SystemMemories(new ArrayList { units.Bars[0] });
            dlg.Show();
            Application.DoEvents();
            Priv.Call(dlg, "mbtRW_SelectAll_Click", null, EventArgs.Empty);
            return dlg;
        }

        private static string Status(CKT_SystemMemories dlg)
        {
            return Priv.Get<StatusBar>(dlg, "m_StatusBar").Text;
        }

        [Fact]
        public void WriteAllReportsAFailedWriteAndRefusesToClose()
        {
            using (UnitBars units = new UnitBars(1, true))
            using (CKT_SystemMemories dlg = Open(units))
            {
                CKT_DGUnit row = (CKT_DGUnit)Priv.Get<ArrayList>(dlg, "m_arrRW_UnitList")[0];
                UnitState unit = units.Server[1];
                // The unit stops answering until user memory 1 has been tried (one step on the
                // memory bar), and answers again for the read of memory 1 that ends the unit.
                Monitor.Enter(unit);
                try
                {
                    Priv.Call(dlg, "m_btRW_WriteAllMemories_Click", null, EventArgs.Empty);
                    // Closing is tried while the write is still running, so the dialog staying
                    // visible is the "refuses to close" half of this test.
                    dlg.Close();
                    Assert.True(dlg.Visible);
                    ProgressBar memories = Priv.Get<ProgressBar>(dlg, "m_pbRW_MemoryProgress");
                    Assert.True(UnitBars.Pump(() => memories.Value == 1, 30000));
                }
                finally
                {
                    // Releasing in finally lets the unit answer again even when an assertion above
                    // throws.
                    Monitor.Exit(unit);
                }
                // After the failed write the dialog waits to retry; the row keeps its tick and
                // carries the failure comment.
                Assert.True(UnitBars.Pump(() => Status(dlg).StartsWith("Waiting to retry"), 15000));
                Assert.Equal("Failed to Write All Memories on U01", row.Comment);
                Assert.True(row.Ticked);

                // Cancel ends the retry wait, and Finished confirms the run is over before the
                // dialog and units are disposed.
                Priv.Call(dlg, "m_btRW_CancelReadWriteAll_Click", null, EventArgs.Empty);
                Assert.True(UnitBars.Pump(() => Status(dlg) == "Finished", 5000));
            }
        }

        [Fact]
        public void ReadAllReadsEachUserMemoryIntoTheComputer()
        {
            using (UnitBars units = new UnitBars(1, true))
            using (CKT_SystemMemories dlg = Open(units))
            {
                byte[] gain = units.Server[1].User[4].Channel[0];
                // Index 4 is USER 05; 431 splits into high byte 1 (431 >> 8) and low byte 175 (431
                // & 0xFF).
                gain[0] = 431 >> 8; gain[1] = 431 & 0xFF;     // USER 05, channel A: +3 dB
                Priv.Call(dlg, "m_btRW_ReadAllMemories_Click", null, EventArgs.Empty);
                // The status reaches U07 only after U05 has been read, so cancelling here still
                // leaves memory 5 copied.
                Assert.True(UnitBars.Pump(() => Status(dlg).EndsWith("Reading User Mem: U07"), 30000));
                Priv.Call(dlg, "m_btRW_CancelReadWriteAll_Click", null, EventArgs.Empty);
                Assert.True(UnitBars.Pump(() => Status(dlg) == "Finished", 10000));

                // Memory 5 must give channel 1 the +3 dB read from the unit, while memory 4,
                // untouched on the server, stays at 0 dB.
                units.Parents[0].Unit.LoadMemory(5);
                Assert.Equal(3.0F, units.Parents[0].Memory.Channel(1).Gain, 3);
                units.Parents[0].Unit.LoadMemory(4);
                Assert.Equal(0.0F, units.Parents[0].Memory.Channel(1).Gain, 3);
            }
        }

        // The memory dialog switches the unit's meter lights off while it works; the unit window
        // shows its meters again once the recall is done.
        [Fact]
        public void RecallLeavesTheUnitMetering()
        {
            using (UnitBars units = new UnitBars(1, true))
            using (CKT_SystemMemories dlg = Open(units))
            {
                Assert.True(units.Parents[0].Unit.Metering);
                Priv.Call(dlg, "m_btSR_RecallMemory_Click", null, EventArgs.Empty);
                Assert.True(UnitBars.Pump(() => Status(dlg) == "Finished", 15000));
                // A short extra pump gives the unit window time to switch its meters back on after
                // Finished appears.
                UnitBars.Pump(() => false, 500);
                Assert.True(units.Parents[0].Unit.Metering);
            }
        }
    }
}

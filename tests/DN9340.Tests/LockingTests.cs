/*
 * Builds units and answers dialogs for the unit-wide windows: function locking and passwords, the
 * global graphic EQ, and channel copy. UnitBars creates DN9340Parent windows with two nav bars
 * each, in the list form the dialogs take. With online set, it links them all through one socket
 * to a simulated unit server. ModalDriver answers any modal dialog the code under test raises, and
 * Priv reaches private fields and click handlers by name. Online tests pump the UI loop until the
 * server's unit state holds the expected bytes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DN9340Managed;
using DN9340Unit;
using DN9340_UI;
using DN9340_UI.GlobalGraphic;
using EthernetCommsAddIn;
using KTMidas;
using KTMidas.Comms;
using Xunit;

namespace DN9340.Tests
{
    /// <summary>
    /// Units as the fast-nav window joins them: a DN9340Parent per unit and its two nav bars.
    /// </summary>
    internal sealed class UnitBars : IDisposable
    {
        /// <summary>
        /// Parents and Bars line up: bars 2k and 2k+1 belong to Parents[k], for channels 1 and 2.
        /// </summary>
        public readonly List<DN9340Parent> Parents = new List<DN9340Parent>();
        /// <summary>
        /// Kept untyped because the dialogs are given an ArrayList of nav bars.
        /// </summary>
        public readonly ArrayList Bars = new ArrayList();

        /// <summary>
        /// Stays null unless the units were built online.
        /// </summary>
        public readonly UnitServer Server;

        /// <summary>The host's main window, which the unit windows are given as theApplication.</summary>
        private sealed class MainWindow : Form, IKT_Application
        {
            /// <summary>
            /// Every member returns null; the unit windows are only given this object as
            /// theApplication.
            /// </summary>
            public IKT_CommsManager CommsManager { get { return null; } }
            public IKT_GlobalDeviceList GlobalDeviceList { get { return null; } }
            public object ActiveDocument { get { return null; } }
        }
        /// <summary>
        /// One main window is shared by every UnitBars instance.
        /// </summary>
        private static readonly MainWindow s_Main = new MainWindow();

        /// <summary>
        /// With online set, the units are simulated ones on a server of their own, all on one
        /// socket, and go online as the host puts them (Get All).
        /// </summary>
        public UnitBars(int count, bool online = false)
        {
            CKT_Socket socket = null;
            if (online)
            {
                List<UnitState> states = new List<UnitState>();
                // Server units get addresses 1 to count, named "Unit n", the same addresses the
                // parents get below.
                for (byte i = 1; i <= count; i++)
                    states.Add(new UnitState(i, 0, "Unit " + i));
                Server = new UnitServer(IPAddress.Loopback, 0, states);
                Server.Start();
                // A single socket serves every unit, and the units are told apart by address.
                socket = TestUnits.Socket(Server.Port);
            }
            for (short i = 1; i <= count; i++)
            {
                DN9340Parent parent = new DN9340Parent();
                parent.Unit.Address = i;
                // Only the first unit is made the master.
                parent.MasterUnit = (1 == i);
                Parents.Add(parent);
                if (online)
                {
                    // Shown, as the host shows it: its pages then take the unit's events on
                    // this thread.
                    parent.theApplication = s_Main;
                    parent.Show();
                    parent.DevicePortConfiguration = TestUnits.Port(socket);
                    // Goes online after the port is set, reading the unit's values with Get All.
                    parent.GoOnline(KT_SynchroniseOption.ID_GETALL);
                }
                for (short ch = 1; ch <= 2; ch++)
                {
                    // Every bar shares the single fast-nav instance.
                    DN9340NavBar bar = new DN9340NavBar(DN9340FastNav.GetInstance());
                    bar.TargetForm = parent;
                    bar.ChannelNumber = ch;
                    bar.TargetChannel = parent.Memory.Channel(ch);
                    bar.TargetUnit = parent.Unit;
                    Bars.Add(bar);
                }
            }
        }

        public void Dispose()
        {
            // The unit windows are disposed before the server stops.
            foreach (DN9340Parent parent in Parents)
                parent.Dispose();
            if (Server != null)
                Server.Stop();
        }

        /// <summary>
        /// Lets the UI thread run until done() or about timeout ms have passed.
        /// </summary>
        public static bool Pump(Func<bool> done, int timeout = 5000)
        {
            // Each 20 ms step runs DoEvents to deliver queued UI work. The final done() check also
            // counts a condition met on the last step.
            for (int t = 0; t < timeout && !done(); t += 20)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }
    }

    /// <summary>
    /// Answers the modal dialogs a test opens: each time a new one is on top, Act gets it.
    /// </summary>
    internal sealed class ModalDriver : IDisposable
    {
        /// <summary>
        /// The caption of each distinct modal form, in the order each was first seen.
        /// </summary>
        public readonly List<string> Captions = new List<string>();
        private readonly System.Windows.Forms.Timer m_Timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Forms already handed to act. A form met again is passed with again set, so act can
        /// answer a second showing differently.
        /// </summary>
        private readonly List<Form> m_Seen = new List<Form>();

        public ModalDriver(Action<Form, bool> act)
        {
            m_Timer.Interval = 100;
            m_Timer.Tick += delegate
            {
                Form top = null;
                foreach (Form f in Application.OpenForms)
                    if (f.Modal && f.Visible) top = f;
                if (top == null) return;
                bool again = m_Seen.Contains(top);
                if (!again) { m_Seen.Add(top); Captions.Add(top.Text); }
                // Posted, so a dialog that act opens runs outside this tick (Mono does not
                // re-enter a busy timer).
                top.BeginInvoke((MethodInvoker)(() => act(top, again)));
            };
            m_Timer.Start();
        }

        public static ModalDriver Answer(DialogResult result)
        {
            // Setting DialogResult closes a modal dialog with that result, and this is done on
            // every visit.
            return new ModalDriver((f, again) => f.DialogResult = result);
        }

        public void Dispose()
        {
            m_Timer.Dispose();
        }
    }

    internal static class Priv
    {
        public static T Get<T>(object o, string name)
        {
            // Reads a private instance field found on the object's own runtime type; a wrong name
            // makes GetField return null and the call throw.
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }
    }

    public class LockingTests
    {
        /// <summary>
        /// Types into the dialog's password box and calls its button handler directly, with a null
        /// sender.
        /// </summary>
        private static void EnterPassword(CKT_FunctionLocking dlg, string text)
        {
            Priv.Get<TextBox>(dlg, "txtPassword").Text = text;
            Priv.Call(dlg, "btnPassword_Click", null, EventArgs.Empty);
        }

        [Theory]
        [InlineData("SECRET", true, "SECRET")]
        [InlineData("WRONG", false, "SECRET")]
        [InlineData("DN9340UN", false, "SECRET")]    // no reset code without the host's setting
        public void PasswordCheckOpensTheLocks(string entered, bool accepted, string passwordAfter)
        {
            // Both units carry the same password. A wrong entry leaves the locks panel disabled
            // and brings a "Password Error" box, which the driver answers with OK.
            using (UnitBars units = new UnitBars(2))
            using (ModalDriver driver = ModalDriver.Answer(DialogResult.OK))
            {
                units.Parents[0].Unit.Password = "SECRET";
                units.Parents[1].Unit.Password = "SECRET";
                using (CKT_FunctionLocking dlg = new CKT_FunctionLocking(units.Bars))
                {
                    EnterPassword(dlg, entered);
                    Assert.Equal(accepted, Priv.Get<Panel>(dlg, "pnlLocks").Enabled);
                    Assert.Equal(!accepted, driver.Captions.Contains("Password Error"));
                }
                // Checked after the dialog is disposed: none of the entries changes either unit's
                // password.
                Assert.Equal(passwordAfter, units.Parents[0].Unit.Password);
                Assert.Equal(passwordAfter, units.Parents[1].Unit.Password);
            }
        }

        [Theory]
        [InlineData("NEWPASS", "NEWPASS", "NEWPASS")]
        [InlineData("NEWPASS", "OTHER", "PASSWORD")]
        public void PasswordChangeNeedsMatchingEntries(string first, string second, string passwordAfter)
        {
            using (UnitBars units = new UnitBars(2))
            using (CKT_FunctionLocking dlg = new CKT_FunctionLocking(units.Bars))
            using (ModalDriver driver = new ModalDriver((f, again) =>
            {
                if (f is CKT_PassWord && !again)
                {
                    Priv.Get<TextBox>(f, "txtPassword1").Text = first;
                    Priv.Get<TextBox>(f, "txtPassword2").Text = second;
                    Priv.Call(f, "btnOK_Click", null, EventArgs.Empty);
                }
                else if (f is CKT_PassWord)
                    Priv.Call(f, "btnCancel_Click", null, EventArgs.Empty);
                else
                    f.DialogResult = DialogResult.OK;
            }))
            {
                // No password was set on these units, so the test expects "PASSWORD" to open the
                // dialog.
                EnterPassword(dlg, "PASSWORD");
                Priv.Call(dlg, "btnChangePassWord_Click", null, EventArgs.Empty);
                // Matching entries put the new password on both units; a mismatch shows "Password
                // Mismatch" and leaves both units at "PASSWORD".
                Assert.Equal(first != second, driver.Captions.Contains("Password Mismatch"));
                Assert.Equal(passwordAfter, units.Parents[0].Unit.Password);
                Assert.Equal(passwordAfter, units.Parents[1].Unit.Password);
            }
        }

        [Fact]
        public void LockBitsGoToEveryUnit()
        {
            using (UnitBars units = new UnitBars(2, true))
            using (CKT_FunctionLocking dlg = new CKT_FunctionLocking(units.Bars))
            {
                EnterPassword(dlg, "PASSWORD");
                // Two lock boxes are ticked, and OK sends the lock bytes to every unit over the
                // link.
                Priv.Get<CheckBox>(dlg, "cbGraphics").Checked = true;
                Priv.Get<CheckBox>(dlg, "cbFilters").Checked = true;
                Priv.Call(dlg, "btnOK_Click", null, EventArgs.Empty);
                UnitState one = units.Server[1], two = units.Server[2];
                // The bytes reach the server only as the UI loop runs, so the loop is pumped until
                // both units hold 9 at index 9; then indexes 9 and 10 are compared on each unit.
                UnitBars.Pump(() => one.FunctionLocks[9] == 9 && two.FunctionLocks[9] == 9);
                Assert.Equal(new byte[] { 9, 3 }, new[] { one.FunctionLocks[9], one.FunctionLocks[10] });
                Assert.Equal(new byte[] { 9, 3 }, new[] { two.FunctionLocks[9], two.FunctionLocks[10] });
            }
        }

        [Theory]
        [InlineData(0, true, true)]
        [InlineData(1, false, false)]
        [InlineData(2, true, false)]
        public void LocksRefuseGraphicAndCopy(byte locks, bool graphic, bool copy)
        {
            using (UnitBars units = new UnitBars(2))
            {
                // Only the first unit's lock byte is set, yet the dialog's answers are read across
                // the bars of both units.
                units.Parents[0].Unit.FunctionLocks = locks;
                using (CKT_FunctionLocking dlg = new CKT_FunctionLocking(units.Bars))
                {
                    Assert.Equal(graphic, dlg.AllowGraphicChange);
                    Assert.Equal(copy, dlg.AllowChannelCopy);
                }
            }
        }

        [Fact]
        public void GlobalGraphicSetsTheBandOfEveryGraphicOnTheUnits()
        {
            using (UnitBars units = new UnitBars(2, true))
            using (CKT_GlobalGraphic dlg = new CKT_GlobalGraphic())
            {
                foreach (DN9340Parent parent in units.Parents)
                {
                    // Both channels of every unit are registered, four graphics in all.
                    dlg.AddGraphic(parent.GraphicEQ(1));
                    dlg.AddGraphic(parent.GraphicEQ(2));
                }
                // Unit 1 linked after its graphics were registered, then its 8K raised by +1 dB.
                units.Parents[0].Memory.LinkChannels = true;
                // Unit 1 is linked after registration, and band 27 is raised by 1 dB on channel 1
                // only.
                units.Parents[0].GraphicEQ(1).set_Level(27, 1.0F);
                dlg.Initialise();
                // The track bar value is in tenths of a dB, so 60 is +6 dB, and index 2 is band 3.
                Priv.Get<TrackBar[]>(dlg, "m_Bands")[2].Value = 60;         // 40 Hz to +6 dB
                UnitState one = units.Server[1], two = units.Server[2];
                // Band 3 of a channel is byte 35; +6 dB is (6 + 12) * 10.
                Assert.True(UnitBars.Pump(() => one.Working.Channel[0][35] == 180 && one.Working.Channel[1][35] == 180
                    && two.Working.Channel[0][35] == 180 && two.Working.Channel[1][35] == 180));
                // The second unit's channel-2 model holds the same change as a float level of 6
                // dB.
                Assert.Equal(6.0F, units.Parents[1].GraphicEQ(2).get_Level(3));
                // The linked unit keeps its 8K (byte 59) on both channels.
                Assert.Equal(new byte[] { 130, 130 }, new[] { one.Working.Channel[0][59], one.Working.Channel[1][59] });
                // The open Graphic page of unit 2 channel A follows.
                Assert.Equal(60, Priv.Get<TrackBar[]>(Priv.Get<ChannelPage[]>(units.Parents[1], "m_Pages")[3], "m_Faders")[2].Value);
            }
        }

        [Fact]
        public void CopyGoesToTickedChannelsOnly()
        {
            using (UnitBars units = new UnitBars(2))
            using (DN9340CopyAndPaste dlg = new DN9340CopyAndPaste())
            using (ModalDriver driver = ModalDriver.Answer(DialogResult.Yes))
            {
                // The source is unit 1 channel 1, with graphic band 5 set to 6 dB.
                units.Parents[0].Memory.Channel(1).GraphicEQ.set_Level(5, 6.0F);
                dlg.NavBarList = new ArrayList(units.Bars);
                dlg.Show();
                // DoEvents runs pending work on the shown dialog before its rows are read.
                Application.DoEvents();
                // Rows: 1A (the source), 1B, 2A, 2B; tick 2B only.
                ArrayList rows = Priv.Get<ArrayList>(dlg, "m_arrMonoNavBarsDestination");
                ((COBRINOMonoChannel)rows[3]).Ticked = true;
                // The driver answers the confirmation this apply brings with Yes.
                Priv.Call(dlg, "m_btApply_Click", null, EventArgs.Empty);

                // Only 2B gets the level; 2A and 1B stay at 0, and the tick is cleared after
                // applying.
                Assert.Equal(6.0F, units.Parents[1].Memory.Channel(2).GraphicEQ.get_Level(5));
                Assert.Equal(0.0F, units.Parents[1].Memory.Channel(1).GraphicEQ.get_Level(5));
                Assert.Equal(0.0F, units.Parents[0].Memory.Channel(2).GraphicEQ.get_Level(5));
                Assert.False(((COBRINOMonoChannel)rows[3]).Ticked);
            }
        }
    }
}

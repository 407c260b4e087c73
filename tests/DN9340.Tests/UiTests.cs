/*
 * Tests the DN9340 add-in and its windows against a minimal host application, a simulated unit
 * server on loopback and a driver that answers modal dialogs. The add-in test connects to the App
 * below and reads the registered device types back from its list. The Detect tests check the
 * hashtable that Detect fills. The window tests show DN9340Parent forms and pump messages. They
 * then walk the fast-nav window, which is shared per process, to find the nav bars. Each test
 * closes the windows it opens so that later tests see no leftover bars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Windows.Forms;
using DN9340_UI;
using DN9340Unit;
using KTMidas;
using Xunit;

namespace DN9340.Tests
{
    /// <summary>
    /// The DN9340 add-in, the unit window and the fast-nav window as the host joins them.
    /// </summary>
    public class UiTests
    {
        /// <summary>
        /// Only the device list is real. CommsManager and ActiveDocument hand null to any add-in
        /// code that reaches them.
        /// </summary>
        private sealed class App : IKT_Application
        {
            /// <summary>
            /// The same object is returned as GlobalDeviceList, so the test can read what the
            /// add-in registered without casting.
            /// </summary>
            public readonly Host.DeviceList Devices = new Host.DeviceList();
            public IKT_CommsManager CommsManager { get { return null; } }
            public IKT_GlobalDeviceList GlobalDeviceList { get { return Devices; } }
            public object ActiveDocument { get { return null; } }
        }

        [Fact]
        public void AddInRegistersBothDeviceTypesForTheUnitWindowAndRemovesThem()
        {
            App app = new App();
            CDN9340Addin addIn = new CDN9340Addin();
            // Connect registers the types into app.Devices, which the loop below reads back.
            addIn.theApplication = app;
            addIn.Connect();
            List<string> names = new List<string>();
            foreach (IKT_DeviceType type in app.Devices.DeviceTypes)
            {
                names.Add(type.Name);
                Assert.Equal("DN9340_UI.DN9340Parent", type.ClassName);
            }
            // Assert.Equal compares sequences in order, so the registration order is part of the
            // check.
            Assert.Equal(new[] { "DN9340 EQ", "Helix EQ" }, names);

            addIn.Disconnect();
            Assert.Empty(app.Devices.DeviceTypes);
        }

        // Detection always talks to port 10001; only the first unit that answers is listed.
        [Fact]
        public void DetectListsTheFirstUnitOnTheAddressWithItsTypeAndName()
        {
            // Two units are served, and only the first may appear in the result.
            UnitServer server = new UnitServer(IPAddress.Loopback, 10001,
                new[] { new UnitState(2, 5, "Stage Right"), new UnitState(3, 0, "Stage Left") });
            server.Start();
            try
            {
                Hashtable devices = new Hashtable();
                Assert.True(new CDN9340Addin().Detect("127.0.0.1", ref devices));
                // The entry is keyed by the address string. Trailing spaces and NULs are trimmed
                // before comparing.
                Assert.Equal("127.0.0.1 DN9340 E Stage Right", ((string)devices["127.0.0.1"]).TrimEnd(' ', '\0'));
                Assert.Single(devices);
            }
            finally
            {
                // Stopping in finally frees port 10001 even when an assertion fails, so later
                // tests can bind it.
                server.Stop();
            }
        }

        [Theory]
        [InlineData("")]
        [InlineData("1.2.3")]
        [InlineData("300.0.0.1")]
        public void DetectGivesFalseForAnAddressThatIsNotOne(string address)
        {
            Hashtable devices = new Hashtable();
            // Three cases are checked: an empty string, only three parts, and an octet above 255.
            // Each must give false and leave the table untouched.
            Assert.False(new CDN9340Addin().Detect(address, ref devices));
            Assert.Empty(devices);
        }

        /// <summary>
        /// This walks the fast-nav control tree depth-first. A bar aimed at one of the given
        /// parents is collected and not descended into. Every other control is pushed so its
        /// children are searched. The cast requires parents to be an array or list.
        /// </summary>
        private static List<DN9340NavBar> BarsOf(IEnumerable<DN9340Parent> parents)
        {
            List<DN9340NavBar> bars = new List<DN9340NavBar>();
            Stack<Control> todo = new Stack<Control>();
            todo.Push(DN9340FastNav.GetInstance());
            while (todo.Count > 0)
                foreach (Control c in todo.Pop().Controls)
                {
                    DN9340NavBar bar = c as DN9340NavBar;
                    if (bar != null && ((IList<DN9340Parent>)parents).Contains(bar.TargetForm)) bars.Add(bar);
                    else todo.Push(c);
                }
            // Sorting by Top makes list order match on-screen order from top to bottom.
            bars.Sort((a, b) => a.Top.CompareTo(b.Top));
            return bars;
        }

        // Each window shown adds its two bars to the fast-nav window in address order; closing
        // the window removes them.
        [Fact]
        public void UnitWindowsAddTheirBarsSortedByAddressAndCloseRemovesThem()
        {
            DN9340Parent[] parents = { new DN9340Parent(), new DN9340Parent() };
            parents[0].Unit.Address = 7;
            // The addresses are set in reverse of show order, so the expected order proves the
            // sort is by address.
            parents[1].Unit.Address = 3;
            foreach (DN9340Parent p in parents) p.Show();
            // This lets the shown windows process pending messages so their bars exist before the
            // walk.
            Application.DoEvents();

            List<string> order = new List<string>();
            foreach (DN9340NavBar bar in BarsOf(parents))
                order.Add(bar.UnitAddress + "/" + bar.ChannelNumber);
            Assert.Equal(new[] { "3/1", "3/2", "7/1", "7/2" }, order);

            parents[1].Close();
            // Only the two bars of the address-7 window remain.
            Assert.Equal(2, BarsOf(parents).Count);
            parents[0].Close();
        }

        [Fact]
        public void ActivateTabRemembersTheLastPageOfEachChannel()
        {
            DN9340Parent parent = new DN9340Parent();
            // Channel 2 maps to ChannelB and channel 1 maps to ChannelA.
            parent.ActivateTab(2, tagTabName.enGraphic);
            parent.ActivateTab(1, tagTabName.enFilters);
            Assert.Equal(tagTabName.enGraphic, parent.ChannelBLastTab);
            Assert.Equal(tagTabName.enFilters, parent.ChannelALastTab);
            parent.Close();
            parent.Dispose();
        }

        // Units without a port fail to go online: All Units Online goes through every unit and
        // says so, rather than stopping after the first as if cancelled.
        [Fact]
        public void AllUnitsOnlineTriesEveryUnitAndReportsTheFailure()
        {
            Host.MainForm main = new Host.MainForm();
            DN9340Parent[] parents = { new DN9340Parent(), new DN9340Parent() };
            parents[1].Unit.Address = 2;
            // No unit has a DevicePortConfiguration, so going online fails for each.
            foreach (DN9340Parent p in parents) { p.theApplication = main; p.Show(); }
            Application.DoEvents();
            using (ModalDriver driver = ModalDriver.Answer(DialogResult.OK))
            {
                // This calls the private click handler by name, as a button press would.
                Priv.Call(DN9340FastNav.GetInstance(), "btnGlobalOnline_Click", null, EventArgs.Empty);
                // Two Online captions, one per unit, show that the loop did not stop at the first
                // failure.
                Assert.Equal(2, driver.Captions.FindAll(c => c.StartsWith("Online")).Count);
                Assert.StartsWith("Set All Units Online (Get All Values)", driver.Captions[driver.Captions.Count - 1]);
            }
            foreach (DN9340Parent p in parents) p.Close();
            main.Dispose();
        }

        // All Units Online reads whether to go on through Invoke and the argument array.
        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void ProgressFormAnswersWhetherToContinue(bool cancelPressed, bool expected)
        {
            CKT_KTProgressBar progress = new CKT_KTProgressBar("t", "x", 0, 10, 1, true);
            progress.Show();
            if (cancelPressed) ((Button)progress.Controls.Find("m_btCancel", true)[0]).PerformClick();
            // The argument is seeded with the opposite of the expected value, so the assertion
            // passes only if the delegate writes its answer back into args[0].
            object[] args = new object[] { !expected };
            using (ModalDriver.Answer(DialogResult.Yes))
                progress.Invoke(progress.ContinueWithProcessingDelegate, args);
            Assert.Equal(expected, (bool)args[0]);
            progress.CloseFormDelegate();
        }
    }
}

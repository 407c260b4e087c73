/*
 * Drives the custom form controls without showing a form. Protected handlers such as OnLeave,
 * OnKeyPress and OnKeyDown are invoked by reflection. Each test then checks a visible result: the
 * selected frequency entry, the Handled flag on a key, a count of raised events, or a dialog's
 * result. The frequency-box tests set Text first and raise Leave after it, because the selection
 * is read only once Leave has run.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using KTControls;
using Xunit;

namespace DN9340.Tests
{
    public class ControlsTests
    {
        // Raises a protected Control event the way the form would (Leave, KeyPress, KeyDown).
        private static void Raise(Control c, string onEvent, EventArgs e)
        {
            // The overload is looked up by the runtime type of e, so each caller passes the exact
            // EventArgs type the handler takes.
            typeof(Control).GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic,
                null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        private static string Enter(KTFrequencyBox box, string typed)
        {
            box.Text = typed;
            Raise(box, "OnLeave", EventArgs.Empty);
            // The result is the selection, not the Text: Leave maps the typed text onto one of the
            // listed entries, so "1000" ends up as the entry "1.00k".
            return (string) box.SelectedItem;
        }

        [Fact]
        public void FrequencyBox_LeaveSelectsTheTypedFrequency()
        {
            KTHpfFrequencyBox hpf = new KTHpfFrequencyBox();
            Assert.Equal("1.00k", Enter(hpf, "1000"));
            // The counts pin the entry tables at 202 for the high-pass box and 211 for the
            // low-pass box; a changed table shifts which entry a typed value lands on.
            Assert.Equal(202, hpf.Items.Count);
            Assert.Equal(211, new KTLpfFrequencyBox().Items.Count);
        }

        // Any "K" means kHz; a value between entries goes to the next higher entry; HPF stops at
        // its top entry (15k cap), LPF at its 50 Hz floor; an empty box selects "off".
        [Theory]
        [InlineData(true, "1K5", "1.54k")]
        [InlineData(true, "2k", "2.00k")]
        [InlineData(true, "K", "1.00k")]
        [InlineData(true, "20000", "14.9k")]
        [InlineData(true, "", "20.0")]
        [InlineData(false, "1K5", "1.54k")]
        [InlineData(false, "30", "50.2")]
        [InlineData(false, "25k", "20.0k")]
        [InlineData(false, "", "20.0k")]
        public void FrequencyBox_TextEntryRules(bool hpf, string typed, string selected)
        {
            KTFrequencyBox box = hpf ? (KTFrequencyBox) new KTHpfFrequencyBox() : new KTLpfFrequencyBox();
            Assert.Equal(selected, Enter(box, typed));
        }

        [Theory]
        [InlineData('7', false)]
        [InlineData('-', false)]
        [InlineData('\b', false)]
        [InlineData('a', true)]
        [InlineData(' ', true)]
        public void Numeric_KeyFilterDropsAllButDigitsMinusBackspace(char key, bool dropped)
        {
            KeyPressEventArgs e = new KeyPressEventArgs(key);
            Raise(new KTNumeric(), "OnKeyPress", e);
            Assert.Equal(dropped, e.Handled);

            // The current culture's decimal separator must also pass the filter, so the test holds
            // whether the machine uses '.' or ','.
            e = new KeyPressEventArgs(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator[0]);
            Raise(new KTNumeric(), "OnKeyPress", e);
            Assert.False(e.Handled);
        }

        [Fact]
        public void MemoryNameTextBox_EnterRaisesOnEnterKeyPressed()
        {
            CKT_MemoryNameTextBox box = new CKT_MemoryNameTextBox();
            int raised = 0;
            box.OnEnterKeyPressed += () => raised++;
            Raise(box, "OnKeyDown", new KeyEventArgs(Keys.A));
            // Only Enter raises the event: the A key leaves the counter at zero and Enter brings
            // it to one.
            Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
            Assert.Equal(1, raised);
        }

        [Fact]
        public void MessageBox_CountdownAcceptsOnItsOwn()
        {
            // Nothing clicks the box, so ShowDialog returns only when the box closes itself, and
            // the test expects OK as the result.
            using (KTMessageBox box = new KTMessageBox("Accept?", "Test", 0, 0, true, 1))
            {
                Assert.Equal(DialogResult.OK, box.ShowDialog());
            }
        }
    }
}

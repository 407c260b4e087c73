using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using DN9340_UI;
using Xunit;

namespace DN9340.Tests
{
    /// <summary>
    /// Units as the fast-nav window joins them: a DN9340Parent per unit and its two nav bars.
    /// </summary>
    internal sealed class UnitBars : IDisposable
    {
        public readonly List<DN9340Parent> Parents = new List<DN9340Parent>();
        public readonly ArrayList Bars = new ArrayList();

        public UnitBars(int count)
        {
            for (short i = 1; i <= count; i++)
            {
                DN9340Parent parent = new DN9340Parent();
                parent.Unit.Address = i;
                parent.MasterUnit = (1 == i);
                Parents.Add(parent);
                for (short ch = 1; ch <= 2; ch++)
                {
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
            foreach (DN9340Parent parent in Parents)
                parent.Dispose();
        }
    }

    /// <summary>
    /// Answers the modal dialogs a test opens: each time a new one is on top, Act gets it.
    /// </summary>
    internal sealed class ModalDriver : IDisposable
    {
        public readonly List<string> Captions = new List<string>();
        private readonly Timer m_Timer = new Timer();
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
            return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
        }
    }

    public class LockingTests
    {
        private static void EnterPassword(CKT_FunctionLocking dlg, string text)
        {
            Priv.Get<TextBox>(dlg, "txtPassword").Text = text;
            Priv.Call(dlg, "btnPassword_Click", null, EventArgs.Empty);
        }

        [Theory]
        [InlineData("SECRET", true, "SECRET")]
        [InlineData("WRONG", false, "SECRET")]
        [InlineData("DN9340UN", true, "PASSWORD")]
        public void PasswordCheckOpensTheLocks(string entered, bool accepted, string passwordAfter)
        {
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
                EnterPassword(dlg, "PASSWORD");
                Priv.Call(dlg, "btnChangePassWord_Click", null, EventArgs.Empty);
                Assert.Equal(first != second, driver.Captions.Contains("Password Mismatch"));
                Assert.Equal(passwordAfter, units.Parents[0].Unit.Password);
                Assert.Equal(passwordAfter, units.Parents[1].Unit.Password);
            }
        }

        [Fact]
        public void LockBitsGoToEveryUnit()
        {
            using (UnitBars units = new UnitBars(2))
            using (CKT_FunctionLocking dlg = new CKT_FunctionLocking(units.Bars))
            {
                EnterPassword(dlg, "PASSWORD");
                Priv.Get<CheckBox>(dlg, "cbGraphics").Checked = true;
                Priv.Get<CheckBox>(dlg, "cbFilters").Checked = true;
                Priv.Call(dlg, "btnOK_Click", null, EventArgs.Empty);
                Assert.Equal(9, units.Parents[0].Unit.FunctionLocks);
                Assert.Equal(9, units.Parents[1].Unit.FunctionLocks);
            }
        }

        [Theory]
        [InlineData(0, true, true)]
        [InlineData(1, false, false)]
        [InlineData(2, true, false)]
        [InlineData(32, true, true)]
        [InlineData(33, false, false)]
        public void LocksRefuseGraphicAndCopy(byte locks, bool graphic, bool copy)
        {
            using (UnitBars units = new UnitBars(2))
            {
                units.Parents[0].Unit.FunctionLocks = locks;
                using (CKT_FunctionLocking dlg = new CKT_FunctionLocking(units.Bars))
                {
                    Assert.Equal(graphic, dlg.AllowGraphicChange);
                    Assert.Equal(copy, dlg.AllowChannelCopy);
                }
            }
        }

        [Fact]
        public void CopyGoesToTickedChannelsOnly()
        {
            using (UnitBars units = new UnitBars(2))
            using (DN9340CopyAndPaste dlg = new DN9340CopyAndPaste())
            using (ModalDriver driver = ModalDriver.Answer(DialogResult.Yes))
            {
                units.Parents[0].Memory.Channel(1).GraphicEQ.set_Level(5, 6.0F);
                dlg.NavBarList = new ArrayList(units.Bars);
                dlg.Show();
                Application.DoEvents();
                // Rows: 1A (the source), 1B, 2A, 2B; tick 2B only.
                ArrayList rows = Priv.Get<ArrayList>(dlg, "m_arrMonoNavBarsDestination");
                ((COBRINOMonoChannel)rows[3]).Ticked = true;
                Priv.Call(dlg, "m_btApply_Click", null, EventArgs.Empty);

                Assert.Equal(6.0F, units.Parents[1].Memory.Channel(2).GraphicEQ.get_Level(5));
                Assert.Equal(0.0F, units.Parents[1].Memory.Channel(1).GraphicEQ.get_Level(5));
                Assert.Equal(0.0F, units.Parents[0].Memory.Channel(2).GraphicEQ.get_Level(5));
                Assert.False(((COBRINOMonoChannel)rows[3]).Ticked);
            }
        }
    }
}

/*
 * ControlsForm creates its controls as fields, then places and configures them in the constructor,
 * nesting the check box and a button inside the group box. Control events write to a few fields
 * (the entered name, the message box result, the group entry count) and call ShowState. ShowState
 * rebuilds the status label from those fields and from the controls' current values. A 100 ms
 * timer drives the three meters from one tick counter. ShowState also runs once at the end of the
 * constructor, so the label is filled before any event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using KTControls;
using KTMeter;

namespace Controls
{
    // Puts each control of KTControls and KTMeter on one form. Type into the boxes and press Tab:
    // the line under each control shows what it now holds. The meters move on a timer.
    internal static class Program
    {
        // KTMeter sets its level only through the protected LevelChanged, for derived meters.
        private class LevelMeter : KTMeter.KTMeter
        {
            public void SetLevel(int level) { LevelChanged(level); }
        }

        /// <summary>
        /// Windows Forms needs a single-threaded apartment for OLE features such as the clipboard
        /// and common dialogs.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.Run(new ControlsForm());
        }

        private class ControlsForm : Form
        {
            private readonly Label m_State = new Label();
            private readonly KTHpfFrequencyBox m_Hpf = new KTHpfFrequencyBox();
            private readonly KTLpfFrequencyBox m_Lpf = new KTLpfFrequencyBox();
            private readonly KTNumeric m_Numeric = new KTNumeric();
            private readonly KTCheckBox m_Check = new KTCheckBox();
            private readonly KTGroupBox m_Group = new KTGroupBox();
            private readonly CKT_MemoryNameTextBox m_Name = new CKT_MemoryNameTextBox();
            private readonly LevelMeter m_Meter = new LevelMeter();
            private readonly OBRINOInputOutputMeter m_IOMeter = new OBRINOInputOutputMeter();
            private readonly OBRINODynamicMeter m_Dynamic = new OBRINODynamicMeter();
            private readonly KTStatusLED m_Led = new KTStatusLED();
            /// <summary>
            /// With System.Windows.Forms in scope this is the Forms timer, whose Tick runs on the
            /// UI thread, so Timer_Tick can set control properties directly.
            /// </summary>
            private readonly Timer m_Timer = new Timer();
            private string m_NameEntered = "";
            private string m_MessageResult = "";
            private int m_GroupEnters;
            private int m_Tick;

            public ControlsForm()
            {
                Text = "KTControls and KTMeter";
                ClientSize = new Size(560, 330);

                AddLabel("HPF", 10, 10);
                m_Hpf.Location = new Point(80, 8);
                AddLabel("LPF", 10, 40);
                m_Lpf.Location = new Point(80, 38);
                AddLabel("Numeric", 10, 70);
                m_Numeric.Location = new Point(80, 68);
                m_Numeric.DecimalPlaces = 1;
                m_Numeric.Minimum = -100;
                m_Numeric.Maximum = 1000;
                AddLabel("Name", 10, 100);
                m_Name.Location = new Point(80, 98);
                m_Name.MaxLength = 8;
                m_Name.OnEnterKeyPressed += new CKT_MemoryNameTextBox.EnterKeyPressed(Name_OnEnterKeyPressed);

                m_Group.Text = "KTGroupBox (click)";
                m_Group.Location = new Point(10, 130);
                m_Group.Size = new Size(250, 80);
                // Enter fires when focus moves into the group box or one of its children, so
                // clicking the check box or the button counts as an entry.
                m_Group.Enter += (s, e) => { m_GroupEnters++; ShowState(); };
                m_Check.Text = "Online (KTCheckBox, ID 7)";
                m_Check.ID = 7;
                // The check box and button are positioned relative to the group box they are added
                // to.
                m_Check.Location = new Point(10, 20);
                m_Check.Size = new Size(220, 20);
                m_Check.CheckedChanged += (s, e) => { m_Led.BackColor = m_Check.Checked ? Color.Lime : Color.DarkRed; ShowState(); };
                Button message = new Button();
                message.Text = "KTMessageBox...";
                message.Location = new Point(10, 45);
                message.Size = new Size(120, 24);
                message.Click += new EventHandler(Message_Click);
                m_Group.Controls.Add(m_Check);
                m_Group.Controls.Add(message);

                AddLabel("KTMeter", 300, 10);
                m_Meter.Location = new Point(310, 30);
                AddLabel("I/O", 360, 10);
                m_IOMeter.Location = new Point(362, 30);
                AddLabel("Dynamic", 400, 10);
                m_Dynamic.Location = new Point(415, 30);
                AddLabel("LED", 480, 10);
                m_Led.Location = new Point(485, 30);
                m_Led.BackColor = Color.DarkRed;

                m_State.Location = new Point(10, 220);
                m_State.Size = new Size(540, 100);

                // The check box and button are left out because they already belong to the group
                // box.
                Controls.AddRange(new Control[] { m_Hpf, m_Lpf, m_Numeric, m_Name, m_Group,
                    m_Meter, m_IOMeter, m_Dynamic, m_Led, m_State });
                foreach (Control c in new Control[] { m_Hpf, m_Lpf, m_Numeric })
                {
                    // Leave fires when focus moves off, so text typed into a box shows in the
                    // label after Tab.
                    c.Leave += (s, e) => ShowState();
                }
                m_Numeric.ValueChanged += (s, e) => ShowState();

                m_Timer.Interval = 100;
                m_Timer.Tick += new EventHandler(Timer_Tick);
                m_Timer.Start();
                ShowState();
            }

            private void AddLabel(string text, int x, int y)
            {
                Label l = new Label();
                l.Text = text;
                l.Location = new Point(x, y + 3);
                l.AutoSize = true;
                Controls.Add(l);
            }

            private void Name_OnEnterKeyPressed()
            {
                m_NameEntered = m_Name.Text;
                ShowState();
            }

            private void Message_Click(object sender, EventArgs e)
            {
                KTMessageBox box = new KTMessageBox("Accept the new settings?", "KTMessageBox", Left + 100, Top + 100, true, 5);
                // ShowDialog blocks until the box closes; its DialogResult is kept as text for the
                // label.
                m_MessageResult = box.ShowDialog(this).ToString();
                // A form shown with ShowDialog is not disposed when it closes, so it is disposed
                // here.
                box.Dispose();
                ShowState();
            }

            // Level sweeps up to clip and falls back; the I/O meter falls one step per tick.
            private void Timer_Tick(object sender, EventArgs e)
            {
                m_Tick++;
                // One cycle is 40 ticks (4 s at 100 ms): phases 0 to 19 give a level of 170 + 5 ×
                // phase, rising from 170 to 265, and phases 20 to 39 give 0.
                int phase = m_Tick % 40;
                int level = phase < 20 ? 170 + phase * 5 : 0;
                m_Meter.SetLevel(level);
                // Clip is on from phase 17 (level 255) through phase 19 (level 265).
                m_Meter.Clip = level >= 255;
                m_IOMeter.Level = level;
                m_IOMeter.Clip = level >= 255;
                // Integer division keeps the dynamic meter between 0 and 11: phase 10 gives 120/20
                // = 6, and phase 19 gives 228/20 = 11.
                m_Dynamic.Level = phase < 20 ? phase * 12 / 20 : 0;
            }

            private void ShowState()
            {
                m_State.Text = string.Format(
                    "HPF: {0} (item {1})   LPF: {2} (item {3})\nNumeric: {4} ({5})\nName entered: \"{6}\"\n" +
                    "Check box ID {7}: {8}   Group box entered {9} times\nMessage box: {10}",
                    m_Hpf.Text, m_Hpf.SelectedIndex, m_Lpf.Text, m_Lpf.SelectedIndex, m_Numeric.Value, m_Numeric.Text,
                    m_NameEntered, m_Check.ID, m_Check.Checked ? "checked" : "unchecked", m_GroupEnters, m_MessageResult);
            }
        }
    }
}

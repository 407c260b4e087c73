// Stands in for the host program's comms dialog: pick a registered comms device type, edit its
// settings in the device type's own control, and see its settings summary line.
using System;
using System.Drawing;
using System.Windows.Forms;
using KTMidas;

namespace Host
{
    public class CommsDialog : Form
    {
        readonly CommsManager m_CommsManager;
        readonly ListBox m_Types = new ListBox();
        readonly Panel m_Panel = new Panel();
        readonly Label m_Summary = new Label();
        readonly Button m_Close = new Button();

        public CommsDialog(CommsManager Manager)
        {
            m_CommsManager = Manager;
            Text = "Comms Settings";
            ClientSize = new Size(700, 340);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            m_Types.SetBounds(8, 8, 150, 290);
            m_Panel.SetBounds(166, 8, 528, 276);
            m_Summary.SetBounds(166, 290, 528, 20);
            m_Summary.Name = "m_Summary";
            m_Close.SetBounds(612, 312, 80, 24);
            m_Close.Text = "Close";
            m_Close.DialogResult = DialogResult.OK;
            AcceptButton = m_Close;
            Controls.AddRange(new Control[] { m_Types, m_Panel, m_Summary, m_Close });

            foreach (IKT_CommsDeviceType2 type in m_CommsManager.DeviceTypes)
                m_Types.Items.Add(type.CommsDeviceTypeName);
            m_Types.SelectedIndexChanged += delegate { ShowDeviceType(); };
            if (m_Types.Items.Count > 0) m_Types.SelectedIndex = 0;
            Application.Idle += RefreshSummary;
        }

        IKT_CommsDeviceType2 Selected
        {
            get { return m_Types.SelectedItem == null ? null : m_CommsManager.FindDeviceType((string)m_Types.SelectedItem); }
        }

        void ShowDeviceType()
        {
            m_Panel.Controls.Clear();
            Control control = Selected as Control;
            if (control != null) m_Panel.Controls.Add(control);
        }

        void RefreshSummary(object sender, EventArgs e)
        {
            string text = Selected == null ? "" : Selected.CommsDeviceTypeName + ": " + Selected.CommsSettings;
            if (m_Summary.Text != text) m_Summary.Text = text;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Application.Idle -= RefreshSummary;
            // The settings controls belong to their device types; they outlive this dialog.
            m_Panel.Controls.Clear();
            base.OnFormClosed(e);
        }
    }
}

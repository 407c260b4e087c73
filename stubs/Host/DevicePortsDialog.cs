// Stands in for the host program's port assignment of the devices that the user cannot remove
// (the STS and the Rapide): one line per device with its name and the port it is assigned to,
// chosen from the comms manager's port names; OK gives each changed device its new port.
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using KTMidas;

namespace Host
{
    public class DevicePortsDialog : Form
    {
        readonly ArrayList m_Devices = new ArrayList();
        readonly ArrayList m_Ports = new ArrayList();

        public DevicePortsDialog(MainForm Host)
        {
            Text = "Device Ports";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            int top = 10;
            foreach (object device in ((Document)Host.ActiveDocument).NonUserRemovableDevices)
            {
                IKT_NO_UI noUi = device as IKT_NO_UI;
                if (noUi == null) continue;
                Label name = new Label();
                ComboBox port = new ComboBox();
                name.SetBounds(8, top + 3, 140, 20);
                name.Text = noUi.Name;
                port.SetBounds(150, top, 150, 20);
                port.Name = "m_Port" + m_Ports.Count;
                port.DropDownStyle = ComboBoxStyle.DropDownList;
                string current = noUi.DevicePortConfiguration.AssignedPort;
                Host.Comms.ListFreeAddresses(current, port);
                if (!port.Items.Contains(current)) port.Items.Add(current);
                port.SelectedItem = current;
                Controls.Add(name);
                Controls.Add(port);
                m_Devices.Add(noUi);
                m_Ports.Add(port);
                top += 28;
            }
            Button ok = new Button();
            ok.SetBounds(225, top + 6, 75, 24);
            ok.Text = "OK";
            ok.DialogResult = DialogResult.OK;
            Controls.Add(ok);
            AcceptButton = ok;
            ClientSize = new Size(310, top + 38);
            ok.Click += delegate
            {
                for (int i = 0; i < m_Devices.Count; i++)
                {
                    IKT_NO_UI device = (IKT_NO_UI)m_Devices[i];
                    string port = (string)((ComboBox)m_Ports[i]).SelectedItem;
                    if (port != device.DevicePortConfiguration.AssignedPort) Host.Units.AssignPort(device, port);
                }
            };
        }
    }
}

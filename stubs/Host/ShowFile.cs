// Stands in for the host program's show file: an XML file holding what the host's objects write
// through their own members, read back into the same objects: the comms device types, the devices
// the user cannot remove (the STS and the Rapide) and the auto-solo page through IKT_XMLPersist, and
// each unit through IPersistStream (its stream in base 64, with the class name of its window).
// After reading, each device gets the comms device of its saved port name again.
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using KTMidas;

namespace Host
{
    public static class ShowFile
    {
        public static bool Save(string Path, MainForm Host)
        {
            bool ok = true;
            using (XmlTextWriter writer = new XmlTextWriter(Path, Encoding.UTF8))
            {
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("ShowFile");
                writer.WriteStartElement("CommsDeviceTypes");
                foreach (IKT_CommsDeviceType2 type in Host.Comms.DeviceTypes)
                {
                    IKT_XMLPersist persist = type as IKT_XMLPersist;
                    if (persist != null) ok &= persist.WriteXML(writer);
                }
                writer.WriteEndElement();
                writer.WriteStartElement("Units");
                foreach (Form window in Host.Units.Windows)
                {
                    CKT_UCOMISTREAMImpl stream = new CKT_UCOMISTREAMImpl();
                    Unit(window).Save(stream, 1);
                    byte[] data = new byte[stream.MS_Seek(0, System.IO.SeekOrigin.End)];
                    stream.MS_Seek(0, System.IO.SeekOrigin.Begin);
                    stream.MS_Read(data, 0, data.Length);
                    writer.WriteStartElement("Unit");
                    writer.WriteAttributeString("Class", window.GetType().FullName);
                    writer.WriteBase64(data, 0, data.Length);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteStartElement("Devices");
                foreach (object device in ((Document)Host.ActiveDocument).NonUserRemovableDevices)
                {
                    IKT_XMLPersist persist = device as IKT_XMLPersist;
                    if (persist != null) ok &= persist.WriteXML(writer);
                }
                IKT_XMLPersist autoSolo = AutoSolo(Host);
                if (autoSolo != null) ok &= autoSolo.WriteXML(writer);
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return ok;
        }

        // A file that is not whole is refused before anything changes. Otherwise the comms device
        // types open fresh, the unit windows are made again and each object reads its part; false
        // when one of them fails.
        public static bool Open(string Path, MainForm Host)
        {
            bool ok = true;
            XmlDocument file = new XmlDocument();
            try
            {
                file.Load(Path);
            }
            catch (Exception e)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, e.Message, "ShowFile.Open");
                return false;
            }
            try
            {
                // A show file opens into fresh comms device types, as for a new document: a
                // repeated Connect replaces the add-in's device type.
                foreach (IKT_AddIn addIn in Host.AddIns)
                    if (addIn is IKT_CommsAddIn) addIn.Connect();
                foreach (XmlElement element in file.SelectNodes("/ShowFile/CommsDeviceTypes/CommsDeviceType"))
                {
                    IKT_XMLPersist persist = Host.Comms.FindDeviceType(element.GetAttribute("CommsDeviceTypeName")) as IKT_XMLPersist;
                    XmlReader reader = Reader(element);
                    // A device type reads its own attributes, from CommsDeviceCLSID on.
                    if (persist != null && reader.MoveToAttribute("CommsDeviceCLSID")) ok &= persist.ReadXML(reader);
                }

                foreach (Form window in (ArrayList)Host.Units.Windows.Clone())
                    window.Close();
                foreach (XmlElement element in file.SelectNodes("/ShowFile/Units/Unit"))
                {
                    byte[] data = Convert.FromBase64String(element.InnerText);
                    Form window = Host.Units.OpenUnit(DeviceType(Host, element.GetAttribute("Class")), "");
                    CKT_UCOMISTREAMImpl stream = new CKT_UCOMISTREAMImpl();
                    stream.Write(data, data.Length, IntPtr.Zero);
                    stream.MS_Seek(0, System.IO.SeekOrigin.Begin);
                    Unit(window).Load(stream);
                    // The unit's saved port name gives it that port's comms device again.
                    System.Reflection.PropertyInfo config = window.GetType().GetProperty("DevicePortConfiguration");
                    IKT_DevicePortConfiguration2 portConfig = (IKT_DevicePortConfiguration2)config.GetValue(window, null);
                    portConfig.CommsDevice = Host.Units.PortDevice(portConfig.AssignedPort, window);
                    config.SetValue(window, portConfig, null);
                    // The window shows the values and locks the unit now holds.
                    window.GetType().GetMethod("ApplyLockFlags").Invoke(window, null);
                    window.GetType().GetMethod("UpdateChannelNameTextBoxes").Invoke(window, null);
                }

                // The unit windows' devices that the user cannot remove, and the auto-solo page.
                foreach (object device in ((Document)Host.ActiveDocument).NonUserRemovableDevices)
                {
                    IKT_XMLPersist persist = device as IKT_XMLPersist;
                    if (persist == null) continue;
                    foreach (XmlElement element in file.SelectNodes("/ShowFile/Devices/*"))
                        ok &= persist.ReadXML(Reader(element));
                    IKT_NO_UI noUi = device as IKT_NO_UI;
                    if (noUi != null) Host.Units.AssignPort(noUi, noUi.DevicePortConfiguration.AssignedPort);
                }
                IKT_XMLPersist autoSolo = AutoSolo(Host);
                XmlElement autoSoloElement = (XmlElement)file.SelectSingleNode("/ShowFile/Devices/AutoSolo");
                if (autoSolo != null && autoSoloElement != null) ok &= autoSolo.ReadXML(Reader(autoSoloElement));
            }
            catch (Exception e)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, e.Message, "ShowFile.Open");
                ok = false;
            }
            return ok;
        }

        // A reader on the element itself, so that each object reads its own element.
        static XmlReader Reader(XmlElement Element)
        {
            XmlReader reader = new XmlNodeReader(Element);
            reader.MoveToContent();
            return reader;
        }

        static IPersistStream Unit(Form Window)
        {
            return (IPersistStream)Window.GetType().GetProperty("Unit").GetValue(Window, null);
        }

        static IKT_DeviceType DeviceType(MainForm Host, string ClassName)
        {
            foreach (IKT_DeviceType type in ((DeviceList)Host.GlobalDeviceList).DeviceTypes)
                if (type.ClassName == ClassName) return type;
            return null;
        }

        // The auto-solo page of the unit windows' navigation form, which holds the STS.
        static IKT_XMLPersist AutoSolo(MainForm Host)
        {
            foreach (object device in ((Document)Host.ActiveDocument).NonUserRemovableDevices)
            {
                DN9340_UI.DN9340FastNav nav = (device is Control) ? ((Control)device).FindForm() as DN9340_UI.DN9340FastNav : null;
                if (nav != null) return nav.AutoSolo;
            }
            return null;
        }
    }
}

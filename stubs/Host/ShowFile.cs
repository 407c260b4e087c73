// Stands in for the host program's show file: an XML file holding what the host's objects write
// through their own IKT_XMLPersist members, read back into the same objects.
using System;
using System.Text;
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
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            return ok;
        }

        public static bool Open(string Path, MainForm Host)
        {
            bool ok = true;
            try
            {
                using (XmlReader reader = XmlReader.Create(Path))
                {
                    while (reader.Read())
                    {
                        if (reader.NodeType != XmlNodeType.Element || reader.LocalName != "CommsDeviceType") continue;
                        IKT_XMLPersist persist = Host.Comms.FindDeviceType(reader.GetAttribute("CommsDeviceTypeName")) as IKT_XMLPersist;
                        // A device type reads its own attributes, from CommsDeviceCLSID on.
                        if (persist != null && reader.MoveToAttribute("CommsDeviceCLSID")) ok &= persist.ReadXML(reader);
                    }
                }
            }
            catch (Exception e)
            {
                CKT_ErrorObject.AddError(KT_ErrorSeverity.KT_Error, e.Message, "ShowFile.Open");
                ok = false;
            }
            return ok;
        }
    }
}

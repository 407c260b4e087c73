// Stand-in for the host framework's XML persistence interface (KTMidas.IKT_XMLPersist):
// what the host calls to save an object in the show file and read it back.
using System.Xml;

namespace KTMidas
{
    public interface IKT_XMLPersist
    {
        bool ReadXML(XmlReader Reader);
        bool WriteXML(XmlWriter Writer);
    }
}

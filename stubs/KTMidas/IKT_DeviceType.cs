// Stand-in for the host framework's device type (KTMidas.IKT_DeviceType, CKT_DeviceType):
// a device type's display name and the class name the host creates its devices by.
namespace KTMidas
{
    public interface IKT_DeviceType
    {
        string Name { get; }
        string ClassName { get; }
        bool IsDefault { get; }
    }

    public class CKT_DeviceType : IKT_DeviceType
    {
        private string m_Name;
        private string m_ClassName;
        private bool m_IsDefault;

        public CKT_DeviceType(string Name, string ClassName, bool IsDefault)
        {
            m_Name = Name;
            m_ClassName = ClassName;
            m_IsDefault = IsDefault;
        }

        public string Name { get { return m_Name; } }
        public string ClassName { get { return m_ClassName; } }
        public bool IsDefault { get { return m_IsDefault; } }
    }
}

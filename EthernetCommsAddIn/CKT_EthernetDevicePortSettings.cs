/*
 * Holds the settings for one Ethernet port: a four-byte IPv4 address, a port number that defaults
 * to 10001, and whether the device echoes what it is sent. Addr renders the address as dotted
 * text, and Clone gives a copy with its own address bytes.
 */
using KTMidas;

namespace EthernetCommsAddIn
{
	/// <summary>
	/// Summary description for CKT_EthernetDevicePortSettings.
	/// </summary>
	public partial class CKT_EthernetDevicePortSettings : IKT_EthernetPortConfiguration
	{
		public CKT_EthernetDevicePortSettings()
		{
		}
		#region IKT_EthernetPortConfiguration Members

		public byte[] Address
		{
			get
			{
				return m_Address;
			}
			set
			{
				// The caller's array is kept as given, not copied. Addr and Clone need it to be
				// non-null, and Addr needs at least four bytes.
				m_Address = value;
			}
		}
		public string Addr
		{
			get
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();

				sb.Append(Address[0].ToString()).Append(".");
				sb.Append(Address[1].ToString()).Append(".");
				sb.Append(Address[2].ToString()).Append(".");
				sb.Append(Address[3].ToString());

				return sb.ToString();
			}
		}		
		public long PortNumber
		{
			get
			{
				return m_PortNumber;
			}
			set
			{
				m_PortNumber = value;
			}
		}
		public  KTMidas.IKT_ManagedPortConfiguration Clone()
		{
			CKT_EthernetDevicePortSettings o = new CKT_EthernetDevicePortSettings();
			// The clone gets its own copy of the address, so a byte changed through one object is
			// not seen by the other.
			o.Address = (byte[])Address.Clone();
			o.PortNumber = PortNumber;
            o.Echo = Echo;

			return o;
		}
        public bool Echo
        {
            get
            {
                return m_EchoExpected;
            }
            set
            {
                m_EchoExpected = value;
            }
        }
		#endregion
        /// <summary>
        /// The address is four zero bytes until it is set.
        /// </summary>
        private byte[] m_Address = new byte[4];
        private long m_PortNumber = 10001;
        /// <summary>
        /// Echo is off by default.
        /// </summary>
        private bool m_EchoExpected = false;
	}
}

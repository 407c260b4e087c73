using System;
using System.Text;
using System.Xml;
using KTMidas;
using System.Windows.Forms;

namespace EthernetCommsAddIn
{
	/// <summary>
	/// Port settings of an Ethernet comms device.
	/// </summary>
	public partial class CKT_EthernetDevicePortSettings
	{
		// E2107: 14Jan2010: Allow for Multi-Cultural operation (IP Port Numbers are invariant and always English) 
		private System.Globalization.CultureInfo		m_InvariantCulture;			// E2107: 14Jan2010: Set to Invariant culture.

		#region IKT_ManagedPortConfiguration members

		/// <summary>Overload for derived classes to read data from XMLReader.
		/// Expects to receive Start Event of relevant section.
		/// </summary>
		public bool	ReadXML(XmlReader Reader)
		{
			// E2107: 14Jan2010: Do representation conversiion using the static invariant class
			m_InvariantCulture	=	System.Globalization.CultureInfo.InvariantCulture;

			bool	RetVal	=	true;

			try	{

				// Version 
				Reader.MoveToNextAttribute();
				// Attributes are read by position, so they must appear in the order WriteXML
				// writes them.
				int		i	=	int.Parse( Reader.Value, m_InvariantCulture );

				if	( i > 0 )	{
					CKT_ErrorObject.AddError(
						(ulong) 0, 1, "Invalid Class Version.  Download a more recent version of software please.",
						"AutoSoloPage.ReadXML", "DN9340 UI");
					RetVal = false;
				}
				else	{

					// IP Address. 
					Reader.MoveToNextAttribute();
					// Written as its dotted string, so it reads back the same under any code page.
					m_Address	=	System.Net.IPAddress.Parse( Reader.Value ).GetAddressBytes();

					// Port Number.

					Reader.MoveToNextAttribute();
					// E2107: 14Jan2010: Do number conversions using invariant English language English culture information.
					m_PortNumber	=	long.Parse( Reader.Value, m_InvariantCulture ); 

					// Echo Status.

					Reader.MoveToNextAttribute();
					m_EchoExpected	=	bool.Parse( Reader.Value );

				}
			}
			catch (System.Exception e)	{
				CKT_ErrorObject.AddError(
					KT_ErrorSeverity.Error,
					e.Message,
					"XML error reading Ethernet Port settings",
					"CKT_EthernetDevicePortSettings.Read",
					"CKT_EthernetDevicePortSettings.ReadXML" );
				RetVal = false;
			}
			return RetVal;
		}

		/// <summary>Overload for derived classes to write data to XMLWriter.
		/// </summary>
		/// <returns>Should Return true if no errors thrown.</returns>
		public bool	WriteXML(XmlWriter Writer)
		{
			// E2107: 14Jan2010: Do representation conversiion using the static invariant class
			m_InvariantCulture	=	System.Globalization.CultureInfo.InvariantCulture;

			bool	RetVal	=	false;
			try
			{				
				Writer.WriteStartElement("CommsDeviceSettings");


				// The version is formatted with the current thread culture, while Port and Echo
				// below use the invariant culture.
				Writer.WriteAttributeString("Ver",
					KT_CommsDeviceType.ClassVersion.ToString( System.Threading.Thread.CurrentThread.CurrentCulture)
					);

				
				// The IP Address is written as its dotted string.
				Writer.WriteAttributeString("Address", 
					Addr	
					);

				// The invariant culture keeps the number readable by long.Parse on machines with
				// other regional settings.
				Writer.WriteAttributeString("Port", 
					m_PortNumber.ToString(m_InvariantCulture) );		

				Writer.WriteAttributeString("Echo", 
					m_EchoExpected.ToString(m_InvariantCulture) ); 

				Writer.WriteEndElement();

				RetVal	=	true;
			}	

			catch (System.Exception e)	{
				CKT_ErrorObject.AddError(
					KT_ErrorSeverity.Error,
					e.Message,
					"XML error saving Ethernet Port settings",
					"CKT_EthernetDevicePortSettings.Save",
					"CKT_EthernetDevicePortSettings.WriteXML");}

			return RetVal;
		}
		#endregion
	}
}

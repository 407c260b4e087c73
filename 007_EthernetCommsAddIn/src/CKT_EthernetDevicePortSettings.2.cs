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
	public class CKT_EthernetDevicePortSettings : System.Windows.Forms.UserControl, IKT_EthernetPortConfiguration
	{
		// E2107: 14Jan2010: Allow for Multi-Cultural operation (IP Port Numbers are invariant and always English) 
		private System.Globalization.CultureInfo		m_InvariantCulture;			// E2107: 14Jan2010: Set to Invariant culture.

		private			byte[]	m_btAddr		=	new byte[4];		// 4 Byte IP Address.
		private			bool	m_bEcho_On	=	false;				// Default echo off.
		private			Int64	m_i64_Port	=	0;					// 16 bit Port Number.

		#region Properties
		#region IKT_EthernetPortConfiguration
		public byte[] Address
		{
			get	{
					return	(byte[]) m_btAddr.Clone();
				}

			set	{
					// The array is stored without a copy or a length check. Later formatting reads
					// four bytes from it.
					m_btAddr	=	(byte[]) value;
				}
		}

		public	long	PortNumber
		{
			get	{
					return	m_i64_Port;
				}

			set	{
					m_i64_Port	=	value;
				}
		}

		public	bool	Echo
		{
			get	{
					return	m_bEcho_On;
				}

			set	{
					m_bEcho_On	=	value;
				}
		}
		#endregion
		#endregion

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
					// The byte count follows the system default code page used when the text is
					// decoded. Writing and reading under different code pages can change the
					// bytes.
					m_btAddr	=	Encoding.Default.GetBytes( Reader.Value );

					// Port Number.

					Reader.MoveToNextAttribute();
					// E2107: 14Jan2010: Do number conversions using invariant English language English culture information.
					m_i64_Port	=	long.Parse( Reader.Value, m_InvariantCulture ); 

					// Echo Status.

					Reader.MoveToNextAttribute();
					m_bEcho_On	=	bool.Parse( Reader.Value );

				}
			}
			catch (System.Exception e)	{
				CKT_ErrorObject.AddError(
					KT_ErrorSeverity.KT_Error,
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

				
				// The IP Address components are packed into a byte array.
				Writer.WriteAttributeString("Address", 
					Encoding.Default.GetString( m_btAddr )	
					);

				// The invariant culture keeps the number readable by long.Parse on machines with
				// other regional settings.
				Writer.WriteAttributeString("Port", 
					m_i64_Port.ToString(m_InvariantCulture) );		

				Writer.WriteAttributeString("Echo", 
					m_bEcho_On.ToString(m_InvariantCulture) ); 

				Writer.WriteEndElement();

				RetVal	=	true;
			}	

			catch (System.Exception e)	{
				CKT_ErrorObject.AddError(
					KT_ErrorSeverity.KT_Error,
					e.Message,
					"XML error saving Ethernet Port settings",
					"CKT_EthernetDevicePortSettings.Save",
					"CKT_EthernetDevicePortSettings.WriteXML");}

			return RetVal;
		}
		#endregion
	}
}

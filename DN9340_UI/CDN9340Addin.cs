/*
 * Plugs the "DN9340 EQ" and "Helix EQ" device types into the host application and finds a
 * responding unit at a network address. Connect and Disconnect add and remove both types, which
 * share one parent class name. Detect parses the port name into a four-byte address, registers a
 * socket with the protocol manager, opens it and polls unit addresses in turn. Each reply reaches
 * m_Protocol_OnMessageReceived, which stores the unit's type byte and name and signals
 * evUnitDetected, the event that Detect waits on. The finally block of Detect unhooks that
 * handler, closes and unregisters the protocol and disposes the socket.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using KTMidas;
using PelneVio;
using EthernetCommsAddIn;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using KTMidas.UtilityClasses;

namespace DN9340_UI 
{
	public class CDN9340Addin: IKT_AddIn, IKT_Detectable, IDisposable
	{
		IKT_Application		m_Application;
		IKT_DeviceType		m_DeviceType;
		IKT_DeviceType		m_DeviceType2;
		/// <summary>
		/// Written by the detect handler just before it signals evUnitDetected, so Detect reads
		/// them only after a successful wait.
		/// </summary>
		string				m_RespondingUnitName;
		byte				m_RespondingUnitDeviceID;
		CPelneVioManager	m_ProtocolManager;
		CPelneVio		m_Protocol;
		/// <summary>
		/// Auto-reset, so each Set releases one WaitOne in Detect and then clears itself.
		/// </summary>
		AutoResetEvent		evUnitDetected;

		/// <summary>
		/// Constructor for CDN9340Addin
		/// </summary>
		public CDN9340Addin()
		{
			m_DeviceType	   = new CKT_DeviceType("DN9340 EQ","DN9340_UI.DN9340Parent", false);
			m_DeviceType2	   = new CKT_DeviceType("Helix EQ","DN9340_UI.DN9340Parent", true);
			m_ProtocolManager  = CPelneVioManager.GetInstance();
			evUnitDetected	= new AutoResetEvent(false);
		}

		/// <summary>
		/// Implements the interface member IKT_AddIn.theApplication
		/// </summary>
		public IKT_Application theApplication
		{
			set{m_Application = value;}
			get{return m_Application;}
		}
		
		/// <summary>
		/// Implements the interface member IKT_AddIn.Connect().
		/// Registers this AddIn with Midas as Device Types a DN9340.
		/// </summary>

		public void Connect()
		{
			// theApplication must be set before Connect; otherwise an error is logged and no
			// device type is registered.
			if (m_Application != null)
			{
				m_Application.GlobalDeviceList.AddDeviceType(m_DeviceType);
				m_Application.GlobalDeviceList.AddDeviceType(m_DeviceType2);
			}
			else
			{
				CKT_ErrorObject.AddError((uint) 0, 
					(ushort) KT_ErrorSeverity.Error, "Application object is null", 
					"DN9340Parent.Connect","DN9340_UI");
			}
		}

		/// <summary>
		/// Implements the interface member IKT_AddIn.Disconnect()
		/// Unregisters the AddIn with Midas as a DN9340 Device Type
		/// </summary>

		public void Disconnect()
		{
			Trace.WriteLine("Disconnecting Helix AddIn");
			if (m_Application != null) 
			{
				m_Application.GlobalDeviceList.RemoveDeviceType(m_DeviceType);
				m_Application.GlobalDeviceList.RemoveDeviceType(m_DeviceType2);
				m_Application = null;
			}
			m_DeviceType = null;
			Trace.WriteLine("Helix AddIn Disconnected");
		}

		public FileVersionInfo fviFileInfo
		{
			get 
			{
				FileVersionInfo fviInfo;
				// Version data is read from the assembly file on disk at this location.
				string sPath = Assembly.GetExecutingAssembly().Location;
				fviInfo = FileVersionInfo.GetVersionInfo(sPath);

				return fviInfo;
			}
		}

		/// <summary>
		/// Returns true only when a unit answered and its description was added to Devices under
		/// PortName. Any exception, including Add on a PortName key already present, is caught and
		/// the result stays false.
		/// </summary>
		public bool Detect(string PortName, ref Hashtable Devices)
		{
			bool rVal = false;
			bool bEnd = false;
			CKT_Socket	socDevice = null;

			try
			{
				socDevice = new CKT_Socket();
				socDevice.Port = 10001;
			
				int pos = 0;
				byte[] address = new byte[4];
				StringBuilder buffer = new StringBuilder();
				// Each pass gathers the digits from pos up to the next non-digit as one address
				// byte, then skips that one separator character.
				for (int i = 0; i<4; i++)
				{
					while (pos < PortName.Length && CKT_Character.IsNumeric(PortName[pos]))
					{
						buffer.Append(PortName[pos]);
						pos++;
					}
					// If the port name does not start with a digit, pos stays 0, i jumps to 4 and
					// no address is set, so nothing is opened.
					if (pos > 0)
					{
						// A number above 255 throws on the byte conversion; the catch below ends
						// detection with false.
						address[i] = Convert.ToByte(Convert.ToInt16(buffer.ToString()));
						pos++;
						buffer.Remove(0,buffer.Length);
					}
					else i = 4;
				}//for
				if (pos > 0)
				{
					socDevice.Address = address;
              
					m_Protocol = m_ProtocolManager.Register(enProtocolType.DN9340, (IKT_ManagedCommsDevice) socDevice);
					if (m_Protocol != null)
						m_Protocol.OnDetectReceived+=new CPelneVio.DetectDelegate(m_Protocol_OnMessageReceived);
					if (m_Protocol != null)
					{
						m_Protocol.Open();
						// Waits before PortStatus is checked; if the port is not open by then, no
						// unit is polled.
						Thread.Sleep(500);
					
						bool bSuccess = false;
						if (m_Protocol.PortStatus == enPortStatus.PORT_OPEN)
						{
							// Polls unit addresses 1 to 31, with up to about 1 s per address, and
							// stops after the first reply.
							for (short i = 1; bEnd == false && i < 32 ; i++)
							{
								Thread.Sleep(500);
                        
								m_Protocol.Send(127, -1, -1, 25, i, 255, 100, true, false);
								// A false result means no reply came within 500 ms, so the next
								// address is tried.
								bSuccess=evUnitDetected.WaitOne(500, false);
								if (bSuccess)
								{
									string deviceType;
									// check for controller
									switch (m_RespondingUnitDeviceID)
									{
										case (byte)DN9340Managed.eDeviceType.DEVICE_DN9340:
											deviceType = "DN9340";
											break;
										case (byte) DN9340Managed.eDeviceType.DEVICE_DN9340_PLUS:
											deviceType = "DN9340 E";
											break;
										case (byte) DN9340Managed.eDeviceType.DEVICE_DN9344:
											deviceType = "DN9344";
											break;
										case (byte) DN9340Managed.eDeviceType.DEVICE_DN9344_PLUS:
											deviceType = "DN9344 E";
											break;
										case (byte) DN9340Managed.eDeviceType.DEVICE_DN9848:
											deviceType = "DN9848";
											break;
										case (byte) DN9340Managed.eDeviceType.DEVICE_DN9848_PLUS:
											deviceType = "DN9848 E";
											break;
										case (byte) DN9340Managed.eDeviceType.DEVICE_H1000:
											deviceType = "H1000";
											break;
										default :
											deviceType = "Unknown";
											break;
								}
                        
                        // found a device of the expected type
                        // Add it to the list of devices
                        StringBuilder description = new StringBuilder();
                        // Builds the description as port name, device type and unit name,
                        // separated by single spaces.
                        description.Append(PortName);
                        description.Append(" ");
                        description.Append(deviceType);
                        description.Append(" ");
                        description.Append(m_RespondingUnitName);
                        Devices.Add(PortName, description.ToString());
                        bSuccess = false;
                        rVal = true;
                        bEnd=true;
                     }
                  }//for
               }
            }
         }
      }
      catch (Exception e)
      {
         string sMessage = e.Message;
      }
      finally
      {
			if (m_Protocol != null)
			{
                m_Protocol.OnDetectReceived-=new CPelneVio.DetectDelegate(m_Protocol_OnMessageReceived);
				m_Protocol.Close();
				m_ProtocolManager.UnRegister(socDevice);
				m_Protocol = null;
			}
			if (socDevice != null)
    		   socDevice.Dispose();
            socDevice = null;
		}
		
		return rVal;
	}

		private void m_Protocol_OnMessageReceived(short UnitAddress, short FuncCode, byte [] Msg)
		{
			try
			{
				// The first byte is the device type and the rest is an ASCII name. If reading
				// fails, for example on an empty message, nothing is set and Detect times out for
				// that address.
				m_RespondingUnitDeviceID = Msg[0];
				int iMsgLength = Msg.Length-1;
				m_RespondingUnitName = System.Text.ASCIIEncoding.ASCII.GetString(Msg, 1, iMsgLength);
				evUnitDetected.Set();
			}
			catch (System.Exception)
			{
			}
		}

		#region IDisposable Members

		/// <summary>
		/// Also disposes the shared instance from CPelneVioManager.GetInstance().
		/// </summary>
		void IDisposable.Dispose()
		{			
			// Dispose below is what releases m_ProtocolManager; without it, that instance stays
			// alive.
			if (m_ProtocolManager != null)
			{
				m_ProtocolManager.Dispose();
				m_ProtocolManager = null;
			}
				
			evUnitDetected = null;
		}

		#endregion
	}
}

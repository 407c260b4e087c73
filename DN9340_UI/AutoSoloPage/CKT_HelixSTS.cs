/*
 * Represents a console reached over Ethernet as a device whose port configuration drives a
 * background listener thread. Assigning DevicePortConfiguration starts, stops or repoints that
 * thread depending on whether the old and new configurations have a comms device. The listener
 * reads 3-byte messages from a socket and posts each one to the UI thread with BeginInvoke, where
 * buffers that pass the checksum are raised through OnSTSDateReceived. Two ManualResetEvents are
 * shared with the listener: one requests a stop and the other confirms it. When the read loop
 * ends, ThreadFinished runs on the UI thread and clears the worker thread, and the assigned port
 * name is saved and loaded as a SoloTrackingSystem XML element.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using KTMidas;
using System.Threading;
using DN9340Managed;
using System.Net.Sockets;
using EthernetCommsAddIn;

namespace DN9340_UI.AutoSoloPage
{
	/// <summary>
	/// Summary description for CKT_HelixSTS.
	/// </summary>
	public class CKT_HelixSTS : UserControl,IKT_NO_UI,IKT_NonUserRemovableDevice, IDisposable, IKT_XMLPersist
	{
		#region Class Properties/Fields


		public delegate void DelegateSTSThreadFinished();
		/// <summary>
		/// Bound to ThreadFinished in the constructor; the listener posts it with BeginInvoke from
		/// its finally block, so it runs on the UI thread.
		/// </summary>
		public DelegateSTSThreadFinished m_DelegateSTSThreadFinished;

		public delegate void DelegateSTSDataReceived(Byte[] ReceivedData);
		/// <summary>
		/// Bound to STSDataReceived; the listener posts each received buffer through it, so
		/// subscribers are called on the UI thread.
		/// </summary>
		public DelegateSTSDataReceived m_DelegateSTSDataReceived;

		/// <summary>
		/// Raised only for buffers that are exactly 3 bytes long and pass CheckCheckSum.
		/// </summary>
		public event DelegateSTSDataReceived OnSTSDateReceived;

		public delegate void PortNameChange(string NewPort);
		/// <summary>
		/// Raised by the DevicePortConfiguration setter with the new AssignedPort, only when it
		/// differs from the current one.
		/// </summary>
		public event PortNameChange OnPortNameChange;


		#endregion

		#region Fields

		/// <summary>
		/// Written as the Ver attribute; ReadXML rejects files whose Ver is higher than this value.
		/// </summary>
		int m_ClassVersion=1;
		IKT_Application m_Application;
		IKT_DeviceType m_DeviceType;
		bool m_bIsDirty=true;

		string m_Name="Helix STS Console";
		IKT_DevicePortConfiguration2 m_PortConfig = new KTMidas.Comms.CKT_DevicePortConfiguration2();
		KT_STSModeOption m_STSMode = KT_STSModeOption.ID_CONSOLE_DIRECT;

		/// <summary>
		/// Set by this control to ask the listener loop to stop; the loop polls it without waiting
		/// at the start of each pass.
		/// </summary>
		ManualResetEvent m_EventStopThread = null;
        /// <summary>
        /// Set by the listener once it has closed its socket; the setter waits on it before going
        /// on.
        /// </summary>
        ManualResetEvent m_EventThreadStopped = null;

		Thread m_WorkerThread;
		/// <summary>
		/// Assigned on the worker thread in StartSTSListener, so it stays null until that thread
		/// has run.
		/// </summary>
		CKT_STSListener m_STSListener;

		#endregion

		#region Constructor/Destructor
		public CKT_HelixSTS()
		{
			m_DelegateSTSThreadFinished = new DelegateSTSThreadFinished(ThreadFinished);
			m_DelegateSTSDataReceived = new DelegateSTSDataReceived(STSDataReceived);

			m_DeviceType = new CKT_DeviceType("Helix STS", "DN9340_UI.AutoSoloPage.CKT_HelixSTS", false);

			m_PortConfig.DeviceType = "Helix STS";
			m_PortConfig.UnitName = m_Name;
			m_PortConfig.CommsDeviceTypes.Add("Ethernet Port");
			m_PortConfig.UnitAddress = -1;

			// Both events start unsignalled, and both are reset again before each new worker
			// thread is started.
			m_EventStopThread = new ManualResetEvent(false);
            m_EventThreadStopped = new ManualResetEvent(false);
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// The configuration's CommsDevice is cleared and the same object is passed to the setter,
		/// so the setter takes its no-comms-to-no-comms branch. That branch signals a live listener
		/// thread and waits for it to stop before the configuration is disposed.
		/// </summary>
		public void Dispose()
		{
			if (m_PortConfig !=null)
			{
				m_PortConfig.AssignedPort = "Not Assigned";
				m_PortConfig.CommsDevice = null;
				DevicePortConfiguration = m_PortConfig;

				((IDisposable)m_PortConfig).Dispose();
				m_PortConfig = null;
			}

			if (m_Application !=null)
				m_Application = null;

			if (m_DeviceType != null)
				m_DeviceType = null;

			GC.SuppressFinalize(this);
		}

		#endregion

		#region IKT_NO_UI Members

		public bool IsDirty
		{
			get{return m_bIsDirty;}
			set{m_bIsDirty=value;}
		}

		public IKT_DevicePortConfiguration2 DevicePortConfiguration
		{
			get{return (IKT_DevicePortConfiguration2)m_PortConfig.Clone();}
			set
			{
				// The four branches below depend only on whether the current and new
				// configurations have a comms device. An exception is reported through
				// CKT_ErrorObject and skips the remaining steps, including the final assignment.
				try
				{
					if (m_PortConfig !=value)
						m_bIsDirty = true;

					// No comms to no comms
					if (m_PortConfig.CommsDevice == null && value.CommsDevice ==null)
					{
						m_PortConfig = value;

						if (m_WorkerThread !=null && m_WorkerThread.IsAlive)
						{
							m_EventStopThread.Set();
							// Waits in 1-second steps until the worker thread has exited. It
							// breaks early once the listener signals m_EventThreadStopped.
							while(m_WorkerThread.IsAlive)
							{
								if (WaitHandle.WaitAll(new ManualResetEvent[1]{m_EventThreadStopped}, 1000, true))
									break;
							}
						}
					}
					// No comms to comms
					else if (m_PortConfig.CommsDevice == null && value.CommsDevice !=null)
					{
						// create a thread
						m_EventStopThread.Reset();
						// Both events are reset so that a stop request or stopped signal left by
						// an earlier thread does not end the new one at once.
						m_EventThreadStopped.Reset();

						m_WorkerThread = new Thread(new ThreadStart(StartSTSListener));
						m_WorkerThread.IsBackground = true;
						m_WorkerThread.Name = "STSListener";
						m_WorkerThread.Start();
					
						// All this sleep is to allow the socket get going
						Thread.Sleep(500);
						try
						{
							// The 500 ms sleep gives the worker time to create m_STSListener. If
							// the listener is still null, the call throws and the catch retries
							// once after another 200 ms.
							Byte[] pAddress = ((CKT_Socket)value.CommsDevice).Address;
							Int64 Port = ((CKT_Socket)value.CommsDevice).Port;

							m_STSListener.UpdateCommsSettings(pAddress, Port);
							
						}
						catch(Exception )
						{
							// If the retry also fails, the failure is swallowed. The listener then
							// has no valid socket and polls every 5 s until Online is set or the
							// configuration changes again.
							Thread.Sleep(200);
							try
							{
								Byte[] pAddress = ((CKT_Socket)value.CommsDevice).Address;
								Int64 Port = ((CKT_Socket)value.CommsDevice).Port;
								m_STSListener.UpdateCommsSettings(pAddress, Port);
							}
							catch(Exception )
							{
								Thread.Sleep(200);
							}

						}
					}
					// comms to no comms
					else if (m_PortConfig.CommsDevice != null && value.CommsDevice == null)
					{
						// end the thread
						if (m_WorkerThread !=null && m_WorkerThread.IsAlive)
						{
							m_EventStopThread.Set();
							while(m_WorkerThread.IsAlive)
							{
								if (WaitHandle.WaitAll(new ManualResetEvent[1]{m_EventThreadStopped}, 1000, true))
									break;
							}
						}
					}
					// comms To comms
					else
					{
						// just update the port
						Byte[] pAddress = ((CKT_Socket)value.CommsDevice).Address;
						Int64 Port = ((CKT_Socket)value.CommsDevice).Port;

						// The running thread is kept; UpdateCommsSettings closes the socket and
						// reopens it on the new address and port.
						m_STSListener.UpdateCommsSettings(pAddress, Port);
					}

					// This compares against the old m_PortConfig, so it has to run before the
					// assignment on the next line.
					if ((OnPortNameChange !=null) && (m_PortConfig.AssignedPort != value.AssignedPort))
						OnPortNameChange(value.AssignedPort);

					m_PortConfig = value;
				}
				catch(Exception err)
				{
					CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, err.Message, "Error loading Comms Information");
				}
			}
		}

		public string Name
		{
			get{return m_Name;}
			set
			{
				m_Name=value;
				// UnitName is kept in step with the control's name.
				m_PortConfig.UnitName=value;
			}
		}

		public IKT_Application theApplication
		{
			get{return m_Application;}
			set
			{
				if (m_Application !=null)
					m_Application = null;

				m_Application = value;
			}
		}
		
		public IKT_DeviceType DeviceType
		{
			get{return m_DeviceType;}
		}
		#endregion

		#region Class Properties/Fields
		
		public string PortName
		{
			get{return m_PortConfig.AssignedPort;}
		}
		public KT_STSModeOption STSMode
		{
			get{return m_STSMode;}
			set
			{
				if (m_STSMode !=value)
					m_STSMode = value;
			}
		}
		public bool AssignedCommsDevice
		{
			get{return (m_PortConfig.CommsDevice !=null);}
		}
		/// <summary>
		/// Setting Online reconnects the listener to the assigned console, so a console that
		/// dropped its connection is listened to again. Other values change nothing.
		/// </summary>
		public eDeviceStatus Online
		{
			set
			{
				// Nothing happens until the worker thread has created the listener.
				if ((eDeviceStatus.Online == value) && (m_PortConfig.CommsDevice !=null) && (m_STSListener !=null))
				{
					CKT_Socket Socket = (CKT_Socket)m_PortConfig.CommsDevice;
					m_STSListener.UpdateCommsSettings(Socket.Address, Socket.Port);
				}
			}
		}
		#endregion

		#region IKT_XMLPersist Members

		public bool WriteXML(XmlWriter xmlFileWriter)
		{
			bool bRetVal = true;
			try
			{
				// Writes an empty element with Ver set to m_ClassVersion and PortName set to the
				// assigned port. Any exception from the writer makes the method return false.
				xmlFileWriter.WriteStartElement("SoloTrackingSystem");
				xmlFileWriter.WriteAttributeString("Ver", m_ClassVersion.ToString());
				xmlFileWriter.WriteAttributeString("PortName",m_PortConfig.AssignedPort);
				xmlFileWriter.WriteEndElement();
			}
			catch
			{
				bRetVal=false;
			}
			return bRetVal;
		}

		public bool ReadXML(XmlReader xmlFileReader)
		{
			bool bRetVal = true;
			try
			{
				if (xmlFileReader.LocalName == "SoloTrackingSystem")
				{
					if (xmlFileReader.HasAttributes)
					{
						// Attributes are read by position, not by name: the first is taken as Ver
						// and the second as PortName, matching the order WriteXML writes them.
						// Read then moves past the element.
						xmlFileReader.MoveToNextAttribute();
						int Ver = Int32.Parse(xmlFileReader.Value);
						
						xmlFileReader.MoveToNextAttribute();
						m_PortConfig.AssignedPort = xmlFileReader.Value;
						xmlFileReader.Read();
					
						// The port name has already been assigned by this point, so a newer file
						// still sets it but returns false after logging the error.
						if (Ver > m_ClassVersion)
						{
							CKT_ErrorObject.AddError(0, (ushort)KT_ErrorCode.INVALID_APPFILE, "Invalid Class Version.  Download a more recent version of software please.", "AutoSoloPage.ReadXML", "DN9340 UI");
							bRetVal=false;
						}

					}
				}
			}
			catch
			{
				bRetVal=false;
			}
			return bRetVal;
		}


		#endregion
		
		#region Private Functions
		/// <summary>
		/// Runs on the worker thread. The listener is given both events and blocks in STSListen
		/// until a stop is requested or an exception ends the loop.
		/// </summary>
		private void StartSTSListener()
		{
			m_STSListener = new CKT_STSListener(m_EventStopThread, m_EventThreadStopped);
			m_STSListener.STSListen(this);
		}

		private void ThreadFinished()
		{
			// terminate the worker thread
			m_WorkerThread.Abort();
			// Cleared so that later IsAlive checks in the setter see no thread.
			m_WorkerThread=null;
		}
		#endregion

		#region STS Interaction
		private void STSDataReceived( Byte[] ReceivedData)
		{
			if (OnSTSDateReceived !=null)
			{
				// Buffers of the wrong length or with a bad checksum are dropped without notice.
				if ((ReceivedData.Length==3) &&  CheckCheckSum( ReceivedData)==true)
				{
					OnSTSDateReceived(ReceivedData);
				}

			}

		}

		/// <summary>
		/// The third byte must equal 255 minus the byte-truncated sum of the first two. For
		/// example, 16 and 32 sum to 48, giving 207; 200 and 100 sum to 300, which wraps to 44,
		/// giving 211.
		/// </summary>
		private bool CheckCheckSum( Byte[] ReceivedData)
		{
			bool bRetVal = false;

			if (ReceivedData.Length == 3)
			{
				if (ReceivedData[2] == (byte)(255 - (byte)(ReceivedData[0]+ReceivedData[1])))
					bRetVal = true;
			}

			return bRetVal;
		}
		#endregion
	}

	/// <summary>
	/// Owns a CKT_Socket and runs the read loop on the worker thread. The control repoints it from
	/// the UI thread through UpdateCommsSettings, and m_bValidSocket carries the state between the
	/// two threads.
	/// </summary>
	public class CKT_STSListener
	{
		private ManualResetEvent  m_EventStop = null;
		private ManualResetEvent  m_EventStopped = null;

		private CKT_Socket m_InternalSocket = null;
		bool m_bContinue=true;

		/// <summary>
		/// True only after Open leaves the status PORT_OPEN; while it is false the loop only
		/// sleeps.
		/// </summary>
		bool m_bValidSocket=false;

		public CKT_STSListener(ManualResetEvent eventStop, ManualResetEvent eventStopped)
		{
			m_EventStop = eventStop;
			m_EventStopped = eventStopped;

			m_InternalSocket = new CKT_Socket();
		}

		/// <summary>
		/// The finally block posts ThreadFinished whether the loop ended through the stop event or
		/// through an exception.
		/// </summary>
		public void STSListen(CKT_HelixSTS Parent)
		{
			try
			{
				while(m_bContinue)
				{
					// stop this thread
					if (m_EventStop.WaitOne(0, true))
					{
						// Close up the comms device
						if (m_InternalSocket !=null)
						{
							m_InternalSocket.Close();
							// lets sleeping for a bit to give the systme a chance to reclaim it's resources
							Thread.Sleep(200);
						}
						m_bContinue=false;

						// Signalled only after the socket is closed, so the waiting setter resumes
						// once the socket has been released.
						m_EventStopped.Set();
						break;
					}
					else
					{
						try
						{
							// we are connected
							if (m_bValidSocket)
							{
								if (m_InternalSocket !=null)
								{
									// When nothing arrives, each pass takes the 500 ms read
									// timeout plus the 100 ms sleep before the stop event is
									// checked again.
									Byte[] pBuff = new Byte[3];
									bool bReceived = false;
									try
									{
										// if it returns false, it didn't receive the exact number of bytes, but it may have received some;
										
										bReceived = m_InternalSocket.ReceiveMsg( ref pBuff, 500);

										if (bReceived)
										{
											UpdateSTS(Parent, pBuff);
											// After a first message, reads continue with a shorter
											// 100 ms timeout until a read returns false. Each
											// read gets its own buffer, as the post is handled
											// later on the UI thread, and only a received buffer
											// is posted; the length and checksum test on the UI
											// side filters it.
											while(bReceived)
											{
												pBuff = new Byte[3];
												bReceived = m_InternalSocket.ReceiveMsg( ref pBuff, 100);
												if (bReceived)
													UpdateSTS(Parent, pBuff);
												Thread.Sleep(100);
											}
										}
										Thread.Sleep(100);
									}
									catch(SocketException )
									{
									}
									pBuff = null;
								}
							}
							else
							{
								// With no valid socket, the stop event is checked only every 5 s,
								// so the setter's wait can last that long.
								Thread.Sleep(5000);
							}
						}
						catch(Exception )
						{
						}
					}
				}
			}
			catch(Exception )
			{
			}
			finally
			{
				Parent.BeginInvoke(Parent.m_DelegateSTSThreadFinished);
			}
		}

		// All in an effort to marshal the error back to the main thread.
		private void UpdateSTS( CKT_HelixSTS Parent, byte[] pBuff)
		{
			object[] param = new object[1];
			param[0] = pBuff;

			// BeginInvoke returns without waiting, so the read loop does not block on the UI
			// thread.
			Parent.BeginInvoke(Parent.m_DelegateSTSDataReceived, param);
		}

		public void UpdateCommsSettings(Byte[] Address, Int64 Port)
		{
			// Cleared first so the listener loop stops reading while the socket is reopened. It is
			// set again only if Open leaves the status PORT_OPEN.
			m_bValidSocket = false;
			try
			{
				if (m_InternalSocket !=null)
				{
					m_InternalSocket.Close();
					// The 200 ms pauses after Close and after Open come before the status is read.
					// Any exception leaves m_bValidSocket false.
					Thread.Sleep(200);
					m_InternalSocket.Address = Address;
					m_InternalSocket.Port = Port;
					m_InternalSocket.Open();
					Thread.Sleep(200);
					if (m_InternalSocket.Status == enPortStatus.PORT_OPEN)
						m_bValidSocket = true;
				}
			}
			catch(Exception )
			{
			}
		}

	}
}

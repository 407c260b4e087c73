/*
 * Registers an Ethernet device type with the host application's comms manager. Setting
 * theApplication or theCommsManager stores the manager. Connect then builds a new
 * CKT_EthernetDeviceType, hands it that manager and adds it, replacing any device from an earlier
 * Connect. Disconnect removes the device from the manager and disposes it, while Dispose only
 * disposes it and drops the references. Exceptions in Connect are reported through CKT_ErrorObject
 * and are not rethrown.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using KTMidas;

namespace EthernetCommsAddIn
{
	/// <summary>
	/// Summary description for CKT_EthernetCommsAddIn.
	/// </summary>
	public class CKT_EthernetCommsAddIn : IKT_CommsAddIn
	{
		// IKT_AddIn members
    private const int m_MaxAssignments = 32;
    private CKT_EthernetDeviceType m_EthernetDevice = null;
    IKT_CommsManagerSetUp2 m_CommsManager = null;
    IKT_Application m_appTheApp = null;
    #region constructor
    public CKT_EthernetCommsAddIn()
    {
    }
    #endregion
    #region Connection

    public IKT_Application theApplication
    {
      get
      {
        return m_appTheApp;
      }
      set
      {
        m_appTheApp = value;
        if ( m_appTheApp != null )
        {
          // The cast throws InvalidCastException if the manager does not implement
          // IKT_CommsManagerSetUp2. A null application leaves any earlier manager in place.
          m_CommsManager = (IKT_CommsManagerSetUp2)m_appTheApp.CommsManager;
        }
      }
    }

    /// <summary>
    /// Function to Disconnect the comms addin.
    /// </summary>
    public void Disconnect()
    {
      if ( m_appTheApp != null )
      {
        m_appTheApp = null;
      }

      if ( m_CommsManager != null )
      {
        // The device is removed from the manager before it is disposed, so the manager is not left
        // holding a disposed device.
        m_CommsManager.RemoveCommsDeviceType( m_EthernetDevice );
        m_CommsManager = null;
      }

      if ( m_EthernetDevice != null )
      {
        m_EthernetDevice.Dispose();
        m_EthernetDevice = null;
      }
    }
    #endregion

    /// <summary>
    /// returns information about the shared lib
    /// </summary>
    public System.Diagnostics.FileVersionInfo fviFileInfo
    {
      get
      {
        FileVersionInfo fvi;
        // Version details are read from the file the executing assembly was loaded from.
        string sFileName = System.Reflection.Assembly.GetExecutingAssembly().Location;
        fvi = FileVersionInfo.GetVersionInfo( sFileName );
        return ( fvi );
      }
    }

    /// <summary>
    /// Function to Connect a comms addin.
    /// </summary>
    public void Connect()
    {
      try
      {
        // Setup devices and add them to Apps
        if ( m_CommsManager != null )
        {
          // A repeated Connect first removes and disposes the earlier device, so only one device
          // from this add-in is registered at a time.
          if ( m_EthernetDevice != null )
          {
            m_CommsManager.RemoveCommsDeviceType( m_EthernetDevice );
            m_EthernetDevice.Dispose();
            m_EthernetDevice = null;
          }

          m_EthernetDevice = new CKT_EthernetDeviceType();
          // The device gets the manager before it is added to it.
          m_EthernetDevice.CommsManager = (IKT_CommsManager)m_CommsManager;
          m_CommsManager.AddCommsDeviceType( m_EthernetDevice );
        }
        else
        {
          // Without a manager nothing is registered, so theApplication or theCommsManager must be
          // set before Connect.
          CKT_ErrorObject.AddError( KT_ErrorSeverity.Warning, "Error in Connecting to AddIN", "Connect" );
        }
      }
      catch ( Exception ex )
      {
        CKT_ErrorObject.AddError( KT_ErrorSeverity.Error,
                                  ex.Message,
                                  "Connect", "DN9848.Connect", "KT_H1000AddIn" );
      }
    }
    #region "I Dispose Methods"
    public void Dispose()
    {
      // Unlike Disconnect, this does not remove the device from the manager.
      m_CommsManager = null;
      m_appTheApp = null;
      if ( m_EthernetDevice != null )
      {
        m_EthernetDevice.Dispose();
        m_EthernetDevice = null;
      }
    }
    #endregion
    // End of inherited IKT_AddIn members.
    // Any CommsAddIn specific member are added here.
    #region Helper functions
    // IKT_CommsAddIn members: 
    public IKT_CommsManagerSetUp theCommsManager
    {
      get
      {
        return m_CommsManager;
      }
      set
      {
        // The same cast rule as theApplication applies here: a value lacking
        // IKT_CommsManagerSetUp2 throws InvalidCastException.
        m_CommsManager = (IKT_CommsManagerSetUp2)value;
      }
    }
    #endregion
    // End of inherited IKT_CommsAddin members.
  }
}

/*
 * A Windows Forms control that edits, displays and saves the settings of one Ethernet comms
 * device: an IP address picked from a drop-down list, a typed port number and an echo on/off
 * choice. All three values live in one CKT_EthernetDevicePortSettings object, m_PortConfig, which
 * the properties, event handlers, XML read and write, and both Clone methods go through.
 * ValidateResources rebuilds the address list from the comms manager, when one is set, and selects
 * the stored address. It runs on Load and again after ReadXML. Selecting a list item is the only
 * path from the drop-down back into m_PortConfig.Address. m_Initialising keeps Load's own filling
 * of the port box from being treated as a user edit.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using KTMidas;
using KTMidas.UtilityClasses;
using System.Runtime.InteropServices;

namespace EthernetCommsAddIn
{

	/// <summary>
	/// Configuration control for an Ethernet comms device type.
	/// </summary>
	[GuidAttribute("35130860-DB3F-4935-9757-0C8C454B83FC")]
	[ClassInterfaceAttribute(ClassInterfaceType.None)]
	public class CKT_EthernetDeviceType :
		System.Windows.Forms.UserControl,
		KTMidas.IKT_CommsDeviceType2,
		KTMidas.IKT_XMLPersist
	{
		#region fields

		/// <summary>
		/// Written as "Ver" by WriteXML; ReadXML rejects any stored version greater than this value
		/// of 0.
		/// </summary>
		const int m_ClassVersion		=	0;

		private System.ComponentModel.IContainer components			= null;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtPortNumber;
		private System.Windows.Forms.Label lblConfig;

		// Data members
		private IKT_CommsManagerEthernetValidation m_CommsManager		=	null;

		/// <summary>
		/// While true, txtPortNumber_TextChanged does not copy the text into m_PortConfig, so Load
		/// can show the stored port without re-parsing it.
		/// </summary>
		private bool	m_Initialising = true;
		protected string m_MyProgID = "EthernetCommsAddIn.CKT_EthernetDeviceType";
		private string	m_strElementName = "CommsDeviceCLSID";

		/// <summary>
		/// Returned by the ProgID property; m_MyProgID is the value WriteXML saves as
		/// CommsDeviceCLSID.
		/// </summary>
		private		string	m_SocketProgID = "EthernetCommsAddIn.CKT_Socket";
		private		string	m_CommsDeviceTypeName = "Ethernet Port";
		private		int		m_MaxAssignments = 32;
		private System.Windows.Forms.ToolTip m_ToolTips;
		private System.Windows.Forms.ComboBox m_cbEthernetPorts;
		private System.Windows.Forms.Label lblEcho;
		private System.Windows.Forms.RadioButton rbEchoOff;
		private System.Windows.Forms.RadioButton rbEchoOn;

		private		CKT_EthernetDevicePortSettings		m_PortConfig			=	null;

		/// <summary>
		/// Set when the selected list entry is "Resource Missing"; CommsSettings then shows the
		/// stored address as missing instead of as a normal assignment.
		/// </summary>
		private	bool	m_bInvalid = false;

		#endregion

		#region constructors / destructors

		public CKT_EthernetDeviceType()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			m_PortConfig = new	CKT_EthernetDevicePortSettings();
			
			if	(m_PortConfig.Echo == true)	{
				rbEchoOn.Checked = true;
			}
			else	{
				rbEchoOff.Checked = true;
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Only the reference is released; the manager is not disposed by this control.
				m_CommsManager = null;
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
			// CSLA.NET code recommends SuppressFinalize on all CSLA managed classes
			GC.SuppressFinalize(this);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.txtPortNumber = new System.Windows.Forms.TextBox();
			this.lblConfig = new System.Windows.Forms.Label();
			this.m_ToolTips = new System.Windows.Forms.ToolTip(this.components);
			this.m_cbEthernetPorts = new System.Windows.Forms.ComboBox();
			this.lblEcho = new System.Windows.Forms.Label();
			this.rbEchoOff = new System.Windows.Forms.RadioButton();
			this.rbEchoOn = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 78);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(40, 16);
			this.label1.TabIndex = 13;
			this.label1.Text = "Port";
			// 
			// txtPortNumber
			// 
			this.txtPortNumber.Location = new System.Drawing.Point(105, 78);
			this.txtPortNumber.MaxLength = 7;
			this.txtPortNumber.Name = "txtPortNumber";
			this.txtPortNumber.Size = new System.Drawing.Size(64, 20);
			this.txtPortNumber.TabIndex = 12;
			this.txtPortNumber.Text = "";
			this.m_ToolTips.SetToolTip(this.txtPortNumber, "Enter a Port Number");
			this.txtPortNumber.TextChanged += new System.EventHandler(this.txtPortNumber_TextChanged);
			this.txtPortNumber.Leave += new System.EventHandler(this.txtBox_Leave);
			// 
			// lblConfig
			// 
			this.lblConfig.Location = new System.Drawing.Point(0, 40);
			this.lblConfig.Name = "lblConfig";
			this.lblConfig.Size = new System.Drawing.Size(64, 16);
			this.lblConfig.TabIndex = 11;
			this.lblConfig.Text = "IP Address";
			// 
			// m_cbEthernetPorts
			// 
			this.m_cbEthernetPorts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_cbEthernetPorts.Location = new System.Drawing.Point(105, 40);
			this.m_cbEthernetPorts.Name = "m_cbEthernetPorts";
			this.m_cbEthernetPorts.Size = new System.Drawing.Size(271, 21);
			this.m_cbEthernetPorts.TabIndex = 15;
			this.m_cbEthernetPorts.SelectedIndexChanged += new System.EventHandler(this.m_cbEthernetPorts_SelectedIndexChanged);
			// 
			// lblEcho
			// 
			this.lblEcho.Location = new System.Drawing.Point(0, 125);
			this.lblEcho.Name = "lblEcho";
			this.lblEcho.Size = new System.Drawing.Size(49, 19);
			this.lblEcho.TabIndex = 16;
			this.lblEcho.Text = "Echo";
			// 
			// rbEchoOff
			// 
			this.rbEchoOff.Location = new System.Drawing.Point(105, 124);
			this.rbEchoOff.Name = "rbEchoOff";
			this.rbEchoOff.Size = new System.Drawing.Size(121, 16);
			this.rbEchoOff.TabIndex = 17;
			this.rbEchoOff.Text = "Generic Echo Off";
			this.rbEchoOff.CheckedChanged += new System.EventHandler(this.rbEchoOff_CheckedChanged);
			// 
			// rbEchoOn
			// 
			this.rbEchoOn.Location = new System.Drawing.Point(105, 146);
			this.rbEchoOn.Name = "rbEchoOn";
			this.rbEchoOn.Size = new System.Drawing.Size(112, 24);
			this.rbEchoOn.TabIndex = 18;
			this.rbEchoOn.Text = "Generic Echo On";
			this.rbEchoOn.CheckedChanged += new System.EventHandler(this.rbEchoOn_CheckedChanged);
			// 
			// CKT_EthernetDeviceType
			// 
			this.Controls.Add(this.rbEchoOn);
			this.Controls.Add(this.rbEchoOff);
			this.Controls.Add(this.lblEcho);
			this.Controls.Add(this.m_cbEthernetPorts);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtPortNumber);
			this.Controls.Add(this.lblConfig);
			this.Name = "CKT_EthernetDeviceType";
			this.Size = new System.Drawing.Size(528, 276);
			this.Load += new System.EventHandler(this.CKT_EthernetDeviceType_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#endregion

		#region properties

		#region IKT_CommsDeviceType members

		public string CommsDeviceTypeName
		{
			get	{	return m_CommsDeviceTypeName;	}
		}

		public	IKT_CommsDeviceType2	Clone()
		{
			// The new control starts with its own default settings object. Every value below is
			// then copied into it through the public setters.
			CKT_EthernetDeviceType		Target = new CKT_EthernetDeviceType();

			try
			{
				// this.ProgID returns m_SocketProgID, so Initialise stores that value; the line
				// assigning m_MyProgID afterwards restores this control's own value.
				Target.Initialise( this.CommsDeviceTypeName, this.ProgID, this.MaxAssignments );
				// The Address getter returns a copy, so the clone does not share this control's
				// byte array.
				Target.Address = this.Address;
				Target.PortNumber = this.PortNumber;
				Target.Echo = this.Echo;
				Target.m_MyProgID = this.m_MyProgID;
				Target.m_CommsManager = this.m_CommsManager;
			}
			catch( System.Exception E )
			{
				// The error is logged, and the partly filled Target is still returned.
				CKT_ErrorObject.AddError(
					KTMidas.KT_ErrorSeverity.Error,
					E.Message,
					"Create EthernetCommsAddIn Clone" );
			}
			return	Target;
		}

		private void m_cbEthernetPorts_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			try	{
				if	( m_cbEthernetPorts.SelectedItem != null )	{

					string		strSelected	=	m_cbEthernetPorts.SelectedItem.ToString();
					int		StrPtr	=	0;
					StringBuilder	Value	=	new StringBuilder();
					byte[]		CommsAddr	=	new byte[]{0x0, 0x0, 0x0, 0x0};
		
					// For "Resource Missing", m_PortConfig.Address is left unchanged, so the
					// stored address is kept for display.
					if	( m_cbEthernetPorts.SelectedItem.ToString() == "Resource Missing" ) {
						// (E4011) Need to allow for missing or disconnected resources.
						m_bInvalid	=	true;
					}
					else	if	( m_cbEthernetPorts.SelectedItem.ToString() !=  "Not Assigned" ) {

						// Guaranteed to be byte IP Address (i.e. 00.00.00.00)
						// We need to parse the string into its 4 discrete parts
						for ( int	i=0 ; i<4 ; i++ ) {
						
							// Extract Digits;
							while ( StrPtr < strSelected.Length && CKT_Character.IsNumeric( strSelected[StrPtr] ) ) {
								Value.Append( strSelected[StrPtr] );
								StrPtr++;
							}

							// Got overflow because of Dot Separator or broken IP String. Not expected, but fail safe if that's the
							// case.

							if	( StrPtr == 0	)
								break;

							// A group above 255, or an empty group, throws. The empty catch below
							// then leaves the previous address in place.
							CommsAddr[i] = Convert.ToByte( Convert.ToInt16( Value.ToString()));
							// Skips the one separator character after each digit group.
							StrPtr++;
							Value.Remove(0, Value.Length );
				
						}
						m_PortConfig.Address = CommsAddr;
						m_bInvalid = false;
					}
					else {
						m_bInvalid = false;
						m_PortConfig.Address = CommsAddr;
					}
				}
			}
			catch	{
			}
		}

		private void txtBox_Leave(object sender, System.EventArgs e)
		{
			TextBox		tb	=	(TextBox)sender;
			// On a blank box, a message is shown and focus is put back on the box.
			if	( tb.Text.Length == 0	)	{

				MessageBox.Show( 
					"Configuration fields must not be left blank.", "Text Box Leave");
				tb.Focus();
			}
		}

		private void CKT_EthernetDeviceType_Load(object sender, System.EventArgs e)
		{
			m_Initialising = true;

			// Fills and selects the address list. Setting SelectedIndex raises
			// SelectedIndexChanged, which parses the chosen item back into m_PortConfig.Address.
			ValidateResources();

			txtPortNumber.Text	= m_PortConfig.PortNumber.ToString();	
			if(m_PortConfig.Echo == true)	{
				rbEchoOn.Checked = true;
			}
			else	{
				rbEchoOff.Checked = true;
			}

			m_Initialising = false;
		}
		#endregion
		#region IKT_EthernetPortConfiguration members

		public byte[] Address
		{
			get	{

				// A copy is returned, so changing the returned array does not change the stored
				// address.
				return (byte[])m_PortConfig.Address.Clone();
			}
			set {
				m_PortConfig.Address = value;
			}
		}
		public long PortNumber
		{
			get	{

				return m_PortConfig.PortNumber;
			}
			set	{
				
				m_PortConfig.PortNumber	=	value;
			}
		}
		public bool Echo
		{
			get
			{
				return m_PortConfig.Echo;
			}
			set
			{
				m_PortConfig.Echo	= value;
			}
		}
		#endregion

		#region event handlers

		private void txtPortNumber_TextChanged(object sender, System.EventArgs e)
		{
			// Check that the text box is populated.

			try	{

				if(	m_Initialising == false && txtPortNumber.Text.Length > 0)	{
					// Text that is not a number, or is outside the int range, throws and shows the
					// message. PortNumber then keeps its last value. Empty text is skipped here
					// and handled by txtBox_Leave.
					m_PortConfig.PortNumber = Convert.ToInt32(txtPortNumber.Text);
				}

			}

			catch {

				MessageBox.Show(
					"An error has occurred in the Port Number text changed function.", "Port Number Changed");
			}
		}

		#endregion
		#region IKT_CommsDeviceType members

		/// <summary>
		/// Changes only the name, ProgID and assignment limit; the address, port and echo settings
		/// are not touched.
		/// </summary>
		public void	Initialise(
			string	CommsDeviceTypeName,
			string	ProgID,
			int		MaxAssignments )
		{
			m_CommsDeviceTypeName	=	CommsDeviceTypeName;
			m_MyProgID				=	ProgID;
			m_MaxAssignments		=	MaxAssignments;
		}

		public	KT_COMMS_PORT_TYPE	PortType
		{
			get	{
					return	KT_COMMS_PORT_TYPE.KT_COMMS_IP_PORT;
				}
		}

		public	int	MaxAssignments
		{
			get	{
					return m_MaxAssignments;
				}
		}

		/// <summary>Used for display purposes</summary>
		public string CommsSettings
		{
			get	{

					StringBuilder	Output	=	new StringBuilder();

					string		IPAddr		=	GenerateIPString();	

					if	( m_bInvalid == true )	{
							Output.Append( "Resource Missing (" );
							Output.Append( IPAddr );
							Output.Append( ")" );
					}
					else	if	(	IPAddr != "0.0.0.0" && IPAddr != "Not Assigned"	)	{
							Output.Append( "Add: " );
							Output.Append( IPAddr );
							Output.Append( ". ");

							Output.Append( "Port: ");
							Output.Append( m_PortConfig.PortNumber.ToString() );
						}
					else	{
							Output.Append( "Not Assigned" );
						}

					if	( m_PortConfig.Echo == true )	{
							Output.Append( " On" );
						}
					else	{
							Output.Append( " Off" );
						}

					return	Output.ToString();
				}
		}

		public	string	EnumeratorTestString
		{
			get	{
					return	GenerateIPString();
				}
		}

		private		string	GenerateIPString()		{

			StringBuilder	IPAddr		=	new StringBuilder();
			
			for ( int i=0 ; i<3 ; i++ ) {
						IPAddr.Append( m_PortConfig.Address[i].ToString() );
						IPAddr.Append( "." );
					}

			IPAddr.Append( m_PortConfig.Address[3].ToString() );
			return	IPAddr.ToString();
		}

		public string ProgID
		{
			get	{	
					return m_SocketProgID;
				}

			// Assignments are ignored, so ProgID always reads m_SocketProgID.
			set {	/*Empty override*/	}
		}

		/// <summary>Fills the address list and selects the configured IP Address.</summary>
		public	void	ValidateResources()
		{
			bool		bInSearch	=	false;

			try
			{
				// First get the IP Address we're supposedly using.

				string		Add		=	GenerateIPString();
				
				
				// The list is rebuilt on each call. Without a comms manager, it holds only "Not
				// Assigned".
				m_cbEthernetPorts.Items.Clear();

				if	( m_CommsManager != null )
						m_CommsManager.ListFreeAddresses(Add, m_cbEthernetPorts);
				else
					m_cbEthernetPorts.Items.Add("Not Assigned");

				if	( m_CommsManager != null )	{

					// We have in search. We must therefore search the list from IKT_CommsManager for relevant IP Address and
					// Port, construct the display string, and insert it into the resource list.

					Hashtable		HtPortList	=	m_CommsManager.PortNames;

					// If 0, then no resource search. Don't bother to look anywhere. use default strings.
					if	(	HtPortList.Count		>	0	)	{

						// Starts at 1, so item 0 keeps its text. Each later item must be a string.
						// It is replaced by its PortNames entry, or by the key followed by "
						// Device Unknown" when PortNames has no entry for it.
						for	( int wIndex=1 ; wIndex<m_cbEthernetPorts.Items.Count ; wIndex++ )	{

							string		strKey			=	(string)m_cbEthernetPorts.Items[wIndex];

							if	( HtPortList.Contains( strKey ) == true)	{
								m_cbEthernetPorts.Items.RemoveAt(wIndex);
								m_cbEthernetPorts.Items.Insert(wIndex, HtPortList[ strKey ] );
							}
							else	{
								m_cbEthernetPorts.Items.RemoveAt(wIndex);
								// May have been in search; but can't find any DN9340 physical device.
								m_cbEthernetPorts.Items.Insert(wIndex, strKey + " Device Unknown" );
							}
						}
					}
				}

				// An unassigned address selects the first item.
				if	( Add == "0.0.0.0" )	{
					m_cbEthernetPorts.SelectedIndex = 0;
				}
				else	{

					for ( int i=0 ; i < m_cbEthernetPorts.Items.Count ; i++ )	{
						// The first item that is the address itself, or the address followed by
						// its unit's name, is selected.
						if ((m_cbEthernetPorts.Items[i].ToString() + " ").StartsWith(Add + " ")) {
							m_cbEthernetPorts.SelectedIndex = m_cbEthernetPorts.Items.IndexOf(m_cbEthernetPorts.Items[i]);
							bInSearch	=	true;
							break;
						}
					}
					
					// E4011: Allow for Resource Missing where we do not ignore them.
					if	( bInSearch == false )	{
						// Appends and selects the entry. The selection handler then sets
						// m_bInvalid and keeps the stored address.
						m_cbEthernetPorts.SelectedIndex	=	m_cbEthernetPorts.Items.Add("Resource Missing" );
					}
				}
			} 
			catch ( System.Exception E ) {
				// Logged only as a warning; the list may be left partly rebuilt.
				CKT_ErrorObject.AddError(
					KTMidas.KT_ErrorSeverity.Warning,
					E.Message,
					"Validating Serial Device Resources on Machine");

			} 
		}
		#endregion
		#region IKT_XMLPersist members

		/// <summary>Gets Settings from XMLReader class overloaded to recieve the correct data for this type.</summary>
		/// <remarks>Expects to receive the Start Event of relevant section</remarks>
		public bool ReadXML(XmlReader Reader)
		{
			
			bool	RetVal	=	true;

			try
			{
				// Reads only when the reader is on the CommsDeviceCLSID element; otherwise it
				// returns true with nothing changed. The attributes are taken by position, in the
				// order Ver, Address, Port, Echo, not by name.
				if (Reader.LocalName == m_strElementName)	{
					if	( Reader.HasAttributes )	{

						// Version 
						Reader.MoveToNextAttribute();
						int		i	=	int.Parse(Reader.Value);
						// A newer stored version is reported, and the remaining attributes are not
						// read.
						if	( i > 0 )	{
							CKT_ErrorObject.AddError(
								0, 1, "Invalid Class Version.  Download a more recent version of software please.",
								"AutoSoloPage.ReadXML", "DN9340 UI");
							RetVal = false;
						}
						else	{
							// IP Address. 
							Reader.MoveToNextAttribute();
							m_PortConfig.Address = System.Net.IPAddress.Parse( Reader.Value ).GetAddressBytes();

							// Port Number
							Reader.MoveToNextAttribute();
							// Parsed as int, so a stored port must fit the int range even though
							// PortNumber is a long.
							m_PortConfig.PortNumber = int.Parse( Reader.Value );

							// Echo
							Reader.MoveToNextAttribute();
							m_PortConfig.Echo	=	bool.Parse( Reader.Value );
						}
					}
				}
			}
			catch (System.Exception e)	{
				CKT_ErrorObject.AddError(
					KT_ErrorSeverity.Error,
					e.Message,
					"XML error reading Ethernet Port settings",
					"Load Communcation Settings",
					"CKT_EthernetDeviceType");
				RetVal = false;
			}

			// Runs even after a parse failure, so the list matches whatever address is now held.
			ValidateResources();
			return RetVal;
		}


		/// <summary>Overload for derived classes to write data to XMLWriter.
		/// </summary>
		/// <returns>Should Return true if no errors thrown.</returns>
		public	bool WriteXML(XmlWriter Writer)
		{
			bool	RetVal	=	false;
			try	{
				Writer.WriteStartElement("CommsDeviceType");
				Writer.WriteAttributeString("CommsDeviceTypeName", m_CommsDeviceTypeName); 

				Writer.WriteAttributeString("CommsDeviceCLSID", m_MyProgID);

				// Numbers and the echo flag are written with the current culture's ToString, and
				// ReadXML parses them the same way.
				Writer.WriteAttributeString("Ver", m_ClassVersion.ToString());

				// The IP Address is written as its dotted string.
				Writer.WriteAttributeString("Address", m_PortConfig.Addr );	
				
				Writer.WriteAttributeString("Port", m_PortConfig.PortNumber.ToString() );

				Writer.WriteAttributeString("Echo", m_PortConfig.Echo.ToString()); 

				Writer.WriteEndElement();

				RetVal	=	true;
			}	
			catch (System.Exception e)	{
				CKT_ErrorObject.AddError(
					KT_ErrorSeverity.Error,
					e.Message,
					"XML error saving Ethernet Port settings",
					"Save Communcation Settings",
					"CKT_EthernetDeviceType");}

			return RetVal;
		}
		#endregion

		#region IKT_EthernetPortConfiguration members

		/// <summary>
		/// The getter hands out the live settings object, not a copy.
		/// </summary>
		public	KTMidas.IKT_ManagedPortConfiguration		PortConfigurationSettings
		{
			get	{
					return	m_PortConfig;
				}

			set	{
					// Only the address and port are taken; Echo is not copied, and values of any
					// other type are ignored.
					if	( value is CKT_EthernetDevicePortSettings )	{
						m_PortConfig.Address	=	((CKT_EthernetDevicePortSettings)value).Address;
						m_PortConfig.PortNumber	=	((CKT_EthernetDevicePortSettings)value).PortNumber;
					}
				}
		}

		/// <summary>Get/Set the Ethernet Comms Manager Reference</summary>
		public	KTMidas.IKT_CommsManager			CommsManager
		{
			get	{
					return (IKT_CommsManager)	m_CommsManager;
				}
			set	{
					// A manager that does not implement IKT_CommsManagerEthernetValidation is
					// ignored, and the previous one is kept.
					if	( value is KTMidas.IKT_CommsManagerEthernetValidation )	{
							m_CommsManager	=	(IKT_CommsManagerEthernetValidation)	value;
						}
				}
		}

		public	void	Clone( KTMidas.IKT_ManagedPortConfiguration Target )
		{
 			// Target must be a CKT_EthernetDeviceType, or the cast throws. Unlike the other Clone,
 			// this one keeps m_MyProgID as the ProgID and does not copy the comms manager.
 			CKT_EthernetDeviceType		TargetDN	=	(CKT_EthernetDeviceType) Target;

			TargetDN.Initialise( this.m_CommsDeviceTypeName, this.m_MyProgID, this.m_MaxAssignments );
			TargetDN.Address = this.Address;
			TargetDN.PortNumber = this.PortNumber;
			TargetDN.Echo = this.Echo;

			return;
		}
		#endregion
		#endregion

		private void rbEchoOff_CheckedChanged(object sender, System.EventArgs e)
		{
			// Each echo handler stores its fixed value without reading the button's Checked state.
			m_PortConfig.Echo	=	false;
		}								

		private void rbEchoOn_CheckedChanged(object sender, System.EventArgs e)
		{
			m_PortConfig.Echo	=	true;
		}
	}
}

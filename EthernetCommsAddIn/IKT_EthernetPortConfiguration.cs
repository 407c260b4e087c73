using KTMidas;

namespace EthernetCommsAddIn
{
	/// <summary>Amplify settings for an Ethernet comms type for configuration prior to
	/// attempting to optimise Ethernet connectivity. </summary>
	public	interface	IKT_EthernetPortConfiguration	:	IKT_ManagedPortConfiguration
	{

		/// <summary>IP Address of the machine.</summary>
		byte[] Address
		{
			// Callers that format the address read exactly four bytes from it.
			get;
			set;
		}

		/// <summary>What port we're on</summary>
		long	PortNumber
		{
			get;
			set;
		}

		/// <summary>Turn ON/OFF Echo</summary>
		///<remarks>Intend a full feature echo in the future.</remarks>
		bool	Echo
		{
			get;
			set;
		}

	}
}

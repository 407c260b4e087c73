using System;

namespace EthernetCommsAddIn
{
	/// <summary>Exception raised when we detect a socket has disconnected.</summary>
	public	class	SocketDisconnectException	:	System.Exception	{

		public	SocketDisconnectException()	{
		}

		/// <summary>
		/// The message is fixed whatever caused the disconnect.
		/// </summary>
		public override	string		Message
		{
			get	{
					return	"The Server has disconnected the Socket.";
				}
		}
	}

}

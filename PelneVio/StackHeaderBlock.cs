namespace PelneVio
{
	/// <summary>
	/// One message as it is queued or received: the header fields, the data (without header or
	/// CRC) and, for a queued message, the whole frame as BuildMessage made it.
	/// </summary>
	public class StackHeaderBlock
	{
		public ushort wSourceAddress;
		public ushort wDestAddress;
		public ushort wFunctionCode;
		public ushort wChannelID;		// 0xFF when not used
		public ushort wItemIndex;		// 0xFF when not used
		public ushort wDeviceID;
		public ushort wDataSize;
		public ushort wReplyLength;		// whole reply frame the caller expects
		public ushort wMsgTimeout;		// ms; 0 means the protocol's default
		public byte[] pData;
		public byte[] pMessage;			// the frame to send
	}
}

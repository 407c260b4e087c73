namespace PelneVio
{
	/// <summary>
	/// An entry of the message queue: the message and its send state.
	/// </summary>
	public class KT_StackFrame
	{
		public StackHeaderBlock pHeaderBlock;
		public bool bSent;
		public bool bAckRequired;
		public bool bRetryOnFail;
		public uint ulRetries;
		public int iStackedTime;
		public int iTxTime;
		public int iRxTime;

		/// <summary>
		/// True when the header is the one this frame holds (the message sent).
		/// </summary>
		public bool CompareEcho(StackHeaderBlock pHeader)
		{
			return (pHeaderBlock == pHeader);
		}

		/// <summary>
		/// True when the received header answers this frame: the same function code, from the
		/// unit it was sent to. A message from the Rapide (33) names in its destination the
		/// unit it is about.
		/// </summary>
		public bool CompareReply(StackHeaderBlock pHeader)
		{
			if(pHeader.wFunctionCode != pHeaderBlock.wFunctionCode)
			{
				return false;
			}
			return (pHeader.wSourceAddress == pHeaderBlock.wDestAddress)
				|| ((33 == pHeader.wSourceAddress) && (pHeader.wDestAddress == pHeaderBlock.wDestAddress));
		}

		/// <summary>
		/// True when the header is the same command as this frame's, to the same unit, channel
		/// and item, so the newer one can take its place.
		/// </summary>
		public bool CompareDuplicate(StackHeaderBlock pHeader)
		{
			return (pHeader.wDestAddress == pHeaderBlock.wDestAddress)
				&& (pHeader.wFunctionCode == pHeaderBlock.wFunctionCode)
				&& (pHeader.wChannelID == pHeaderBlock.wChannelID)
				&& (pHeader.wItemIndex == pHeaderBlock.wItemIndex);
		}
	}
}

using System;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using KTMidas.Comms;
using KTMidas;
using EthernetCommsAddIn;

namespace PelneVio
{
	/// <summary>
	/// The message service thread and the wire format: the queue is served one message at a time,
	/// the head frame is sent and its reply awaited, with retries, before the next is sent.
	/// </summary>
	public partial class CPelneVio
	{
		protected const byte SYNC_BYTE_0 = 0xA5;
		protected const byte SYNC_BYTE_1 = 0x5A;
		protected const int MSG_OVERHEAD = 12;		// header (10) + CRC (2)

		// The last message read; AcknowledgeMessage acts on it when it answers no queued message.
		protected StackHeaderBlock m_ReceivedHeader;

		protected void StartThread()
		{
			m_hMsgStackServiceThread = new Thread(new ThreadStart(MsgStackServiceThread));
			m_hMsgStackServiceThread.IsBackground = true;
			m_hMsgStackServiceThread.Name = "PelneVio message service";
			m_hMsgStackServiceThread.Start();
		}

		private void MsgStackServiceThread()
		{
			try
			{
				while(true)
				{
					// Index 0 is the exit event. While messages wait, the queue is served at once.
					int nEvent = WaitHandle.WaitAny(m_EventHandles, (0 < m_MsgStack.Count) ? 0 : 100, false);
					if(0 == nEvent)
					{
						break;
					}
					if(false == WaitForLink(100))
					{
						continue;
					}
					if(false == GetSync())
					{
						ProcessSyncMessage();
					}
					if(false == ServiceMessageStack())
					{
						break;
					}
				}
			}
			catch(Exception oEx)
			{
				// Dispose closes the events and the port under a thread that is still reading.
				Debug.WriteLine(oEx.Message);
			}
			try
			{
				m_hMsgThreadStopped.Set();
			}
			catch(Exception)
			{
			}
		}

		/// <summary>
		/// Sends the head frame if it has not been sent, and reads until its reply comes or its
		/// timeout ends. A frame that times out is sent again while it has retries left, and
		/// otherwise is removed and reported. Returns false once the exit event is seen.
		/// </summary>
		private bool ServiceMessageStack()
		{
			KT_StackFrame pFrame = null;
			IKT_ManagedCommsDevice pPort = m_Port;
			Monitor.Enter(m_MsgStack);
			if(0 < m_MsgStack.Count)
			{
				pFrame = (KT_StackFrame)m_MsgStack[0];
			}
			Monitor.Exit(m_MsgStack);

			if(null == pFrame)
			{
				if(ListenWhenIdle && (null != pPort) && (enPortStatus.PORT_OPEN == pPort.Status))
				{
					bool bIdle = false;
					ReceiveMessages(pPort, 50, ref bIdle);
				}
				return true;
			}

			if(false == pFrame.bSent)
			{
				pFrame.bSent = true;
				pFrame.iTxTime = Environment.TickCount;
				try
				{
					if(null != pPort)
					{
						pPort.SendMsg(pFrame.pHeaderBlock.pMessage, pFrame.pHeaderBlock.wReplyLength);
					}
				}
				catch(SocketDisconnectException oEx)
				{
					Debug.WriteLine(oEx.Message);
				}
			}

			int nTimeout = (0 != pFrame.pHeaderBlock.wMsgTimeout) ? pFrame.pHeaderBlock.wMsgTimeout : (int)m_ulTimeout;
			bool bReplied = false;
			int nLeft = nTimeout - (Environment.TickCount - pFrame.iTxTime);
			while((false == bReplied) && (0 < nLeft))
			{
				if(false == ReceiveMessages(pPort, nLeft, ref bReplied))
				{
					// Nothing to read (no link, or the peer has gone): the timeout still runs out.
					nLeft = nTimeout - (Environment.TickCount - pFrame.iTxTime);
					if((0 < nLeft) && m_hMsgThreadExitEvent.WaitOne(nLeft, false))
					{
						return false;
					}
				}
				nLeft = nTimeout - (Environment.TickCount - pFrame.iTxTime);
			}

			if(false == bReplied)
			{
				bool bFailed = false;
				Monitor.Enter(m_MsgStack);
				if((0 < m_MsgStack.Count) && (pFrame == m_MsgStack[0]))
				{
					if(pFrame.bRetryOnFail && (pFrame.ulRetries < m_ulRetries))
					{
						pFrame.ulRetries++;
						pFrame.bSent = false;
					}
					else
					{
						RemoveMessageFromNotificationStack(pFrame.pHeaderBlock);
						bFailed = true;
					}
				}
				Monitor.Exit(m_MsgStack);

				if(bFailed)
				{
					NotifyError(pFrame.pHeaderBlock);
				}
			}
			return true;
		}

		/// <summary>
		/// One read from the port; each valid frame in it is matched with the head of the queue.
		/// Returns false when nothing was read.
		/// </summary>
		private unsafe bool ReceiveMessages(IKT_ManagedCommsDevice pPort, int nTimeout, ref bool bReplied)
		{
			bool bRead = false;
			byte[] pBuffer = m_MessageBuffer;
			if(null == pPort)
			{
				return false;
			}
			// The port fills the buffer from index 0 and does not say how much it read, so the
			// buffer is cleared first; frames are found by their sync pattern and length.
			Array.Clear(pBuffer, 0, pBuffer.Length);
			try
			{
				bRead = pPort.ReceiveMsg(ref pBuffer, (short)Math.Min(nTimeout, (int)short.MaxValue));
			}
			catch(SocketDisconnectException oEx)
			{
				Debug.WriteLine(oEx.Message);
			}
			if(bRead)
			{
				int nPos = 0;
				StackHeaderBlock pHeader;
				while(null != (pHeader = UnpackMessage(pBuffer, ref nPos, pBuffer.Length)))
				{
					bool bAckRequired = false;
					m_ReceivedHeader = pHeader;
					if(0 == m_MsgStack.Count)
					{
						AcknowledgeMessage();
					}
					else if(RemoveReplyFromNotificationStack(pHeader, &bAckRequired))
					{
						bReplied = true;
					}
				}
			}
			return bRead;
		}

		/*
		 * The wire format. Every message, request or reply, is one frame of the data with a
		 * 10-byte header before it and a 2-byte CRC after it (MSG_OVERHEAD, 12 bytes in all):
		 *
		 *   [0] SYNC_BYTE_0 (0xA5)   [1] SYNC_BYTE_1 (0x5A)
		 *   [2] destination address  (1..32 a unit, 33 the Rapide, 0 the computer)
		 *   [3] source address       (0 the computer)
		 *   [4] device ID            (eDeviceType; 255 when detecting)
		 *   [5] function code
		 *   [6] channel              (0xFF when not used)
		 *   [7] item index           (0xFF when not used)
		 *   [8] data length, high byte   [9] data length, low byte
		 *   [10 .. 9+N] data
		 *   [10+N] CRC low byte      [11+N] CRC high byte
		 *
		 * The CRC is CRCCalc over bytes 0 to 9+N. A reply carries the request's function code,
		 * its unit as source and 0 as destination, so a reply of R bytes holds R - 12 bytes of
		 * data (an acknowledgement is 12 bytes with none). A frame is at most 980 bytes.
		 */
		[return: MarshalAs(UnmanagedType.I1)]
		protected bool BuildMessage(ushort FuncCode, short ChannelID, short ItemIndex, ushort ReplyLength, byte[] Data, ushort wMsgSize, eDeviceType DeviceID, short Source, short Dest, StackHeaderBlock pHeaderBlock, short TimeOut)
		{
			if(null == pHeaderBlock)
			{
				return false;
			}
			pHeaderBlock.wSourceAddress = (ushort)Source;
			pHeaderBlock.wDestAddress = (ushort)Dest;
			pHeaderBlock.wFunctionCode = (byte)FuncCode;
			pHeaderBlock.wChannelID = (byte)ChannelID;
			pHeaderBlock.wItemIndex = (byte)ItemIndex;
			pHeaderBlock.wDeviceID = (byte)DeviceID;
			pHeaderBlock.wDataSize = wMsgSize;
			pHeaderBlock.wReplyLength = ReplyLength;
			pHeaderBlock.wMsgTimeout = (ushort)TimeOut;
			pHeaderBlock.pData = new byte[wMsgSize];
			if(0 < wMsgSize)
			{
				Buffer.BlockCopy(Data, 0, pHeaderBlock.pData, 0, wMsgSize);
			}

			byte[] pMessage = new byte[MSG_OVERHEAD + wMsgSize];
			pMessage[0] = SYNC_BYTE_0;
			pMessage[1] = SYNC_BYTE_1;
			pMessage[2] = (byte)pHeaderBlock.wDestAddress;
			pMessage[3] = (byte)pHeaderBlock.wSourceAddress;
			pMessage[4] = (byte)pHeaderBlock.wDeviceID;
			pMessage[5] = (byte)pHeaderBlock.wFunctionCode;
			pMessage[6] = (byte)pHeaderBlock.wChannelID;
			pMessage[7] = (byte)pHeaderBlock.wItemIndex;
			pMessage[8] = (byte)(wMsgSize >> 8);
			pMessage[9] = (byte)wMsgSize;
			Buffer.BlockCopy(pHeaderBlock.pData, 0, pMessage, 10, wMsgSize);
			ushort usCRC = CRCCalc(pMessage, (uint)(10 + wMsgSize));
			pMessage[10 + wMsgSize] = (byte)usCRC;
			pMessage[11 + wMsgSize] = (byte)(usCRC >> 8);
			pHeaderBlock.pMessage = pMessage;
			return true;
		}

		/// <summary>
		/// Finds the next frame at or after Pos with a good CRC and returns its header and data,
		/// with Pos just past it. With none, returns null and leaves Pos at the start of a frame
		/// not yet complete in the buffer, or at Length.
		/// </summary>
		protected StackHeaderBlock UnpackMessage(byte[] pBuffer, ref int Pos, int Length)
		{
			int nIncomplete = -1;
			int nSync = NextSyncPattern(pBuffer, Pos, Length);
			while(-1 != nSync)
			{
				int nData = -1;
				if(nSync + MSG_OVERHEAD <= Length)
				{
					nData = (pBuffer[nSync + 8] << 8) | pBuffer[nSync + 9];
				}
				if((-1 == nData) || ((MSG_OVERHEAD + nData <= m_MessageBuffer.Length) && (nSync + MSG_OVERHEAD + nData > Length)))
				{
					if(-1 == nIncomplete)
					{
						nIncomplete = nSync;
					}
				}
				else if(MSG_OVERHEAD + nData <= m_MessageBuffer.Length)
				{
					byte[] pFrame = new byte[MSG_OVERHEAD + nData];
					Buffer.BlockCopy(pBuffer, nSync, pFrame, 0, pFrame.Length);
					ushort usCRC = (ushort)(pFrame[10 + nData] | (pFrame[11 + nData] << 8));
					if(CheckCRC(pFrame, (ushort)(10 + nData), usCRC))
					{
						StackHeaderBlock pHeader = new StackHeaderBlock();
						pHeader.wDestAddress = pFrame[2];
						pHeader.wSourceAddress = pFrame[3];
						pHeader.wDeviceID = pFrame[4];
						pHeader.wFunctionCode = pFrame[5];
						pHeader.wChannelID = pFrame[6];
						pHeader.wItemIndex = pFrame[7];
						pHeader.wDataSize = (ushort)nData;
						pHeader.pData = new byte[nData];
						Buffer.BlockCopy(pFrame, 10, pHeader.pData, 0, nData);
						pHeader.pMessage = pFrame;
						Pos = nSync + pFrame.Length;
						return pHeader;
					}
				}
				nSync = NextSyncPattern(pBuffer, nSync + 1, Length);
			}
			Pos = (-1 != nIncomplete) ? nIncomplete : Length;
			return null;
		}

		/// <summary>
		/// Index of the next sync pattern at or after StartPos and before Length, or -1.
		/// </summary>
		protected int NextSyncPattern(byte[] Buffer, int StartPos, int Length)
		{
			for(int i = StartPos; i + 1 < Length; i++)
			{
				if((SYNC_BYTE_0 == Buffer[i]) && (SYNC_BYTE_1 == Buffer[i + 1]))
				{
					return i;
				}
			}
			return -1;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		protected bool CheckMessageValidity(StackHeaderBlock pHeaderBlock, ushort wMsgSize)
		{
			return (MSG_OVERHEAD + wMsgSize <= m_MessageBuffer.Length)
				&& (1 <= pHeaderBlock.wDestAddress) && (33 >= pHeaderBlock.wDestAddress);
		}

		/// <summary>
		/// Frames are found by their sync pattern and CRC, so on this link nothing is exchanged to
		/// get in sync: the link is in sync once its port is open.
		/// </summary>
		[return: MarshalAs(UnmanagedType.I1)]
		protected bool SendSyncMsg()
		{
			m_bSyncExpected = false;
			IKT_ManagedCommsDevice pPort = m_Port;
			return (null != pPort) && (enPortStatus.PORT_OPEN == pPort.Status);
		}

		/// <summary>
		/// Takes m_ReceivedHeader, a message that answers no queued message. The units need no
		/// acknowledgement on this link, so it is dropped here; the multi-master protocol passes
		/// it on.
		/// </summary>
		protected virtual void AcknowledgeMessage()
		{
		}

		/// <summary>
		/// Reports a message that failed after its retries to the handler of the unit it was sent
		/// to.
		/// </summary>
		protected virtual void NotifyError(StackHeaderBlock Header)
		{
			try
			{
				if (null != m_MessageCallbacks[Header.wDestAddress-1])
				{
					((CKT_MessagingObjectBase)m_MessageCallbacks[Header.wDestAddress-1]).m_MessageError.BeginInvoke(
						(short)(Header.wFunctionCode),
						new AsyncCallback(this.ReceiveMessageEndCallback),
						new CallBackState(Header.wDestAddress-1)
						);
				}
			}
			catch(Exception oEx)
			{
				Debug.WriteLine(oEx.Message);
			}
		}

		/// <summary>
		/// Waits up to Slice ms for the link to be usable; false to skip this round.
		/// </summary>
		protected virtual bool WaitForLink(int Slice)
		{
			return true;
		}

		/// <summary>
		/// True when messages the units send on their own are read while nothing is queued.
		/// </summary>
		protected virtual bool ListenWhenIdle
		{
			get { return false; }
		}

		protected void ReceiveMessageEndCallback(IAsyncResult ar)
		{
			try
			{
				// The delegate comes from the result, because the slot may be cleared meanwhile.
				object oDelegate = ((AsyncResult)ar).AsyncDelegate;
				if(oDelegate is CKT_MessagingObjectBase.MessageReceivedCallBack)
				{
					((CKT_MessagingObjectBase.MessageReceivedCallBack)oDelegate).EndInvoke(ar);
				}
				else
				{
					((CKT_MessagingObjectBase.MessageErrorCallBack)oDelegate).EndInvoke(ar);
				}
			}
			catch(Exception oEx)
			{
				// A handler's exception comes back here and is only logged.
				Debug.WriteLine(oEx.Message);
			}
		}

		public void RegisterMessageCallBack(short UnitAddress, IKT_ManagedProtocol CallBack)
		{
			if(null != m_MessageCallbacks)
			{
				if((UnitAddress >= 1)&&(UnitAddress <= 32))
				{
					m_MessageCallbacks[UnitAddress - 1] = CallBack;
				}
			}
		}
	}
}

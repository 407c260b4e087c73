/*
 * Queues outgoing protocol messages, matches incoming replies against that queue, and passes
 * replies on to per-unit callbacks and events. Send builds and validates a header block. It then
 * adds it to the stack as a frame, replacing an unsent, unacknowledged duplicate in place, and
 * sets the write event. Replies are compared only with the head of the stack, sent to the callback
 * registered for a unit address, reported through OnDetectReceived, and then dequeued. The stack
 * uses its own monitor and sends use a separate lock; the sync flag, retries, reference count,
 * Open and the event accessors lock the instance.
 */
using System;
using System.Collections;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using KTMidas.Comms;
using KTMidas;
using EthernetCommsAddIn;

namespace PelneVio
{
	public partial class CPelneVio : CPelneVioBase, IDisposable
	{
		/// <summary>
		/// Handlers get a unit address, function code and payload. The reply path passes the queued
		/// frame's destination address and function code together with the reply's data.
		/// </summary>
		public delegate void DetectDelegate(short UnitAddress, short FunctionCode, byte[] Data);

		public event DetectDelegate OnDetectReceived
		{
			// Synchronized locks the instance for add and remove. SetSync, the retry and reference
			// counters and Open use that same lock, so subscribing waits behind any of them.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnDetectReceived = (DetectDelegate)System.Delegate.Combine(m_OnDetectReceived, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnDetectReceived = (DetectDelegate)System.Delegate.Remove(m_OnDetectReceived, value);
			}
		}

		/// <summary>
		/// Handlers run synchronously on the caller's thread while the instance lock is held. When
		/// this is called from RemoveReplyFromNotificationStack, the stack lock is held as well.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_OnDetectReceived(short UnitAddress, short FunctionCode, byte[] Data)
		{
			if (m_OnDetectReceived != null)
			{
				m_OnDetectReceived(UnitAddress, FunctionCode, Data);
			}
		}

		public delegate void DuplicateRemovedDelegate(short FunctionCode);

		public event DuplicateRemovedDelegate OnDuplicateRemoved
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_OnDuplicateRemoved = (DuplicateRemovedDelegate)System.Delegate.Combine(m_OnDuplicateRemoved, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_OnDuplicateRemoved = (DuplicateRemovedDelegate)System.Delegate.Remove(m_OnDuplicateRemoved, value);
			}
		}

		/// <summary>
		/// Locks the same way as raise_OnDetectReceived, and does nothing when there are no
		/// subscribers.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		protected void raise_OnDuplicateRemoved(short FunctionCode)
		{
			if (m_OnDuplicateRemoved != null)
			{
				m_OnDuplicateRemoved(FunctionCode);
			}
		}
	}
}

namespace PelneVio
{
	public partial class CPelneVio : CPelneVioBase, IDisposable
	{
		private DetectDelegate m_OnDetectReceived;
		private DuplicateRemovedDelegate m_OnDuplicateRemoved;
		protected Thread m_hMsgStackServiceThread;
		protected ArrayList m_MsgStack;
		protected AutoResetEvent[] m_EventHandles;
		protected AutoResetEvent m_hMsgThreadExitEvent;
		protected AutoResetEvent m_hWriteEvent;
		protected AutoResetEvent m_hMsgThreadStopped;
		/// <summary>
		/// Read and written under the instance lock. It defaults to 3 in the constructor, and
		/// put_Retries refuses negative values.
		/// </summary>
		protected uint m_ulRetries;
		/// <summary>
		/// Static lookup table for CRCCalc. Each constructed instance assigns it again with the
		/// same values.
		/// </summary>
		protected static ushort[] m_usCRCTable;
		protected byte[] m_MessageBuffer;
		protected bool m_bInSync;
		/// <summary>
		/// The device that is actually opened, closed and disposed, which may be a clone.
		/// m_PortCache holds the object the CommsDevice getter returns.
		/// </summary>
		protected IKT_ManagedCommsDevice m_Port;
		protected IKT_ManagedCommsDevice m_PortCache;
		private uint m_ulTimeout;
		private bool m_bSyncExpected;
		/// <summary>
		/// Only AddRef, Release and GetReferenceCount change or read this. Nothing in this class
		/// acts when it reaches zero.
		/// </summary>
		private int m_RefCount;
		private enProtocolType m_eProtocolType;
		/// <summary>
		/// One slot for each unit address from 1 to 32, at index address - 1. A null slot means
		/// that unit has no callback.
		/// </summary>
		private IKT_ManagedProtocol[] m_MessageCallbacks;
		private object m_SendLock;

		public CPelneVio()
		{
			m_OnDetectReceived = null;
			m_OnDuplicateRemoved = null;
			// Starts out of sync until a sync message succeeds.
			SetSync(false);
			m_RefCount = 0;

			m_ulTimeout = 500;
			m_bSyncExpected = false;
			m_ulRetries = 3;

            ushort[] tempCRCTable = 
				{
					0x0000,0x1189,0x2312,0x329B,0x4624,0x57AD,0x6536,0x74BF,
						0x8C48,0x9DC1,0xAF5A,0xBED3,0xCA6C,0xDBE5,0xE97E,0xF8F7,0x1081,0x0108,
						0x3393,0x221A,0x56A5,0x472C,0x75B7,0x643E,0x9CC9,0x8D40,0xBFDB,0xAE52,
						0xDAED,0xCB64,0xF9FF,0xE876,0x2102,0x308B,0x0210,0x1399,0x6726,0x76AF,
						0x4434,0x55BD,0xAD4A,0xBCC3,0x8E58,0x9FD1,0xEB6E,0xFAE7,0xC87C,0xD9F5,
						0x3183,0x200A,0x1291,0x0318,0x77A7,0x662E,0x54B5,0x453C,0xBDCB,0xAC42,
						0x9ED9,0x8F50,0xFBEF,0xEA66,0xD8FD,0xC974,0x4204,0x538D,0x6116,0x709F,
						0x0420,0x15A9,0x2732,0x36BB,0xCE4C,0xDFC5,0xED5E,0xFCD7,0x8868,0x99E1,
						0xAB7A,0xBAF3,0x5285,0x430C,0x7197,0x601E,0x14A1,0x0528,0x37B3,0x263A,
						0xDECD,0xCF44,0xFDDF,0xEC56,0x98E9,0x8960,0xBBFB,0xAA72,0x6306,0x728F,
						0x4014,0x519D,0x2522,0x34AB,0x0630,0x17B9,0xEF4E,0xFEC7,0xCC5C,0xDDD5,
						0xA96A,0xB8E3,0x8A78,0x9BF1,0x7387,0x620E,0x5095,0x411C,0x35A3,0x242A,
						0x16B1,0x0738,0xFFCF,0xEE46,0xDCDD,0xCD54,0xB9EB,0xA862,0x9AF9,0x8B70,
						0x8408,0x9581,0xA71A,0xB693,0xC22C,0xD3A5,0xE13E,0xF0B7,0x0840,0x19C9,
						0x2B52,0x3ADB,0x4E64,0x5FED,0x6D76,0x7CFF,0x9489,0x8500,0xB79B,0xA612,
						0xD2AD,0xC324,0xF1BF,0xE036,0x18C1,0x0948,0x3BD3,0x2A5A,0x5EE5,0x4F6C,
						0x7DF7,0x6C7E,0xA50A,0xB483,0x8618,0x9791,0xE32E,0xF2A7,0xC03C,0xD1B5,
						0x2942,0x38CB,0x0A50,0x1BD9,0x6F66,0x7EEF,0x4C74,0x5DFD,0xB58B,0xA402,
						0x9699,0x8710,0xF3AF,0xE226,0xD0BD,0xC134,0x39C3,0x284A,0x1AD1,0x0B58,
						0x7FE7,0x6E6E,0x5CF5,0x4D7C,0xC60C,0xD785,0xE51E,0xF497,0x8028,0x91A1,
						0xA33A,0xB2B3,0x4A44,0x5BCD,0x6956,0x78DF,0x0C60,0x1DE9,0x2F72,0x3EFB,
						0xD68D,0xC704,0xF59F,0xE416,0x90A9,0x8120,0xB3BB,0xA232,0x5AC5,0x4B4C,
						0x79D7,0x685E,0x1CE1,0x0D68,0x3FF3,0x2E7A,0xE70E,0xF687,0xC41C,0xD595,
						0xA12A,0xB0A3,0x8238,0x93B1,0x6B46,0x7ACF,0x4854,0x59DD,0x2D62,0x3CEB,
						0x0E70,0x1FF9,0xF78F,0xE606,0xD49D,0xC514,0xB1AB,0xA022,0x92B9,0x8330,
						0x7BC7,0x6A4E,0x58D5,0x495C,0x3DE3,0x2C6A,0x1EF1,0x0F78
				};

            m_usCRCTable = tempCRCTable;
            Buffer.BlockCopy(tempCRCTable, 0, tempCRCTable, 0, tempCRCTable.Length);
            m_hMsgThreadExitEvent = new AutoResetEvent(false);
			m_hWriteEvent = new AutoResetEvent(false);
			m_hMsgThreadStopped = new AutoResetEvent(false);

			// The exit event sits at index 0 and the write event at index 1. WaitHandle.WaitAny
			// over this array reports the lower index when both are set.
			m_EventHandles = new AutoResetEvent[2];
			m_EventHandles[0] = m_hMsgThreadExitEvent;
			m_EventHandles[1] = m_hWriteEvent;

			m_MsgStack = new ArrayList();
			m_MessageBuffer = new byte[980];

			m_MessageCallbacks = new IKT_ManagedProtocol[32];
			m_SendLock = new object(); //Used by the send function for thread safety.

			// Called last, once both events, the stack and the callback table exist.
			StartThread();
        }

		public virtual void Dispose()
		{
			try
			{
				// Pending frames are thrown away under the stack lock before exit is signalled.
				if(null != m_MsgStack)
				{
					Monitor.Enter(m_MsgStack);
					m_MsgStack.Clear();
					Monitor.Exit(m_MsgStack);
				}

				if(null != m_hMsgThreadExitEvent)
				{
					// Signals exit, then waits up to 500 ms for the stopped event. Disposal
					// carries on and closes the events whether or not that wait succeeded.
					m_hMsgThreadExitEvent.Set();
					m_hMsgThreadStopped.WaitOne(500, true);
					m_hMsgThreadExitEvent.Close();
					m_hMsgThreadExitEvent = null;
				}

				if(null != m_hWriteEvent)
				{
					m_hWriteEvent.Close();
					m_hWriteEvent = null;
				}

				// Closes and disposes m_Port, which may be a clone, not the device the caller
				// handed in.
				if(null != m_Port)
				{
					m_Port.Close();
					((IDisposable)m_Port).Dispose();
					m_Port = null;
				}

				if(null != m_MessageCallbacks)
				{
					int i = 0;
					while(i < m_MessageCallbacks.Length)
					{
						m_MessageCallbacks[i] = null;
						i++;
					}
					m_MessageCallbacks = null;
				}
	
				if(null != m_hMsgThreadStopped)
				{
					m_hMsgThreadStopped.Close();
					m_hMsgThreadStopped = null;
				}

			}
			catch(Exception oEx)
			{
				Debug.WriteLine(oEx.Message);
			}
			// An exception in any step is only written to debug output and skips the remaining
			// steps, but SuppressFinalize still runs.
			System.GC.SuppressFinalize(this);
		}

		public void put_ProtocolType( enProtocolType Protocol)
		{
			m_eProtocolType = Protocol;
		}

		public enProtocolType get_ProtocolType()
		{
			return m_eProtocolType;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public bool put_Retries(int nRetries)
		{
			bool ret = false;
			// A negative count returns false and leaves the stored value unchanged.
			if(nRetries >= 0)
			{
				Monitor.Enter(this);
				m_ulRetries = (uint)nRetries;
				Monitor.Exit(this);
				ret = true;
			}
			return ret;
		}
      

		[return: MarshalAs(UnmanagedType.I1)]
		public unsafe  bool get_Retries(int* pnRetries)
		{
			// A null pointer is ignored, and the result is true either way.
			if(null != pnRetries)
			{
				Monitor.Enter(this);
				*pnRetries = (int)m_ulRetries;
				Monitor.Exit(this);
			}
			return true;
		}


		public enPortStatus PortStatus
		{ get
		{
			// With no device assigned, reports PORT_CLOSED without querying anything.
			if(null != m_Port)
			{
				return m_Port.Status;
			}
			else
			{
				return enPortStatus.PORT_CLOSED;
			}
		} }

		[return: MarshalAs(UnmanagedType.I1)]
		public bool Open()
		{
			// Returns false when no device has been assigned; otherwise returns the device's own
			// Open result.
			bool ret = false;
			Monitor.Enter(this);
			if(null != m_Port)
			{
				ret = m_Port.Open();
			}
			Monitor.Exit(this);
			return ret;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public bool Close()
		{
			// Starts as true, so closing with no device assigned succeeds.
			bool ret = true;
			// The queue's own lock, the one the service thread and Send take.
			Monitor.Enter(m_MsgStack);
			if(null != m_MsgStack)
			{
				m_MsgStack.Clear();
			}

			if(null != m_Port)
			{
				ret = m_Port.Close();
			}
			Monitor.Exit(m_MsgStack);
			return ret;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public bool Send(ushort FuncCode, short ChannelID, short ItemIndex, ushort MessageToBeRecievedLength, short Address, short DeviceID, short TimeOut, [MarshalAs(UnmanagedType.I1)]  bool bAckRequired, [MarshalAs(UnmanagedType.I1)]  bool bRetryOnFail)
		{
			// Header-only form, with no payload and a message size of 0.
			return Send(FuncCode, ChannelID, ItemIndex, MessageToBeRecievedLength, null, Address, 0, DeviceID, TimeOut, bAckRequired, bRetryOnFail);
		}

		[return: MarshalAs(UnmanagedType.I1)]
		public bool Send(ushort FuncCode, short ChannelID, short ItemIndex, ushort MessageToBeRecievedLength, byte[] Data, short Address, ushort wMsgSize, short DeviceID, short TimeOut, [MarshalAs(UnmanagedType.I1)]  bool bAckRequired, [MarshalAs(UnmanagedType.I1)]  bool bRetryOnFail)
		{
			bool bRet = false;
			try
			{
				// Serialises whole sends, so build, validation and enqueue for one message finish
				// before the next message starts.
				Monitor.Enter(m_SendLock);
				if(null != m_Port)
				{
					StackHeaderBlock pHeaderBlock = new StackHeaderBlock();

					// DeviceID is cast to eDeviceType, while the literal 0 and TimeOut go straight
					// through to BuildMessage.
					bRet = BuildMessage(FuncCode, ChannelID, ItemIndex, MessageToBeRecievedLength, Data, wMsgSize, (eDeviceType)DeviceID, 0, Address, pHeaderBlock, TimeOut);
					if(true == bRet)
					{
						bRet = CheckMessageValidity(pHeaderBlock, wMsgSize);
						if(true == bRet)
						{
							// The frame is queued before the write event is set, so a waiter woken
							// by the event finds the frame already on the stack.
							bRet = AddMessageToNotificationStack(pHeaderBlock, bAckRequired, bRetryOnFail);
							m_hWriteEvent.Set();
						}
					}
				}
			}
			catch(Exception ex)
			{
				// An exception leaves bRet at its last value, and the finally block still releases
				// the send lock.
				Debug.WriteLine(ex.Message);
			}
			finally
			{
				Monitor.Exit(m_SendLock);
			}

			return bRet;
		}

		public IKT_ManagedCommsDevice CommsDevice
		{ set
		{
			IKT_ManagedCommsDevice pDevice = value;
			// A socket device is cloned, so this protocol holds its own connection.
			// The getter still returns the object the caller passed in.
			if (pDevice is EthernetCommsAddIn.CKT_Socket)
			{
				m_Port = pDevice.Clone();
			}
			else
			{
				m_Port = pDevice;

			}
			m_PortCache = pDevice;
		}

		get
		{
			return m_PortCache;
		} }

		public void AddRef()
		{
			Monitor.Enter(this);
			m_RefCount++;
			Monitor.Exit(this);
		}

		public void Release()
		{
			Monitor.Enter(this);
			m_RefCount--;
			Monitor.Exit(this);
		}

		public int GetReferenceCount()
		{
			Monitor.Enter(this);
			int ret = m_RefCount;
			Monitor.Exit(this);
			return ret;
		}

		public void UnRegisterMessageCallBack(short UnitAddress)
		{
			if(null != m_MessageCallbacks)
			{
				// Addresses outside 1..32 are ignored, as are calls made after Dispose has cleared
				// the table.
				if((UnitAddress >= 1)&&(UnitAddress <= 32))
				{
					m_MessageCallbacks[UnitAddress - 1] = null;
				}
			}
		}
                
		#region Helper Methods
		[return: MarshalAs(UnmanagedType.I1)]
		protected bool ProcessSyncMessage()
		{
			// The state is marked out of sync and sync-expected before sending, so a failed
			// SendSyncMsg leaves it out of sync.
			SetSync(false);
			m_bSyncExpected = true;
			bool bRet = SendSyncMsg();
			if(bRet)
			{
				SetSync(true);
			}
			return bRet;
		}

		[return: MarshalAs(UnmanagedType.I1)]
		protected bool GetSync()
		{
			Monitor.Enter(this);
			bool bRet = m_bInSync;
			Monitor.Exit(this);
			return bRet;
		}
		[return: MarshalAs(UnmanagedType.I1)]
		protected bool CheckCRC(byte[] pbMessage, ushort wMsgSize, ushort usReceivedCRC)
		{
			bool ret = true;
			try
			{
				// Compares the received CRC with CRCCalc over the first wMsgSize bytes. Because
				// CRCCalc returns 0 for messages under 5 bytes, such a message passes only when
				// the received CRC is 0.
				ushort usCRC = CRCCalc(pbMessage, wMsgSize);

				if(usReceivedCRC != usCRC)
				{
					ret = false;
				}
			}
			catch(Exception ex)
			{
				Debug.WriteLine(ex.Message);
			}
			return ret;
		}
      
		protected ushort CRCCalc(byte[] pBuf, uint nLen)
		{
			if(null != pBuf)
			{
				// A null buffer, or a length under 5, returns 0 instead of a CRC.
				if(nLen >= 5)
				{
                    ushort CRC = 0xFFFF;
					if(0 != nLen)
					{
						uint i = nLen;
						int j = 0;
						do
						{

							// Table-driven, one byte per step. The low byte of CRC xor the input
							// byte picks the table entry, and that entry is xored with CRC shifted
							// right by 8. For example, CRC 0xFFFF and byte 0x01 give index 0xFE
							// and a new CRC of table[0xFE] ^ 0x00FF.
							CRC = (ushort)(m_usCRCTable[(pBuf[j]^CRC) & 0xff]^((uint)CRC >> 8));
							++j;
							i--;
						}while(i > 0);
					}
					// The register starts at 0xFFFF, and the result is its complement.
					return (ushort)~CRC;
				}
			}
			return 0;
		}


      

		protected virtual void NotifySender(StackHeaderBlock Header)
		{
			try
			{
				// The slot index is source address - 1, so an address outside 1..32 throws and is
				// caught below. The callback is invoked asynchronously, and
				// ReceiveMessageEndCallback receives the slot index as its state.
				if (null != m_MessageCallbacks[Header.wSourceAddress-1])
				{
					((CKT_MessagingObjectBase)m_MessageCallbacks[Header.wSourceAddress-1]).m_MessageReceived.BeginInvoke(
						(short)(Header.wSourceAddress), 
						(short)(Header.wFunctionCode), 
						Header.pData,
						new AsyncCallback(this.ReceiveMessageEndCallback),
						new CallBackState(Header.wSourceAddress-1)
						);
				}

			}
			catch(Exception oEx)
			{
				Debug.WriteLine(oEx.Message);
			}
		}

		protected virtual void NotifyReceiver(StackHeaderBlock Header)
		{
			try
			{

				// Works like NotifySender but looks up the callback by destination address.
				if (null != m_MessageCallbacks[Header.wDestAddress-1])
				{
					((CKT_MessagingObjectBase)m_MessageCallbacks[Header.wDestAddress-1]).m_MessageReceived.BeginInvoke(
						(short)(Header.wDestAddress), 
						(short)(Header.wFunctionCode),
						Header.pData,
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

		[return: MarshalAs(UnmanagedType.I1)]
		protected bool RemoveDeviceMsgsFromStack(ushort DestAddr)
		{
			int i;
			bool bRet = false;
			Monitor.Enter(m_MsgStack);
			Debug.Assert(null != m_MsgStack);
			if(0 < m_MsgStack.Count)
			{
				// After each removal, i steps back so that the frame which shifted into slot i is
				// checked next. bRet reflects only the last removal.
				for(i = 0; i < m_MsgStack.Count; i++)
				{
					if (((KT_StackFrame)m_MsgStack[i]).pHeaderBlock.wDestAddress == (DestAddr))
					{
						bRet = RemoveMessageFromNotificationStack((uint)i);
						i--;
					}
				}
			}
			Monitor.Exit(m_MsgStack);
			return bRet;
		}


		[return: MarshalAs(UnmanagedType.I1)]
		protected bool RemoveMessageFromNotificationStack(uint nIndex)
		{
			bool bRet = false;
			Debug.Assert(null != m_MsgStack);
			if(m_MsgStack.Count > nIndex)
			{
				m_MsgStack.RemoveAt((int)nIndex);
				bRet = true;
			}
			return bRet;
		}


		[return: MarshalAs(UnmanagedType.I1)]
		protected bool RemoveMessageFromNotificationStack(StackHeaderBlock pHeaderBlock)
		{
			bool bRet = false;
			Debug.Assert(null != pHeaderBlock);
			if(null != pHeaderBlock)
			{
				Debug.Assert(null != m_MsgStack);
				int nCount = 0;
				if(0 < m_MsgStack.Count)
				{
					// When no frame matches, nCount ends equal to Count, so the index removal
					// below returns false.
					for(nCount = 0; nCount < m_MsgStack.Count; nCount++)
					{
						if(((KT_StackFrame)m_MsgStack[nCount]).CompareEcho(pHeaderBlock))
						{
							break;
						}
					}
					bRet = RemoveMessageFromNotificationStack((uint)nCount);
				}
			}
			return bRet;
		}

		protected void SetSync([MarshalAs(UnmanagedType.I1)]  bool bNewState)
		{
			Monitor.Enter(this);
			m_bInSync = bNewState;
			Monitor.Exit(this);
		}


		[return: MarshalAs(UnmanagedType.I1)]
		protected unsafe bool RemoveReplyFromNotificationStack(StackHeaderBlock pHeaderBlock, bool* bpAckRequired)
		{
			bool bRet = false;
			try
			{
				KT_StackFrame pHeadFrame;
				Monitor.Enter(m_MsgStack);
				Debug.Assert(null != m_MsgStack);
				// Only the head frame is compared, so a reply matches only when it answers the
				// oldest queued frame.
				if(m_MsgStack.Count > 0)
				{
					pHeadFrame = (KT_StackFrame)m_MsgStack[0];
					if(pHeadFrame.CompareReply(pHeaderBlock))
					{
						// The reply header takes its timeout from the queued frame.
						pHeaderBlock.wMsgTimeout = pHeadFrame.pHeaderBlock.wMsgTimeout;
						// The caller's flag is written only when the frame needs an
						// acknowledgement; it is never cleared here.
						if(pHeadFrame.bAckRequired)
						{
							*bpAckRequired = pHeadFrame.bAckRequired;
						}

						// Source address 33 sends the notification to the destination unit's
						// callback; any other source goes to the source unit's callback.
						if(33 == pHeaderBlock.wSourceAddress)
						{
							NotifyReceiver(pHeaderBlock);
						}
						else
						{
							NotifySender(pHeaderBlock);
						}

						if(null != m_OnDetectReceived)
						{
							this.raise_OnDetectReceived((short)pHeadFrame.pHeaderBlock.wDestAddress, (short)pHeadFrame.pHeaderBlock.wFunctionCode, pHeaderBlock.pData);
						}

						// The head is removed only after notifying, while the stack lock is still
						// held.
						if(m_MsgStack.Count > 0)
						{
							m_MsgStack.RemoveAt(0);
						}

						DateTime now = DateTime.Now;
						pHeadFrame.iRxTime = now.Millisecond;
						pHeadFrame = null;
						bRet = true;
					}
					else
					{
						// A reply that does not match the head leaves the stack unchanged.
						AcknowledgeMessage();
					}
				}
			}
			catch(Exception oEx)
			{
				Debug.WriteLine(oEx.Message);
			}
			finally
			{
				Monitor.Exit(m_MsgStack);
			}
			return bRet;
		}
		#endregion

		#region Private Helper Methods
        [return: MarshalAs(UnmanagedType.I1)]
		private bool AddMessageToNotificationStack(StackHeaderBlock pHeaderBlock, [MarshalAs(UnmanagedType.I1)]  bool  bAckRequired, [MarshalAs(UnmanagedType.I1)]  bool  bRetryOnFail)
		{
            bool ret = true;
            bool bEntered = false;
            try
            { 
                // A zero timeout only polls the exit event. Once shutdown has been signalled,
                // nothing more is queued and false is returned.
                bool bRet = m_hMsgThreadExitEvent.WaitOne(0,false);
                if(false == bRet)
			    {
				    Monitor.Enter(m_MsgStack, ref bEntered);
				    KT_StackFrame pKT_StackFrame = new KT_StackFrame();
				    bool bNewEntry = true;
				    bool bMatch;
				    // A new message that duplicates a frame which is unsent and not awaiting an
				    // acknowledgement replaces that frame at the same index, so it keeps its place
				    // in the queue. The existing frame object is reused and re-initialised with
				    // the new header.
				    for(int i = 0; i < m_MsgStack.Count; i++)
				    {
					    KT_StackFrame tmpFrame = (KT_StackFrame)m_MsgStack[i];
					    bMatch = tmpFrame.CompareDuplicate(pHeaderBlock);
					    if(bMatch && (false == tmpFrame.bSent) && (false == tmpFrame.bAckRequired)) //Do not check stuff that has already been sent.
					    {
						    RemoveMessageFromNotificationStack((uint)i);
						    AddHelper(i, tmpFrame, pHeaderBlock, bAckRequired, bRetryOnFail);
						    bNewEntry = false;
						    break;
					    }
				    }

				    if(true == bNewEntry)
				    {
					    // When there is no replaceable duplicate, the new frame is appended at the
					    // tail.
					    AddHelper(-1, pKT_StackFrame, pHeaderBlock, bAckRequired, bRetryOnFail);
				    }
			    }
                else
                {
                    // The poll took the exit signal from the auto-reset event; it is put back
                    // for the service thread.
                    m_hMsgThreadExitEvent.Set();
                    ret = false;
                }
            }
            catch (Exception e1)
            {
                Debug.WriteLine(e1.Message);
            }
            finally
            {
                if(bEntered)
                    Monitor.Exit(m_MsgStack);
            }
            return ret;
		}

        private void AddHelper(int nIndex, KT_StackFrame pKT_StackFrame, StackHeaderBlock pHeaderBlock, [MarshalAs(UnmanagedType.I1)]  bool  bAckRequired, [MarshalAs(UnmanagedType.I1)]  bool  bRetryOnFail)
		{
			DateTime now = DateTime.Now;
			// Stores only the millisecond part of the current time (0..999), not a full timestamp.
			pKT_StackFrame.iStackedTime = now.Millisecond;
			pKT_StackFrame.iTxTime = 0;				//Not set yet.
			pKT_StackFrame.iRxTime = 0;				//Not set yet.
			pKT_StackFrame.bSent = false;			//Not set yet.
			pKT_StackFrame.ulRetries = 0;
			pKT_StackFrame.bAckRequired = bAckRequired;
			pKT_StackFrame.bRetryOnFail = bRetryOnFail;
			pKT_StackFrame.pHeaderBlock = pHeaderBlock;

			Debug.Assert(null != m_MsgStack);
			// An nIndex of -1 appends; any other value inserts at that position.
			if(-1 != nIndex)
			{
				m_MsgStack.Insert(nIndex, pKT_StackFrame);
			}
			else
			{
				m_MsgStack.Add(pKT_StackFrame);
			}
		}
        #endregion

      
		private int NextSyncPattern(byte[] Buffer, int StartPos)
		{
			// Searches from StartPos to the end of the buffer.
			return NextSyncPattern(Buffer, StartPos, Buffer.Length);
		}

		private void DebugStackDump()
		{
		}
	}
}

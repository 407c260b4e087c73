/*
 * Keeps the settings of one dynamic EQ band in a DynamicData value and sends each accepted change
 * to the device. Most setters accept a value only when it differs from the stored one and lies
 * within the COBRINORanges bounds. They then store it, encode it into a short byte payload, send
 * it through the messaging object when one was supplied, and raise the shared DirtyFlag.g_bIsDirty
 * flag. Every payload begins with the zero-based channel and band indexes, so ChannelNumber and
 * Number need setting before values are changed. Save and Load move the data through a stream as
 * one version byte followed by the structure's bytes, and errors are reported to CKT_ErrorObject
 * rather than thrown.
 */
using System;
using KTMidas;
using KTMidas.UtilityClasses;
using System.Runtime.InteropServices;
using EthernetCommsAddIn;

namespace DN9340Managed
{
	/// <summary>
	/// Inherits CKT_Frequency, whose ConvertFrequencyToValue encodes the frequency sent to the
	/// device.
	/// </summary>
	public class CDN9340DynamicEQ : CKT_Frequency, IDN9340DynamicEQ, IDisposable, IPersistStream
	{
	
		/// <summary>
		/// Written as the first byte of every saved stream.
		/// </summary>
		const byte	FILE_VERSION = 1;

		/// <summary>
		/// Number and m_ChannelNumber are kept 1-based; each payload and SendMessage call subtracts
		/// 1 from them.
		/// </summary>
		private Int16 m_Number;
		private Int16 m_ChannelNumber;
		/// <summary>
		/// Holds every band parameter, so GetData, Initialise and the stream methods handle it as a
		/// unit.
		/// </summary>
		private DynamicData m_Data;
		/// <summary>
		/// May be null; every send checks it first, so without it the object only stores values.
		/// </summary>
		private COBRINOMessagingObject m_MsgObj;
		/// <summary>
		/// Serialises Load, LoadCOMData and Save on this instance; the setters do not take it.
		/// </summary>
		private readonly object m_DataLock = new object();

		/// <summary>
		/// Starts as channel 1, band 1 with default values; no message is sent, because Init writes
		/// m_Data directly.
		/// </summary>
		public CDN9340DynamicEQ(COBRINOMessagingObject MessageObj)
		{
			m_MsgObj = MessageObj;

			m_ChannelNumber = 1;
			m_Number = 1;

			Init();
		}

		public void Dispose()
		{
			if (m_MsgObj != null)
				m_MsgObj = null;
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Writes defaults straight into m_Data rather than through the setters, so the device is
		/// not told of them.
		/// </summary>
		void Init()
		{
			m_Data.m_Frequency = 1000;
			m_Data.m_HiLevel = 0;
			m_Data.m_LoLevel = 0;
			m_Data.m_HiThreshold = 21;
			m_Data.m_LoThreshold = -20;
			m_Data.m_Release = 250;
			m_Data.m_Attack = 0.04f;
			m_Data.m_Bypass = false;
			m_Data.m_Q = 0.4f;
			DirtyFlag.g_bIsDirty = true;
		}

		/// <summary>
		/// Restores only the two levels and two thresholds, sending one level message and one
		/// threshold message; frequency, Q, attack, release and bypass keep their values.
		/// </summary>
		public void ResetDynamic()
		{
			m_Data.m_HiLevel = 0;
			m_Data.m_LoLevel = 0;
			SetLevel();
			// Both thresholds are set before SetThreshold so that a single message carries the
			// pair.
			m_Data.m_HiThreshold = 21;
			m_Data.m_LoThreshold = -20;
			SetThreshold();
			DirtyFlag.g_bIsDirty = true;
		}

		public void Reset() 
		{
			ResetDynamic();
		}


		/// <summary>
		/// Copies all nine fields without sending anything, so the device keeps its old values
		/// until they are sent again.
		/// </summary>
		public void Initialise(DynamicData RHS)
		{
				m_Data.m_LoThreshold	= RHS.m_LoThreshold;
				m_Data.m_HiThreshold	= RHS.m_HiThreshold;
				m_Data.m_Frequency		= RHS.m_Frequency;
				m_Data.m_LoLevel		= RHS.m_LoLevel;
				m_Data.m_HiLevel		= RHS.m_HiLevel;
				m_Data.m_Release		= RHS.m_Release;
				m_Data.m_Attack			= RHS.m_Attack;
				m_Data.m_Bypass			= RHS.m_Bypass;
				m_Data.m_Q				= RHS.m_Q;
				DirtyFlag.g_bIsDirty = true;
		}

		/// <summary>
		/// Pushes this band's data into pTarget through pTarget's own Initialise.
		/// </summary>
		public void Clone(CDN9340DynamicEQ pTarget)
		{
			pTarget.Initialise(m_Data);
			DirtyFlag.g_bIsDirty = true;
		}

		public float Frequency
		{
			get
			{
				return m_Data.m_Frequency;
			}
			set
			{
				// An equal value or an out-of-range value is ignored without any message or error.
				if ((value != m_Data.m_Frequency) && 
					((value >= COBRINORanges.DYNAMIC_EQ_FREQ_SIMIN) && (value <= COBRINORanges.DYNAMIC_EQ_FREQ_SIMAX)) )
				{
					m_Data.m_Frequency = value;
					byte tempData = (byte)CKT_Frequency.ConvertFrequencyToValue(m_Data.m_Frequency);
					byte[] pData = {(byte)(m_ChannelNumber - 1), (byte)(m_Number - 1), tempData};
					if (m_MsgObj != null)
						m_MsgObj.SendMessage(DN9340Message.SetDynamicFreq, (Int16)(m_ChannelNumber - 1), (Int16)(m_Number - 1), pData, false, true);
					DirtyFlag.g_bIsDirty = true;
				}
			}
		}
		
		public float HiLevel
		{
			get
			{
				return m_Data.m_HiLevel;
			}
			set
			{
				if ((value != m_Data.m_HiLevel) &&
					((value >= COBRINORanges.DYNAMIC_EQ_LEVEL_SIMIN) && (value <= COBRINORanges.DYNAMIC_EQ_LEVEL_SIMAX)))
				{
					m_Data.m_HiLevel = value;
					SetLevel();
					DirtyFlag.g_bIsDirty = true;
				}
			}
		}

		public float LoLevel
		{
			get
			{
				return m_Data.m_LoLevel;
			}
			set
			{
				if ((value != m_Data.m_LoLevel) &&
					((value >= COBRINORanges.DYNAMIC_EQ_LEVEL_SIMIN) && (value <= COBRINORanges.DYNAMIC_EQ_LEVEL_SIMAX)))
				{
					m_Data.m_LoLevel = value;
					SetLevel();
					DirtyFlag.g_bIsDirty = true;
				}
			}
		}

		/// <summary>
		/// Encodes both levels in 0.1 steps offset by 12.05, so the truncating cast lands on the
		/// nearest step: 0 gives 120.5, cast to 120, and -12 gives 0.5, cast to 0. Both levels
		/// share one message, so changing either one resends the pair.
		/// </summary>
		void SetLevel()
		{
			byte cLoLevel = (byte)((m_Data.m_LoLevel + 12.05) * 10.0);
			byte cHiLevel = (byte)((m_Data.m_HiLevel + 12.05) * 10.0);
			byte[] pData = { (byte)(m_ChannelNumber - 1), (byte)(m_Number - 1), cLoLevel, cHiLevel };
			if (m_MsgObj != null)
				m_MsgObj.SendMessage(DN9340Message.SetDynamicLevel, (Int16)(m_ChannelNumber - 1), (Int16)(m_Number - 1), pData, true, true);
			DirtyFlag.g_bIsDirty = true;
		}

		public float HiThreshold
		{
			get
			{
				return m_Data.m_HiThreshold;
			}
			set
			{
				if ((value != m_Data.m_HiThreshold) &&
					((value >= COBRINORanges.DYNAMIC_EQ_THRESHOLD_SIMIN) && (value <= COBRINORanges.DYNAMIC_EQ_THRESHOLD_SIMAX)))
				{
					m_Data.m_HiThreshold = value;
					SetThreshold();
					DirtyFlag.g_bIsDirty = true;
				}
			}
		}

		public float LoThreshold
		{
			get
			{
				return m_Data.m_LoThreshold;
			}
			set
			{
				if ((value != m_Data.m_LoThreshold) &&
					((value >= COBRINORanges.DYNAMIC_EQ_THRESHOLD_SIMIN) && (value <= COBRINORanges.DYNAMIC_EQ_THRESHOLD_SIMAX)))
				{
					m_Data.m_LoThreshold = value;
					SetThreshold();
					DirtyFlag.g_bIsDirty = true;
				}
			}
		}

		public void SetThreshold()
		{
			// Thresholds are offset by 20.05, scaled by 10 into a short, and sent high byte first.
			// For example, -20 gives 0.5, which truncates to 0. 21 gives 410.5, which becomes 410,
			// sent as the bytes 1 and 154.
			short sLoThreshold = (short)((m_Data.m_LoThreshold + 20.05) * 10.0);
			short sHiThreshold = (short)((m_Data.m_HiThreshold + 20.05) * 10.0);
			byte[] pData = { (byte)(m_ChannelNumber - 1), (byte)(m_Number - 1), CKT_Byte.HIBYTE(sLoThreshold), CKT_Byte.LOBYTE(sLoThreshold), CKT_Byte.HIBYTE(sHiThreshold), CKT_Byte.LOBYTE( sHiThreshold )};
			if (m_MsgObj !=null)
				m_MsgObj.SendMessage(DN9340Message.SetDynamicThreshold, (Int16)(m_ChannelNumber - 1), (Int16)(m_Number - 1), pData, true, true);
			DirtyFlag.g_bIsDirty = true;
		}

		public Int16 Release
		{
			get
			{
				return m_Data.m_Release;
			}
			set
			{
				if ((value != m_Data.m_Release) &&
					((value >= COBRINORanges.DYNAMIC_EQ_RELEASE_SIMIN) && (value <= COBRINORanges.DYNAMIC_EQ_RELEASE_SIMAX)))
				{
					m_Data.m_Release = value;
					SetAttackRelease();
					DirtyFlag.g_bIsDirty = true;
				}
			}
		}

		/// <summary>
		/// Attack and release share one message, so either setter resends both values.
		/// </summary>
		private void SetAttackRelease()
		{
			byte cReleaseTemp = 0;
			byte cAttackTemp = 0;
			// Below 1, attack is scaled by 1000, reduced by 40 and divided into steps of 20: 0.04
			// gives (45 - 40) / 20 = 0.25, cast to 0, and 0.1 gives 3. From 1 upward the code is
			// the value plus 47, so 1 gives 48.
			if (m_Data.m_Attack < 1.0)
				cAttackTemp = (byte)(((m_Data.m_Attack+0.005)*1000.0-40.0)/20.0);
			else
				cAttackTemp = (byte)(m_Data.m_Attack+47.0);
			// Integer division: 250 gives 25 - 1 = 24, and 255 also gives 24.
			cReleaseTemp = (byte)(m_Data.m_Release/10-1);
			byte[] pData = { (byte)(m_ChannelNumber - 1), (byte)(m_Number - 1), cAttackTemp, cReleaseTemp };
			if (m_MsgObj !=null)
				m_MsgObj.SendMessage(DN9340Message.SetDynamicAttackRelease, (Int16)(m_ChannelNumber - 1), (Int16)(m_Number - 1), pData, false, true);
			DirtyFlag.g_bIsDirty = true;
		}

		public double Attack
		{
			get
			{
				return m_Data.m_Attack;
			}
			set
			{
				if ((value != m_Data.m_Attack) &&
					(value > COBRINORanges.DYNAMIC_EQ_ATTACK_SIMIN) && (value <= COBRINORanges.DYNAMIC_EQ_ATTACK_SIMAX))
				{
					m_Data.m_Attack = value;
					SetAttackRelease();
					DirtyFlag.g_bIsDirty = true;
				}
			}
		}

		public bool Bypass
		{
			get
			{
				return m_Data.m_Bypass;
			}
			set
			{
				// Bypass has no range check; true is sent as 1 and false as 0.
				if (value != m_Data.m_Bypass)
				{
					m_Data.m_Bypass = value;
					byte cInOut = 0;
					if (m_Data.m_Bypass == true)
						cInOut = 1;
					byte[] pData = { (byte)(m_ChannelNumber - 1), (byte)(m_Number - 1), cInOut };
					if (m_MsgObj != null)
						m_MsgObj.SendMessage(DN9340Message.SetDynamicInOut, (Int16)(m_ChannelNumber - 1), (Int16)(m_Number - 1), pData, false, true);
					DirtyFlag.g_bIsDirty = true;
				}
			}
		}

		public bool IsDirty()
		{
			return DirtyFlag.g_bIsDirty;
		}

		public Int16 Number
		{
			get
			{
				return m_Number;
			}
			// Values outside 1 to MAX_DYNAMICS are ignored; the change sends nothing and only
			// affects later payloads.
			set
			{
				if (value >= 1 && value <= COBRINORanges.MAX_DYNAMICS)
				{
					m_Number = value;
				}
			}
		}


		/// <summary>
		/// Hands back the whole current DynamicData through pData.
		/// </summary>
		public void GetData(ref DynamicData pData)
		{
			pData = m_Data;
		}

		public Int16 ChannelNumber
		{
			get
			{
				return m_ChannelNumber;
			}
			set
			{
				if (value >= COBRINORanges.CHANNEL_NUMBER_MIN && value <= COBRINORanges.CHANNEL_NUMBER_MAX)
				{
					m_ChannelNumber = value;
				}
			}
		}

		public float Q
		{
			get
			{
				return m_Data.m_Q;
			}
			set
			{
				if (value != m_Data.m_Q)
				{
					if ((value >= COBRINORanges.DYNAMIC_EQ_Q_SIMIN) && (value <= COBRINORanges.DYNAMIC_EQ_Q_SIMAX))
					{
						m_Data.m_Q = value;
						// Q is encoded in 0.1 steps above 0.395: 0.4 gives 0.05, cast to 0, and
						// 1.0 gives 6.05, cast to 6.
						byte cQ = (byte)(((m_Data.m_Q - 0.395)*10.0));
						byte[] pData = { (byte)(m_ChannelNumber - 1), (byte)(m_Number - 1), cQ };
						if (m_MsgObj != null)
							m_MsgObj.SendMessage(DN9340Message.SetDynamicQ, (Int16)(m_ChannelNumber - 1), (Int16)(m_Number - 1), pData, false, true);
					}
					else if ((value >= 197) && (value <= 200))
					{
						// Values 197 to 200 lie outside the normal Q range; they are stored and
						// sent as that byte value itself.
						m_Data.m_Q = value;
						byte[] pData = { (byte)(m_ChannelNumber - 1), (byte)(m_Number - 1), (byte)(m_Data.m_Q) };
						if (m_MsgObj != null)
							m_MsgObj.SendMessage(DN9340Message.SetDynamicQ, (Int16)(m_ChannelNumber - 1), (Int16)(m_Number - 1), pData, false, true);
					}
					DirtyFlag.g_bIsDirty = true;
				}
			}
		}

		public void GetSizeMax(long pcbSize)
		{}

		public void GetClassID(ref System.Guid pClassID)
		{}

		#region IPersistStream Interface
	
		/// <summary>
		/// Reads the one version byte, then Marshal.SizeOf(m_Data) bytes decoded by m_Data.Load
		/// from index 0, which matches the layout Save writes.
		/// </summary>
		void IPersistStream.Load(UCOMIStream pstm)
		{
			lock(m_DataLock)
			{
				try
				{
					IntPtr nRead = new IntPtr(0);

					byte[] pByteVersion = new Byte[1];
					pstm.Read(pByteVersion, pByteVersion.Length, nRead);

					int nIndex = 0;

					byte[] pByteData = new Byte[Marshal.SizeOf(m_Data)];
					pstm.Read(pByteData, pByteData.Length, nRead);
					m_Data.Load(ref nIndex, pByteData);
				}
				catch (Exception e)
				{
					CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, e.Message, "Error Loading Helix EQ Dynamic EQ");
				}
			}

		}

		/// <summary>
		/// Uses the same leading version byte, but reads a fixed
		/// COBRINOConstants.DYNAMIC_m_Data-byte block decoded by m_Data.LoadCOMData.
		/// </summary>
		public void LoadCOMData(UCOMIStream pstm)
		{
			lock(m_DataLock)
			{
				try
				{
					IntPtr nRead = new IntPtr(0);

					byte[] pByteVersion = new Byte[1];
					pstm.Read(pByteVersion, pByteVersion.Length, nRead);
    
					int nIndex = 0;

					byte[] pByteData = new Byte[COBRINOConstants.DYNAMIC_m_Data];
					pstm.Read(pByteData, pByteData.Length, nRead);
					m_Data.LoadCOMData(ref nIndex, pByteData);
				}
				catch (Exception e)
				{
					CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, e.Message, "Error Loading Helix EQ Dynamic EQ");
				}
			}
		}



		int IPersistStream.IsDirty()
		{
			return 0;
		}

		void IPersistStream.Save(UCOMIStream pstm, int fClearDirty)
		{	
			lock(m_DataLock)
			{
				try
				{
					IntPtr nWritten = new IntPtr(0);

					byte[] bByteVersion = new byte[1];
					bByteVersion[0] = FILE_VERSION;
					// Marshal.SizeOf of a byte constant is 1, so exactly one version byte is
					// written.
					int nVersionSize = Marshal.SizeOf(FILE_VERSION);
					pstm.Write(bByteVersion, nVersionSize, nWritten);

					// The buffer is sized to the marshalled structure and filled by m_Data.Save
					// from index 0.
					byte[] pByteData = new Byte[Marshal.SizeOf(m_Data)];
					int nIndex = 0;
					m_Data.Save(ref nIndex, pByteData);
					pstm.Write(pByteData, pByteData.Length, nWritten);
				}
				catch (Exception e)
				{
					CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, e.Message, "Error Saving Helix EQ Dynamic EQ");
				}
			}
		}
		#endregion

	}
}

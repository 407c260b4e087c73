/*
 * Holds one filter's settings in a FilterData value and leaves sending to the owning
 * CDN9340Channel, which SetFilterMsg asks to send the filter message. Bypass and the four data
 * setters store a value only when it differs from the current one, and the data setters also
 * require it to be in range. Type stores whatever it is given. Until Channel is assigned, changes
 * are only stored and marked in the shared DirtyFlag.g_bIsDirty flag. Persistence uses one version
 * byte followed by the FilterData bytes, and errors are reported to CKT_ErrorObject.
 */
using System;
using KTMidas;
using KTMidas.UtilityClasses;
using System.Runtime.InteropServices;

namespace DN9340Managed
{
	public class CDN9340FilterEQ : IDN9340FilterEQ, IDisposable, IPersistStream
	{
		const byte FILE_VERSION = 1;

		private FilterData m_Data;
		private Int16 m_ChannelNumber;
		private Int16 m_Number;
		/// <summary>
		/// The owning channel; it stays null until Channel is assigned and is released by Dispose.
		/// </summary>
		private CDN9340Channel m_pChannel;
		private readonly object m_DataLock = new object();

		/// <summary>
		/// Defaults are a Notch type with the second value 80 and the others 0; no message is sent.
		/// </summary>
		public CDN9340FilterEQ()
		{
			m_Data = new FilterData();
			Init();
			m_pChannel = null;
		}

		public void Dispose()
		{
			if (m_pChannel != null)
				m_pChannel = null;
			 GC.SuppressFinalize(this);
		}

		void Init()
		{
			m_Data.m_Bypass = false;
			m_Data.m_Type = DN9340_FilterType.Notch;
			m_Data.m_Filter1 = 0;
			m_Data.m_Filter2 = 80;
			m_Data.m_Filter3 = 0;
			m_Data.m_Filter4 = 0;
			DirtyFlag.g_bIsDirty = true;
		}

		public void Clone(CDN9340FilterEQ pTarget)
		{	
			pTarget.Initialise(m_Data);
			DirtyFlag.g_bIsDirty = true;
		}

		public bool Bypass
		{
			get
			{
				return m_Data.m_Bypass;
			}
			set
			{
				if (value != m_Data.m_Bypass)
				{
					m_Data.m_Bypass = value;
					SetFilterMsg();
					DirtyFlag.g_bIsDirty = true;
				}
			}
		}

		public void SetFilterMsg()
		{
			// With no channel attached nothing is sent, and this method then leaves the dirty flag
			// alone.
			if (m_pChannel != null)
			{
				m_pChannel.SetFilterMsg();
				DirtyFlag.g_bIsDirty = true;
			}
		}

		public DN9340_FilterType Type
		{
			get
			{
				return m_Data.m_Type;
			}
			set
			{
				// There is no comparison here, so assigning the current type still asks the
				// channel to resend.
				m_Data.m_Type = value;
				SetFilterMsg();
				DirtyFlag.g_bIsDirty = true;
			}
		}

		public Int16 FilterData1
		{
			get
			{
				return GetFilterData1();
			}
			set
			{
				SetFilterData1(value);
			}
		}

		public float FilterData2
		{
			get
			{
				return GetFilterData2();
			}
			set
			{
				SetFilterData2(value);
			}
		}

		public Int16 FilterData3
		{
			get
			{
				return GetFilterData3();
			}
			set
			{
				SetFilterData3(value);
			}
		}

		public Int16 FilterData4
		{
			get
			{
				return GetFilterData4();
			}
			set
			{
				SetFilterData4(value);
			}
		}
		public void Reset()
		{
			Init();
			DirtyFlag.g_bIsDirty = true;
		}

		/// <summary>
		/// Returns false only when newVal equals the current value; otherwise the value must lie
		/// between FILTER_FREQ_MIN and FILTER_FREQ_MAX to be stored.
		/// </summary>
		bool SetFilterData1(Int16 newVal)
		{
			bool	bRet = true;

			if (newVal != m_Data.m_Filter1)
			{
				if (newVal >= COBRINORanges.FILTER_FREQ_MIN && newVal <= COBRINORanges.FILTER_FREQ_MAX)
				{
					m_Data.m_Filter1 = newVal;
					SetFilterMsg();
				}
				DirtyFlag.g_bIsDirty = true;
			}
			else
				bRet = false;
	
			return bRet;
		}
	
		/// <summary>
		/// Returns false only for a new value outside the FILTER_DATA2 range; an unchanged value
		/// returns true without sending.
		/// </summary>
		bool SetFilterData2(float newVal)
		{
			bool	bRet = true;

			if( newVal != m_Data.m_Filter2 )
			{
				if (newVal >= COBRINORanges.FILTER_DATA2_MIN && newVal <= COBRINORanges.FILTER_DATA2_MAX)
				{
					m_Data.m_Filter2 = newVal;
					SetFilterMsg();
					DirtyFlag.g_bIsDirty = true;
				}
				else
				{
                    	bRet = false;
				}
			}
			return bRet;
		}

		bool SetFilterData3(Int16 newVal)
		{
			bool	bRet = true;

			if( newVal != m_Data.m_Filter3 )  
			{
				// Filter3 and Filter4 accept only 0 to 5.
				if( newVal >= 0 && newVal <= 5 )
				{
					m_Data.m_Filter3 = newVal;
					SetFilterMsg();
					DirtyFlag.g_bIsDirty = true;
				}
				else
				{
					bRet = false;
				}
			}
			return bRet;
		}

		bool SetFilterData4(Int16 newVal)
		{
			bool	bRet = true;

			if( newVal != m_Data.m_Filter4 )  
			{
				if( newVal >= 0 && newVal <= 5 )
				{
					m_Data.m_Filter4 = newVal;
					SetFilterMsg();
					DirtyFlag.g_bIsDirty = true;
				}
				else
				{
					bRet = false;
				}
			}
			return bRet;
		}

		Int16 GetFilterData1()
		{
			return m_Data.m_Filter1;
		}

		float GetFilterData2()
		{
			return m_Data.m_Filter2;
		}

		Int16 GetFilterData3()
		{
			return m_Data.m_Filter3;
		}

		Int16 GetFilterData4()
		{
			return m_Data.m_Filter4;
		}

		bool IsDirty()
		{
			return DirtyFlag.g_bIsDirty;
		}

		/// <summary>
		/// Copies all six fields without asking the channel to send.
		/// </summary>
		public void Initialise(FilterData pData)
		{
			m_Data.m_Bypass = pData.m_Bypass;
			m_Data.m_Filter1 = pData.m_Filter1;
			m_Data.m_Filter2 = pData.m_Filter2;
			m_Data.m_Filter3 = pData.m_Filter3;
			m_Data.m_Filter4 = pData.m_Filter4;
			m_Data.m_Type = pData.m_Type;
			DirtyFlag.g_bIsDirty = true;
		}

		//Accessors and Mutators
		public CDN9340Channel Channel
		{
			get
			{
				return m_pChannel;
			}
			set 
			{
				// Null is ignored, so once a channel is set it can be replaced but not cleared
				// except by Dispose.
				if (value != null)
					m_pChannel = value;
			}
		}

		public void GetData(ref FilterData pData)
		{
			pData = m_Data;
		}
	
		public Int16 Number
		{
			get
			{
				return m_Number;
			}
			set 
			{
				// Accepts 1 to MAX_FILTERS; other values are ignored.
				if( value >= 1 && value <= COBRINORanges.MAX_FILTERS)
					m_Number = value;
			}
		}

		public Int16 ChannelNumber
		{
			get
			{
				return m_ChannelNumber;
			}
			set 
			{
				// Only channels 1 and 2 are accepted.
				if(value > 0 && value <= 2)
					m_ChannelNumber = value;
			}
		
		}

		public void GetSizeMax(long pcbSize)
		{}

		public void GetClassID(ref System.Guid pClassID)
		{}
	
		#region IPersistStream Interface
	
		/// <summary>
		/// Reads the version byte, then Marshal.SizeOf(m_Data) bytes decoded by m_Data.Load,
		/// matching the layout Save writes.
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
					CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, e.Message, "Error Loading Helix EQ Filter EQ");
				}
			}

		}

		/// <summary>
		/// Reads a fixed COBRINOConstants.FILTER_m_Data-byte block after the version byte and
		/// decodes it with m_Data.LoadCOMData.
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

					byte[] pByteData = new Byte[COBRINOConstants.FILTER_m_Data];
					pstm.Read(pByteData, pByteData.Length, nRead);
					m_Data.LoadCOMData(ref nIndex, pByteData);
				}
				catch (Exception e)
				{
					CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, e.Message, "Error Loading Helix EQ Filter EQ");
				}
			}
		}



		int IPersistStream.IsDirty()
		{
			return 0;
		}

		/// <summary>
		/// Writes FILE_VERSION as a single byte, then the FilterData bytes filled by m_Data.Save
		/// from index 0.
		/// </summary>
		void IPersistStream.Save(UCOMIStream pstm, int fClearDirty)
		{	
			lock(m_DataLock)
			{
				try
				{
					IntPtr nWritten = new IntPtr(0);

					byte[] bByteVersion = new byte[1];
					bByteVersion[0] = FILE_VERSION;
					int nVersionSize = Marshal.SizeOf(FILE_VERSION);
					pstm.Write(bByteVersion, nVersionSize, nWritten);

					byte[] pByteData = new Byte[Marshal.SizeOf(m_Data)];
					int nIndex = 0;
					m_Data.Save(ref nIndex, pByteData);
					pstm.Write(pByteData, pByteData.Length, nWritten);
				}
				catch (Exception e)
				{
					CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, e.Message, "Error Saving Helix EQ Filters");
				}
			}
		}
		#endregion
	}
}

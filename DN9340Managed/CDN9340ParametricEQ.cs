using System;
using System.Runtime.InteropServices;
using KTMidas;

namespace DN9340Managed
{
    /// <summary>
    /// Summary description for CDN9340ParametricEQ.
    /// </summary>
    public class CDN9340ParametricEQ : CKT_Frequency, IDN9340ParametricEQ, IDisposable, KTMidas.IPersistStream
    {
		#region Constants & Member Variables

		private const byte FILE_VERSION = 1;

		#region Member Variables

		/// <summary>
		/// Index
		/// </summary>
		short m_Number;

		/// <summary>
		/// ChannelNumber
		/// </summary>
		short m_ChannelNumber;

		/// <summary>
		/// Data.
		/// </summary>
		ParametricData m_Data;

		/// <summary>
		/// Lock object guarding the data while streaming.
		/// </summary>
		private readonly object m_Lock = new object();

		/// <summary>
		/// Messaging object for sending message to a controller.
		/// </summary>
		COBRINOMessagingObject m_MsgObj;
		#endregion Member Variables

		#region Delegates

		public delegate void LevelChanged(short Index, float Level);
		public delegate void OutChanged(short Index, bool State);
		public delegate void InitEvent(short Index);

		#endregion Delegates

		#region Events

		/// <summary>
		/// Event used to signify the the Initialise object has occurred
		/// </summary>
        public event InitEvent OnInitEvent;
		
		/// <summary>
		/// Event used to signify the the Level has changed.
		/// </summary>
        public event LevelChanged OnLevelChanged;
		
		/// <summary>
		/// Event used to signify the the out state has changed.
		/// </summary>
		public event OutChanged OnOutChanged;

		#endregion Events

		#endregion Constants & Member Variables

		#region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
        public CDN9340ParametricEQ(COBRINOMessagingObject MsgObj) 
		{
			//Create the Messaging object.
			m_MsgObj = MsgObj;

			//Set the class defaults.
			m_Number = 99;
			m_ChannelNumber = 99;
			
			// The defaults are set before any event handler can be attached, so Init raises no
			// event here. Reset raises OnInitEvent itself.
			Init();
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="RHS"></param>
        public CDN9340ParametricEQ(CDN9340ParametricEQ RHS) 
		{
			//Copy the value of the class data not the reference.
			m_Data.m_Frequency = RHS.m_Data.m_Frequency;
			m_Data.m_Out = RHS.m_Data.m_Out;
			m_Data.m_Level = RHS.m_Data.m_Level;
			m_Data.m_Q = RHS.m_Data.m_Q;
		}
		#endregion Constructors

		#region Destructors
		/// <summary>
		/// Destructor.
		/// </summary>
		public void Dispose()
		{
			if (null != m_MsgObj)
			{
				m_MsgObj = null;
			}
			GC.SuppressFinalize(this);
		}

		#endregion Destructors


		#region Functions


		/// <summary>
		/// Initialise the Data.
		/// </summary>
		private void Init()
		{
			m_Data.m_Out = false;					//All parametrics are out,level = 0dB...
			m_Data.m_Level = 0f;
			m_Data.m_Frequency = 1000.0f;	//...at 1000Hz...
			m_Data.m_Q = 7.8f;						//...with a Q of 7.8.

			// DirtyFlag is shared, not per band, so any change anywhere marks all the settings as
			// unsaved.
			DirtyFlag.g_bIsDirty = true;

		}

		/// <summary>
		/// Reset function
		/// </summary>
		public void Reset()
		{
			Init();

			if (null != OnInitEvent) OnInitEvent(m_Number);

			DirtyFlag.g_bIsDirty = true;
		}

		/// <summary>
		/// Set all the parameteric point data.
		/// </summary>
		/// <param name="RHS"></param>
		public void Initialise(ParametricData RHS)
		{
			m_Data.m_Frequency = RHS.m_Frequency;
			m_Data.m_Out = RHS.m_Out;
			m_Data.m_Level = RHS.m_Level;
			m_Data.m_Q = RHS.m_Q;

			DirtyFlag.g_bIsDirty = true;

			if(null != OnInitEvent) OnInitEvent(m_Number);
		}

		/// <summary>
		/// Copy to target function.
		/// </summary>
		/// <param name="pTarget"></param>
		public void Clone(CDN9340ParametricEQ pTarget)
		{
			// This raises OnInitEvent on both the target and this object, under each object's own
			// band number.
			pTarget.Initialise(m_Data);
			if (null != OnInitEvent) OnInitEvent(m_Number);
			DirtyFlag.g_bIsDirty = true;
		}

		#endregion Functions

		#region Accessors & Mutators

		/// <summary>
		/// Out.
		/// </summary>
		public bool Out
		{
			get
			{
				return m_Data.m_Out;
			}
			set 
			{
				m_Data.m_Out = value;
				DirtyFlag.g_bIsDirty = true;

					byte	val = 0;

				if(m_Data.m_Out)
					val = 1;

				// The unit numbers channels and bands from zero while this object holds them from
				// one. Until ChannelNumber and Number are set, both stay 99, so 98 is sent.
				byte[] data = {
								(byte)(m_ChannelNumber-1),		// ChannelNumber
								(byte)(m_Number-1),				// BandNumber
								val				// Out	
							  };

				if (null != m_MsgObj)
				{
					//We use channel number and Number here
					//Because it is a channel specific object,
					//it can access the address and offset (i.e. a specific band) in
					//a very efficient manner.
					m_MsgObj.SendMessage(DN9340Message.SetParametricInOut,(short)(m_ChannelNumber-1),(short)(m_Number-1),data, false, true);
				}
				// Unlike Level, Out is always sent and raises its event, even when the state has
				// not changed.
				if (null != OnOutChanged) OnOutChanged(m_Number, m_Data.m_Out);
			}
		}

		/// <summary>
		/// Level.
		/// </summary>
		public float Level
		{
			get
			{
				return m_Data.m_Level;  // Yes! the user sees db here rather than dB/10
			}
			set 
			{
				//if newValue is different from the old one
				if(value != m_Data.m_Level && value >= COBRINORanges.PARAMETRIC_EQ_LEVEL_SIMIN && value <= COBRINORanges.PARAMETRIC_EQ_LEVEL_SIMAX)
				{
					// Update the object data
					DirtyFlag.g_bIsDirty = true;
					m_Data.m_Level = value;

					// Level is stored in dB but sent as a byte of tenth-dB steps offset by 12 dB,
					// so -12.0 gives 0, 0.0 gives 120 and +12.0 gives 240. The extra 0.005 stops
					// the cast truncating a value such as 9.0 down one step when the float sits
					// just below it.
					byte	val = (byte)((m_Data.m_Level+12.005)*10.0);	// 9 comes out as 8 for some reason so increase now +0.005

					byte[] data = {
								(byte)(m_ChannelNumber-1),		// ChannelNumber
								(byte)(m_Number-1),				// BandNumber
								val				// Level	
								};

					if (null != m_MsgObj)
					{
						//We use channel number and Number here
						//Because it is a channel specific object,
						//it can access the address and offset (i.e. a specific band) in
						//a very efficient manner.
						m_MsgObj.SendMessage(DN9340Message.SetParametricLevel,(short)(m_ChannelNumber-1),(short)(m_Number-1),data, false, true);
					}
					if (null != OnLevelChanged) OnLevelChanged(m_Number, m_Data.m_Level);

				}
			}
		}

		/// <summary>
		/// Q.
		/// </summary>
		public float Q
		{
			get
			{
				return m_Data.m_Q;
			}
			set 
			{
				if(value != m_Data.m_Q && value >= COBRINORanges.PARAMETRIC_EQ_Q_SIMIN && value <= COBRINORanges.PARAMETRIC_EQ_Q_SIMAX)
				{
					DirtyFlag.g_bIsDirty = true;

					m_Data.m_Q = value;
							
					// Q is sent as tenth steps above 0.4, so 0.4 gives 0, 7.8 gives 74 and 20.0
					// gives 196. Subtracting 0.3999 rather than 0.4 keeps the truncating cast from
					// losing a step.
					byte val = (byte)((m_Data.m_Q-0.3999)*10.0);

					byte[] data = {
								(byte)(m_ChannelNumber-1),		// ChannelNumber
								(byte)(m_Number-1),				// BandNumber
								val				// Q	
								};

					if (null != m_MsgObj)
					{
						//We use channel number and Number here
						//Because it is a channel specific object,
						//it can access the address and offset (i.e. a specific band) in
						//a very efficient manner.
						m_MsgObj.SendMessage(DN9340Message.SetParametricQ,(short)(m_ChannelNumber-1),(short)(m_Number-1),data, false, true);
					}

				}
			}
		}

		/// <summary>
		/// Frequency.
		/// </summary>
		public float Frequency
		{
			get
			{
				return m_Data.m_Frequency;
			}
			set 
			{
				if(value != m_Data.m_Frequency && value >= COBRINORanges.PARAMETRIC_EQ_FREQ_SIMIN && value <= COBRINORanges.PARAMETRIC_EQ_FREQ_SIMAX)
				{
					DirtyFlag.g_bIsDirty = true;

					m_Data.m_Frequency = value;
		
					// The cast keeps only the low byte of whatever ConvertFrequencyToValue
					// returns.
					byte val = (byte)(ConvertFrequencyToValue(m_Data.m_Frequency));

					byte[] data = {
								(byte)(m_ChannelNumber-1),		// ChannelNumber
								(byte)(m_Number-1),				// BandNumber
								val				// Frequency	
								};

					if (null != m_MsgObj)
					{
						//We use channel number and Number here
						//Because it is a channel specific object,
						//it can access the address and offset (i.e. a specific band) in
						//a very efficient manner.
						m_MsgObj.SendMessage(DN9340Message.SetParametricFrequency,(short)(m_ChannelNumber-1),(short)(m_Number-1),data, false, true);
					}
				}
			}
		}

		/// <summary>
		/// Get the dirty flag
		/// </summary>
		/// <returns></returns>
		private bool IsDirty()
		{
			return (DirtyFlag.g_bIsDirty);
		}

		/// <summary>
		/// Index.
		/// </summary>
		public short Number
		{
			set 
			{
				// Bands run from 1 to 12 and channels from 1 to 2. Values outside these ranges are
				// ignored and the old number is kept.
				if (value >= 1 && value <= COBRINORanges.MAX_PARAMETRICS)
				{
					m_Number = value;
				}
			}
		}

		/// <summary>
		/// Get the data.
		/// </summary>
		/// <param name="pData"></param>
		public void GetData(ref ParametricData pData)
		{
			// m_Data is copied out by value, so later changes to pData do not reach this object.
			pData = m_Data;
		}
		/// <summary>
		/// Channel Number.
		/// </summary>
		public short ChannelNumber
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
		#endregion Accessors & Mutators

		#region system interfaces

		#region IPersistStream Members



		public void GetSizeMax(long pcbSize)
		{
		}

		public void GetClassID(ref Guid pClassID)
		{
		}

		/// <summary>
		/// Load function.
		/// </summary>
		/// <param name="pstm"></param>
		void KTMidas.IPersistStream.Load(UCOMIStream pstm)
		{
			// This lock guards only the stream methods. The property setters change m_Data without
			// taking it.
			lock (m_Lock)
			{
			    try
			    {
					IntPtr Read = new System.IntPtr(0);

					//Version number not used yet but could be in the future.
					byte[] pv = new byte[1];
					// The leading version byte is read and ignored, so every stream is treated as
					// FILE_VERSION 1.
					pstm.Read(pv,pv.Length,Read);

					//Load the data into the class.
					int index=0;
					byte[] data = new byte[Marshal.SizeOf(m_Data)];
					pstm.Read(data,data.Length,Read);
					m_Data.Load(ref index,data);
				}
			    catch (Exception ex)
			    {
			    	// A failed load is logged and not rethrown. m_Data may then hold partly loaded
			    	// values.
			    	CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Error Loading Helix EQ Parametric EQ");
			    }
			}
			
		}

		/// <summary>
		/// LoadCOMData function.
		/// </summary>
		/// <param name="pstm"></param>
		public void LoadCOMData(UCOMIStream pstm)
		{
			lock (m_Lock)
			{
			    try
			    {
					IntPtr Read = new System.IntPtr(0);

					//Version number not used yet but could be in the future.
					byte[] pv = new byte[1];
					pstm.Read(pv,pv.Length,Read);

					//Load the data into the class.
					int index=0;
					// This reads a fixed 16 bytes, not Marshal.SizeOf(m_Data) as Load does, so the
					// stream layout it reads can differ in size from the one Save writes.
					byte[] data = new byte[COBRINOConstants.PARAMETRIC_m_Data];

					/*Marshal.SizeOf doesn't download the correct amount of data because false alignment problems
					creep in - just hard-code the amount of data downloaded (16) instead*/
					pstm.Read(data,data.Length,Read);
					m_Data.LoadCOMData(ref index,data);
				}
			    catch (Exception ex)
			    {
			    	CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Error Loading Helix EQ Parametric EQ");
			    }
			}
			
		}

		int KTMidas.IPersistStream.IsDirty()
		{
			// This always reports clean, whatever DirtyFlag holds.
			return 0;
		}

		/// <summary>
		/// Save function.
		/// </summary>
		/// <param name="pstm"></param>
		/// <param name="fClearDirty"></param>
		void KTMidas.IPersistStream.Save(UCOMIStream pstm, int fClearDirty)
		{
			lock (m_Lock)
			{
			    try
			    {
					IntPtr Written = new System.IntPtr(0);

					// file version
					byte[] fileVersion = new byte[1];
					fileVersion[0] = FILE_VERSION;
					// Marshal.SizeOf of a byte is 1, so exactly one version byte comes before the
					// data, matching the single byte that Load skips.
					int sizeofVersion = Marshal.SizeOf(FILE_VERSION);
					pstm.Write(fileVersion, sizeofVersion, Written);

					//Save the parametric data.
					byte[] data = new byte[Marshal.SizeOf(m_Data)];
					int index = 0;
					m_Data.Save(ref index,data);
					pstm.Write(data, data.Length, Written);
				}
			    catch (Exception ex)
			    {
			    	CKT_ErrorObject.AddError(KT_ErrorSeverity.Error, ex.Message, "Error Saving Helix EQ Parametric EQ");
			    }
			}
			
		}
		#endregion

		#endregion
	}
}

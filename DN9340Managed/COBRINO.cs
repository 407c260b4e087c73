/*
 * Declares the DN9340 constants (addresses, acknowledgement timeouts, name and record sizes, value
 * ranges) and a process-wide dirty flag, together with two structs that copy unit and memory
 * settings to and from raw byte buffers. The structs' Load and Save methods all take a shared
 * running Index by reference. Each reads or writes its fields at Index and moves it past them, so
 * a caller can chain several records through one buffer in order. Values are converted with
 * BitConverter, so multi-byte fields use the machine's byte order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using PelneVio;
using KTMidas;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using System.Windows.Forms.Design;



namespace DN9340Managed
{
    /// <summary>
    /// Declares that this object can transmit data that is not dirty
    /// ONLY USE THIS TO DELETE MEMORIES FROM THE UNITS.
    /// </summary>
    internal abstract class DirtyFlag
    {
        /// <summary>
        /// A single static field shared by the whole process rather than by each object; it starts
        /// as true until some code clears it.
        /// </summary>
        public  static bool g_bIsDirty = true;
    };
    

    


    #region DN9340 constants
    /// <summary>
    /// DN9340 general constants
    /// </summary>
    public abstract class COBRINOConstants
    {
        /// <summary>
        /// Matches ADDRESS_MAX in COBRINORanges, so valid unit addresses run from 1 to 32.
        /// </summary>
        public const Int16 MAX_ADDRESS = 32;
        /// <summary>
        /// Ack timeouts in milliseconds: how long a caller waits for the unit's acknowledgement
        /// of a message.
        /// </summary>
        public const Int16 MSG_ACK_TIMEOUT = 500;
        /// <summary>
        /// Longer acknowledgement waits, in ascending order 1000, 1500, 2000 and 3500 ms, for
        /// messages that need more time than MSG_ACK_TIMEOUT.
        /// </summary>
        public const Int16 MSG_ACK_LONG_TIMEOUT = 1000;
        public const Int16 MSG_ACK_VERYLONG_TIMEOUT = 1500;
        public const Int16 MSG_ACK_SUPER_TIMEOUT = 3500;
        public const Int16 MSG_ACK_SPECIAL_TIMEOUT = 2000;
        public const string DEFAULT_LONG_NAME = "default";
        public const string DEFAULT_SHORT_NAME = "DEF";
        public const Int16 CHANNEL_LONGNAME_LENGTH = 20;
        public const Int16 UNIT_NAME_LENGTH = 20;
        public const Int16 CHANNEL_SHORTNAME_LENGTH = 3;
        public const Int16 MAX_STREAMS = 64;
        public const Int16 MAX_METERS = 8;
        public const Int16 MAX_MEMORIES = 64;
        public const Int16 PASSWORDLENGTH = 8;
        public const Int16 PORTNAMELENGTH = 12;
        /// <summary>
        /// Byte sizes of stored records. UNIT_VERSION_1_m_Data agrees with UnitData.LoadVersion1,
        /// which advances Index by 4 + 4 = 8.
        /// </summary>
        public const Int16 UNIT_VERSION_1_m_Data = 8;
        public const Int16 UNIT_VERSION_2_m_Data = 12;
        public const Int16 MEMORY_m_Data = 6;
        public const Int16 CHANNEL_VERSION_1_m_Data = 56;
        public const Int16 CHANNEL_VERSION_0_m_Data = 52;
        public const Int16 FILTER_m_Data = 20;
        public const Int16 PARAMETRIC_m_Data = 16;
        public const Int16 DYNAMIC_m_Data = 40;
        public const Int16 GRAPHIC_m_Data = 212;
        /// <summary>
        /// 33 is one above MAX_ADDRESS, so the Rapide's hardware ID cannot coincide with any unit
        /// address in the range 1 to 32.
        /// </summary>
        public const Int16 RAPIDE_ADDRESS = 33; //CKT HARDWARE ID
        public const Int16 RAPIDE_CALLBACK_ADDRESS = 1;//PROTOCOL ID
    }

    /// <summary>
    /// Sizes in bytes of the basic data types
    /// </summary>
    public abstract class SIZEOF
    {
        /// <summary>
        /// Same values C# gives for sizeof(short), sizeof(float) and sizeof(double).
        /// </summary>
        public const Int16 SHORT = 2;
        public const Int16 FLOAT = 4;
        public const Int16 DOUBLE = 8;
    }

    /// <summary>
    /// DN9340 Data Ranges constants
    /// </summary>
    public abstract class COBRINORanges
    {
        /// <summary>
        /// Channel numbers are 1-based: CHANNEL_NUMBER_MIN and CHANNEL_NUMBER_MAX give 1 and 2 for
        /// these two channels.
        /// </summary>
        public const Int16 MAX_CHANNELS = 2;

        /// <summary>
        /// Most quantities below come in pairs of ranges: MIN/MAX bound the stored integer, and
        /// SIMIN/SIMAX bound the same setting in physical units.
        /// </summary>
        public const Int16 MARKER_FRQUENCY_MIN = 0;
        public const Int16 MARKER_FRQUENCY_MAX = 8;

        public const Int16 MIN_DYNAMICS = 0;
        public const Int16 MAX_DYNAMICS = 2;

        public const Int16 MIN_FILTERS = 0;
        public const Int16 MAX_FILTERS = 4;

        public const Int16 MIN_GRAPHICS = 0;
        public const Int16 MAX_GRAPHICS = 31;

        public const Int16 MIN_PARAMETRICS = 0;
        public const Int16 MAX_PARAMETRICS = 12;

        public const Int16 ADDRESS_MIN = 1;
        public const Int16 ADDRESS_MAX = 32;

        public const Int16 CHANNEL_GAIN_MIN = 0;
        /// <summary>
        /// Declared Int32 while the neighbouring limits are Int16, so code comparing against it
        /// works in Int32.
        /// </summary>
        public const Int32 CHANNEL_GAIN_MAX = 521;    //for 3.1 and later units as data is Int32 instead of Int16  

        public const float CHANNEL_GAIN_SI_MIN = -40.1f;
        public const float CHANNEL_GAIN_SI_MAX = 12.0f;
        public const Int16 DELAY_MIN = 0;
        public const Int32 CHANNEL_DELAY_MAX = 48000;      //for 3.1 and later units as data is Int32 instead of Int16
        public const Int16 CHANNEL_DELAY_SI_MIN = 0;
        public const Int16 CHANNEL_DELAY_SI_MAX = 1000;
        public const Int16 CHANNEL_AUTOGAIN_MIN = 0;
        public const Int16 CHANNEL_AUTOGAIN_MAX = 240;
        public const Int16 CHANNEL_AUTOGAIN_SI_MIN = -12;
        public const Int16 CHANNEL_AUTOGAIN_SI_MAX = 12;
        public const Int16 CHANNEL_NUMBER_MIN = 1;
        public const Int16 CHANNEL_NUMBER_MAX = 2;
        public const Int16 FREQUENCY_MIN = 1;


        public const float GRAPHIC_EQ_LEVEL_SIMIN = -12.0f;
        public const float GRAPHIC_EQ_LEVEL_SIMAX = 12.0f;

        /// <summary>
        /// Graphic EQ level is stored as 0 to 240 and shown as -12.0 to +12.0; the same 0 to 240
        /// range recurs for dynamic, filter and parametric levels.
        /// </summary>
        public const Int16 GRAPHIC_EQ_LEVEL_MIN = 0;
        public const Int16 GRAPHIC_EQ_LEVEL_MAX = 240;
        public const float GRAPHIC_EQ_Q_SIMIN = 0.4f;
        public const float GRAPHIC_EQ_Q_SIMAX = 20.0f;
        public const Int16 GRAPHIC_EQ_Q_MIN = 0;
        public const Int16 GRAPHIC_EQ_Q_MAX = 196;

        public const Int16 DYNAMIC_EQ_FREQ_MIN = 0;
        public const Int16 DYNAMIC_EQ_FREQ_MAX = 210;
        public const float DYNAMIC_EQ_FREQ_SIMIN = 20.0f;
        public const float DYNAMIC_EQ_FREQ_SIMAX = 20000.0f;
        public const Int16 DYNAMIC_EQ_LEVEL_MIN = 0;
        public const Int16 DYNAMIC_EQ_LEVEL_MAX = 240;
        public const float DYNAMIC_EQ_LEVEL_SIMIN = -12.0f;
        public const float DYNAMIC_EQ_LEVEL_SIMAX = 12.0f;
        public const Int16 DYNAMIC_EQ_THRESHOLD_MIN = 0;
        public const Int16 DYNAMIC_EQ_THRESHOLD_MAX = 410;
        public const float DYNAMIC_EQ_THRESHOLD_SIMIN = -20.0f;
        public const float DYNAMIC_EQ_THRESHOLD_SIMAX = 21.0f;
        public const Int16 DYNAMIC_EQ_RELEASE_MIN = 0;
        public const Int16 DYNAMIC_EQ_RELEASE_MAX = 199;
        public const Int32 DYNAMIC_EQ_RELEASE_SIMIN = 10;
        public const Int32 DYNAMIC_EQ_RELEASE_SIMAX = 2000;
        public const float DYNAMIC_EQ_Q_SIMIN = 0.4f;
        public const float DYNAMIC_EQ_Q_SIMAX = 20.0f;
        public const Int16 DYNAMIC_EQ_ATTACK_MIN = 0;
        public const Int16 DYNAMIC_EQ_ATTACK_MAX = 147;
        public const float DYNAMIC_EQ_ATTACK_SIMIN = 0.0399999f;
        public const float DYNAMIC_EQ_ATTACK_SIMAX = 100.0f;

        public const Int16 FILTER_FREQ_MIN = 0;
        public const Int16 FILTER_FREQ_MAX = 210;
        public const float FILTER_FREQ_SIMIN = 20.0f;
        public const float FILTER_FREQ_SIMAX = 20000.0f;
        /// <summary>
        /// Low-pass and high-pass filters have narrower physical frequency ranges than
        /// FILTER_FREQ_SIMIN/SIMAX: LPF 50 Hz to 20 kHz, HPF 50 Hz to 15 kHz.
        /// </summary>
        public const float FILTER_FREQ_LPF_SIMIN = 50.0f;
        public const float FILTER_FREQ_LPF_SIMAX = 20000.0f;
        public const float FILTER_FREQ_HPF_SIMIN = 50.0f;
        public const float FILTER_FREQ_HPF_SIMAX = 15000.0f;

        public const Int16 FILTER_DATA2_MIN = 0;
        public const Int16 FILTER_DATA2_MAX = 240;
        public const float FILTER_PEAKING_LEVEL_SIMIN = 0.0f;
        public const float FILTER_PEAKING_LEVEL_SIMAX = 6.0f;
        public const float FILTER_LEVEL_SIMIN = -12.0f;
        public const float FILTER_LEVEL_SIMAX = 12.0f;
        public const Int16 FILTER_TYPE_SIMIN = 0;	//LPF
        public const Int16 FILTER_TYPE_SIMAX = 5;	//NOTCH
        /// <summary>
        /// Two slope ranges exist: the stored index 0 to 5 in FILTER_SLOPE_MIN/MAX and the low-pass
        /// slope in physical units, 6 to 48.
        /// </summary>
        public const Int16 FILTER_LPF_SLOPE_SIMIN = 6;
        public const Int16 FILTER_LPF_SLOPE_SIMAX = 48;
        public const Int16 FILTER_SLOPE_MIN = 0;
        public const Int16 FILTER_SLOPE_MAX = 5;

        public const float PARAMETRIC_EQ_LEVEL_SIMIN = -12.0f;
        public const float PARAMETRIC_EQ_LEVEL_SIMAX = 12.0f;

        public const Int16 PARAMETRIC_EQ_LEVEL_MIN = 0;
        public const Int16 PARAMETRIC_EQ_LEVEL_MAX = 240;
        public const Int16 PARAMETRIC_EQ_FREQ_MIN = 0;
        public const Int16 PARAMETRIC_EQ_FREQ_MAX = 210;
        public const float PARAMETRIC_EQ_FREQ_SIMIN = 20.0f;
        public const float PARAMETRIC_EQ_FREQ_SIMAX = 20000.0f;
        public const Int16 PARAMETRIC_EQ_Q_MIN = 0;
        public const Int16 PARAMETRIC_EQ_Q_MAX = 196;
        public const float PARAMETRIC_EQ_Q_SIMIN = 0.4f;
        public const float PARAMETRIC_EQ_Q_SIMAX = 20.0f;

    }

    #endregion



    #region UnitData

    /// <summary>
    /// Replica of Unit Data in C Code.
    /// </summary>
    [Serializable()]
    public struct UnitData
    {
        /// <summary>
        /// Field order here matches the order in which Load and Save walk the buffer.
        /// </summary>
        public Int16 m_Address;
        public Int16 nActiveMemoryNumber;
        public bool m_MasterUnit;
        public byte m_LockFlags;

        /// <summary>
        /// Reads 2 + 2 + 4 + 1 = 9 bytes. Marshal.SizeOf on a bool gives 4, so the master flag
        /// fills a four-byte slot. Only its first byte is read, and any non-zero byte counts as
        /// true.
        /// </summary>
        public void Load(ref int Index, byte[] DataStream)
        {
            m_Address = BitConverter.ToInt16(DataStream, Index);
            Index += sizeof(Int16);
            nActiveMemoryNumber = BitConverter.ToInt16(DataStream, Index);
            Index += sizeof(Int16);
            m_MasterUnit = Convert.ToBoolean(DataStream[Index]);
            Index += Marshal.SizeOf(m_MasterUnit);
            m_LockFlags = DataStream[Index++];

        }

        /// <summary>
        /// Reads two bytes per field but steps four (sizeof(Int32)), so each field fills a
        /// four-byte slot. Starting at Index 0, this leaves Index at 8. m_MasterUnit and
        /// m_LockFlags are left as they were.
        /// </summary>
        public void LoadVersion1(ref int Index, byte[] DataStream)
        {
            m_Address = BitConverter.ToInt16(DataStream, Index);
            Index += sizeof(Int32);
            nActiveMemoryNumber = BitConverter.ToInt16(DataStream, Index);
            Index += sizeof(Int32);
        }

        /// <summary>
        /// Same four-byte slots as LoadVersion1, then a two-byte slot whose first byte gives the
        /// master flag, then one lock byte. This advances Index by 4 + 4 + 2 + 1 = 11.
        /// </summary>
        public void LoadVersion2(ref int Index, byte[] DataStream)
        {
            m_Address = BitConverter.ToInt16(DataStream, Index);
            Index += sizeof(Int32);
            nActiveMemoryNumber = BitConverter.ToInt16(DataStream, Index);
            Index += sizeof(Int32);
            m_MasterUnit = Convert.ToBoolean(DataStream[Index]);
            Index += sizeof(Int16);
            m_LockFlags = DataStream[Index++];
        }

        /// <summary>
        /// Writes the layout that Load reads. The buffer must already hold at least Index + 9
        /// bytes, or CopyTo throws.
        /// </summary>
        public void Save(ref int Index, byte[] DataStream)
        {
            byte[] ValueArray = BitConverter.GetBytes(m_Address);
            ValueArray.CopyTo(DataStream, Index);
            Index += ValueArray.Length;
            ValueArray = BitConverter.GetBytes(nActiveMemoryNumber);
            ValueArray.CopyTo(DataStream, Index);
            Index += ValueArray.Length;
            // GetBytes on a bool yields one byte. Index then advances by Marshal.SizeOf (4), so
            // the next three bytes keep whatever the buffer already held.
            ValueArray = BitConverter.GetBytes(m_MasterUnit);
            ValueArray.CopyTo(DataStream, Index);
            Index += Marshal.SizeOf(m_MasterUnit);
            DataStream[Index++] = m_LockFlags;
            ValueArray = null;
        }
    }
    #endregion

    #region MemoryData
    /// <summary>
    /// Replica of Memory Data in C Code
    /// Contains configuration data for the unit \n
    /// Same Size as EQDataForSettingUp:6  \n
    ///   Active Channel:2 \n
    ///   Number of presets:2 \n
    ///   Channel Select:1 linked or not \n
    ///   pad:1 \n
    /// </summary>
    [Serializable()]
    public struct MemoryData
    {
        /// <summary>
        /// Serialized in this field order as 2 + 2 + 1 = 5 bytes by every method of this struct.
        /// </summary>
        public Int16 m_ActiveChannelNumber;
        public Int16 m_sNumberOfPresets;
        public bool m_ChannelsLinked;


        /// <summary>
        /// Advances Index by 5. The linked flag is true for any non-zero byte.
        /// </summary>
        public void Load(ref int Index, byte[] DataStream)
        {
            m_ActiveChannelNumber = BitConverter.ToInt16(DataStream, Index);
            Index += sizeof(Int16);
            m_sNumberOfPresets = BitConverter.ToInt16(DataStream, Index);
            Index += sizeof(Int16);
            m_ChannelsLinked = Convert.ToBoolean(DataStream[Index++]);
         
        }

        /// <summary>
        /// Reads exactly the same five-byte layout as Load, so the two methods give identical
        /// results for the same buffer and Index.
        /// </summary>
        public void LoadCOMData(ref int Index, byte[] DataStream)
        {
            m_ActiveChannelNumber = BitConverter.ToInt16(DataStream, Index);
            Index += sizeof(Int16);
            m_sNumberOfPresets = BitConverter.ToInt16(DataStream, Index);
            Index += sizeof(Int16);
            m_ChannelsLinked = Convert.ToBoolean(DataStream[Index++]);
        }
        

        /// <summary>
        /// Writes the five bytes that Load and LoadCOMData read. GetBytes on the bool yields one
        /// byte, so Index ends five past its start. The buffer must already be large enough.
        /// </summary>
        public void Save(ref int Index, byte[] DataStream)
        {
            byte[] ValueArray = BitConverter.GetBytes(m_ActiveChannelNumber);
            ValueArray.CopyTo(DataStream, Index);
            Index += ValueArray.Length;
            ValueArray = BitConverter.GetBytes(m_sNumberOfPresets);
            ValueArray.CopyTo(DataStream, Index);
            Index += ValueArray.Length;
            ValueArray = BitConverter.GetBytes(m_ChannelsLinked);
            ValueArray.CopyTo(DataStream, Index);
            Index += ValueArray.Length;
            ValueArray = null;
        }
    }
    #endregion
}

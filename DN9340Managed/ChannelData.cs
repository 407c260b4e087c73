/*
 * Holds one channel's settings (gain, delay, marker bytes, display and type choices for the
 * parametric, dynamic and filter sections, bypass flags and mute) and moves them to and from a
 * byte array at a caller-held offset. The int constructor fixes the marker array's length, and
 * that length decides how many marker bytes every loader and Save touch. A struct must therefore
 * be built that way, or copied from one that was, before Load, LoadVersion0, LoadVersion1 or Save
 * run. Save and Load share one packed layout, while LoadVersion0 and LoadVersion1 read a layout
 * where most values sit in wider slots.
 */
using System;

namespace DN9340Managed
{
	[Serializable]
	public struct ChannelData
	{		
		public float m_Gain;		
		public float m_Delay;		
		/// <summary>
		/// Its length is the number of marker bytes each load and Save reads or writes; a
		/// default-constructed struct leaves it null.
		/// </summary>
		public byte[] m_MarkerFrequency;		
		public DN9340_FilterDisplay m_ParametricDisplay;		
		public DN9340_ParametricType m_ParametricType;		
		public short m_NumberParametricsUsed;		
		public DN9340_FilterDisplay m_DynamicDisplay;		
		public DN9340_GraphicEQ_Type m_DynamicType;		
		public short m_NumberFiltersUsed;
		public DN9340_FilterDisplay m_FilterDisplay;		
		public bool m_ByPassParametric;		
		public bool m_ByPassDynamic;		
		public bool m_ByPassFilter;		
		public bool m_ByPassChannel;		
		public bool m_Mute;


		/// <summary>
		/// NumMarkerFreqs sets the marker array's length; for example 4 gives four bytes, each set
		/// to 119, and makes the record Save writes 26 bytes long.
		/// </summary>
		public ChannelData(int NumMarkerFreqs)
		{			
			m_MarkerFrequency = new byte[NumMarkerFreqs];
			m_Gain				= 0;
			m_Delay				= 0;
			m_FilterDisplay		= DN9340_FilterDisplay.Individual;
			m_NumberFiltersUsed	= 0;
			m_ByPassParametric	= false;
			m_ByPassDynamic		= false;
			m_ByPassFilter		= false;			
			m_ByPassChannel		= false;			
			m_DynamicDisplay	= DN9340_FilterDisplay.Active;
			m_DynamicType		= DN9340_GraphicEQ_Type.Proportional_Graphic;
			m_ParametricDisplay	= DN9340_FilterDisplay.Curve;
			m_ParametricType	= DN9340_ParametricType.Proportional;
			m_NumberParametricsUsed = 0;
			m_Mute				= false;

			for(int i = 0; i < m_MarkerFrequency.Length; i++)
			{
				m_MarkerFrequency[i] = 119;
			}
		}


		public ChannelData( ChannelData RHS )
		{
			m_Gain					= RHS.m_Gain;
			m_Delay					= RHS.m_Delay;	
			m_FilterDisplay			= RHS.m_FilterDisplay;
			m_NumberFiltersUsed		= RHS.m_NumberFiltersUsed;
			m_ByPassParametric		= RHS.m_ByPassParametric;
			m_ByPassDynamic			= RHS.m_ByPassDynamic;
			m_ByPassFilter			= RHS.m_ByPassFilter;			
			m_ByPassChannel			= RHS.m_ByPassChannel;		
			m_DynamicDisplay		= RHS.m_DynamicDisplay;
			m_DynamicType			= RHS.m_DynamicType;
			m_ParametricDisplay		= RHS.m_ParametricDisplay;
			m_ParametricType		= RHS.m_ParametricType;
			m_NumberParametricsUsed = RHS.m_NumberParametricsUsed;
			m_Mute					= RHS.m_Mute;
			// Makes a marker array as long as RHS's and copies it, so the copy shares no storage
			// with RHS.
			m_MarkerFrequency = new byte[RHS.m_MarkerFrequency.Length];			
			for(int i = 0; i < m_MarkerFrequency.Length; i++)
			{
				m_MarkerFrequency[i] = RHS.m_MarkerFrequency[i];
			}
		}


		/// <summary>
		/// Reads the layout Save writes, with floats and shorts in the machine's byte order: gain
		/// and delay take 4 bytes each, then one byte per marker, single bytes for each enum and
		/// flag, and 2 bytes for each count. That comes to 22 bytes plus the marker count, and
		/// Index ends just past the record, ready for the next one.
		/// </summary>
		public void Load( ref int Index, byte[] DataStream )
		{	
			m_Gain					= BitConverter.ToSingle(DataStream, Index);
			Index += 4;
			m_Delay					= BitConverter.ToSingle(DataStream, Index);
			Index += 4;
			for(int i = 0; i < m_MarkerFrequency.Length; i++)
			{
				m_MarkerFrequency[i] = DataStream[Index++];
			}
			m_ParametricDisplay		= (DN9340_FilterDisplay)DataStream[Index++];
			m_ParametricType		= (DN9340_ParametricType)DataStream[Index++];
			m_NumberParametricsUsed = BitConverter.ToInt16(DataStream, Index);
			Index += 2;
			m_DynamicDisplay		= (DN9340_FilterDisplay)DataStream[Index++];
			m_DynamicType			= (DN9340_GraphicEQ_Type)DataStream[Index++];
			m_NumberFiltersUsed		= BitConverter.ToInt16(DataStream, Index);
			Index += 2;
			m_FilterDisplay			= (DN9340_FilterDisplay)DataStream[Index++];
			// Convert.ToBoolean turns any nonzero byte into true.
			m_ByPassParametric		= Convert.ToBoolean(DataStream[Index++]);
			m_ByPassDynamic			= Convert.ToBoolean(DataStream[Index++]);
			m_ByPassFilter			= Convert.ToBoolean(DataStream[Index++]);			
			m_ByPassChannel			= Convert.ToBoolean(DataStream[Index++]);		
			m_Mute					= Convert.ToBoolean(DataStream[Index++]);		
		}
		
		
		/// <summary>
		/// After gain, delay and markers, each enum and count here fills a 4-byte slot, of which
		/// only the first byte (enum) or first two bytes (count) are read, and each bypass flag
		/// fills a 2-byte slot read from its first byte. With 4 markers this spans 8 + 4 + 28 + 8 =
		/// 48 bytes. m_Mute is not read and keeps whatever value it had.
		/// </summary>
		public void LoadVersion0( ref int Index, byte[] DataStream )
		{	
			m_Gain					= BitConverter.ToSingle(DataStream, Index);
			Index += 4;
			m_Delay					= BitConverter.ToSingle(DataStream, Index);
			Index += 4;
			for(int i = 0; i < m_MarkerFrequency.Length; i++)
			{
				m_MarkerFrequency[i] = DataStream[Index++];
			}
			m_ParametricDisplay		= (DN9340_FilterDisplay)DataStream[Index];
			Index += 4;
			m_ParametricType		= (DN9340_ParametricType)DataStream[Index];
			Index += 4;
			m_NumberParametricsUsed = BitConverter.ToInt16(DataStream, Index);
			Index += 4;
			m_DynamicDisplay		= (DN9340_FilterDisplay)DataStream[Index];
			Index += 4;
			m_DynamicType			= (DN9340_GraphicEQ_Type)DataStream[Index];
			Index += 4;
			m_NumberFiltersUsed		= BitConverter.ToInt16(DataStream, Index);
			Index += 4;
			m_FilterDisplay			= (DN9340_FilterDisplay)DataStream[Index];
			Index += 4;
			m_ByPassParametric		= Convert.ToBoolean(DataStream[Index]);
			Index += 2;
			m_ByPassDynamic			= Convert.ToBoolean(DataStream[Index]);
			Index += 2;
			m_ByPassFilter			= Convert.ToBoolean(DataStream[Index]);
			Index += 2;			
			m_ByPassChannel			= Convert.ToBoolean(DataStream[Index]);			
			Index += 2;		
			// Changes in Version 1 are at the end
		}


		public void LoadVersion1( ref int Index, byte[] DataStream )
		{
			// This layout is the version 0 layout followed by one mute byte, so the base fields
			// are read first to leave Index at that byte.
			LoadVersion0(ref Index, DataStream);
			m_Mute					= Convert.ToBoolean(DataStream[Index++]);		
		}


		/// <summary>
		/// Writes in the order Load reads: BitConverter.GetBytes gives 4 bytes per float, 2 per
		/// short and 1 per bool, and each enum is cast to one byte. DataStream must already have
		/// room from Index onward, since CopyTo and indexed writes do not grow it.
		/// </summary>
		public void Save( ref int Index, byte[] DataStream )
		{
			byte[] TmpData;

			TmpData		= BitConverter.GetBytes( m_Gain );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_Delay );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			for(int i = 0; i < m_MarkerFrequency.Length; i++)
			{
				DataStream[Index++] = m_MarkerFrequency[i];
			}
			DataStream[Index++] 	= (byte)m_ParametricDisplay;
			DataStream[Index++] 	= (byte)m_ParametricType;
			TmpData		= BitConverter.GetBytes( m_NumberParametricsUsed );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			DataStream[Index++] 	= (byte)m_DynamicDisplay;
			DataStream[Index++] 	= (byte)m_DynamicType;
			TmpData		= BitConverter.GetBytes( m_NumberFiltersUsed );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			DataStream[Index++] 	= (byte)m_FilterDisplay;

			TmpData		= BitConverter.GetBytes( m_ByPassParametric );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_ByPassDynamic );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_ByPassFilter );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_ByPassChannel );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;			
			TmpData		= BitConverter.GetBytes( m_Mute );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;			
		}
	}
}

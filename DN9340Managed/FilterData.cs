/*
 * Holds one filter's bypass flag, type and four settings, and moves them between the struct and
 * byte arrays at a caller-held offset. Save and Load share one packed 12-byte layout, and
 * LoadCOMData reads a wider one.
 */
using System;

namespace DN9340Managed
{
	[Serializable]
	public struct FilterData
	{		
		public bool m_Bypass;		
		public DN9340_FilterType m_Type;		
		public short m_Filter1;		
		public float m_Filter2;		
		public short m_Filter3;
		public short m_Filter4;

		public FilterData( FilterData RHS )
		{
			m_Bypass	= RHS.m_Bypass;
			m_Type		= RHS.m_Type;
			m_Filter1	= RHS.m_Filter1;
			m_Filter2	= RHS.m_Filter2;
			m_Filter3	= RHS.m_Filter3;
			m_Filter4	= RHS.m_Filter4;
		}


		/// <summary>
		/// Offsets follow Save: bypass at 0, type at 1, Filter1 at 2, Filter2 at 4, Filter3 at 8
		/// and Filter4 at 10.
		/// </summary>
		public void Load( ref int Index, byte[] DataStream )
		{	
			m_Bypass		= Convert.ToBoolean( DataStream[Index++] );
			m_Type			= (DN9340_FilterType)DataStream[Index++];
			m_Filter1		= BitConverter.ToInt16(DataStream, Index);
			Index			+= 2;
			m_Filter2		= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;
			m_Filter3		= BitConverter.ToInt16(DataStream, Index);
			Index			+= 2;
			m_Filter4		= BitConverter.ToInt16(DataStream, Index);
		}


		/// <summary>
		/// Here bypass sits in a 4-byte slot, the type byte leads another 4-byte slot and Filter1
		/// fills a third. So Filter2 starts 12 bytes in, Filter3 at 16 and Filter4 at 18.
		/// </summary>
		public void LoadCOMData( ref int Index, byte[] DataStream )
		{			
			m_Bypass		= Convert.ToBoolean( DataStream[Index] );
			Index			+= 2;
			Index			+= 2;
			m_Type			= (DN9340_FilterType)DataStream[Index];
			Index			+= 4;
			m_Filter1		= BitConverter.ToInt16(DataStream, Index);
			Index			+= 4;
			m_Filter2		= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;
			m_Filter3		= BitConverter.ToInt16(DataStream, Index);
			Index			+= 2;
			m_Filter4		= BitConverter.ToInt16(DataStream, Index);
		}


		// Save
		public void Save( ref int Index, byte[] DataStream )
		{
			// Writes 1 byte for the bool, 1 for the type, 2 per short and 4 for the float.
			byte[] TmpData;

			TmpData		= BitConverter.GetBytes( m_Bypass );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			DataStream[Index++] = (byte)m_Type;

			TmpData		= BitConverter.GetBytes( m_Filter1 );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_Filter2 );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_Filter3 );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_Filter4 );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
		}
	}
}

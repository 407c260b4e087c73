/*
 * Holds one dynamic filter's thresholds, frequency, levels, release, attack, bypass and Q, and
 * copies them to and from byte arrays at a caller-held offset. Save and Load use a packed layout.
 * LoadCOMData reads a layout where release and bypass take wider slots, so the later fields start
 * further in.
 */
using System;

namespace DN9340Managed
{
	[Serializable]
	public struct DynamicData
	{		
		public float m_LoThreshold;		
		public float m_HiThreshold;		
		public float m_Frequency;		
		public float m_LoLevel;		
		public float m_HiLevel;
		public short m_Release;		
		public double m_Attack;	
		public bool m_Bypass;
		public float m_Q;
		
		public DynamicData( DynamicData RHS )
		{			
			m_LoThreshold	= RHS.m_LoThreshold;
			m_HiThreshold	= RHS.m_HiThreshold;		
			m_Frequency		= RHS.m_Frequency;
			m_LoLevel		= RHS.m_LoLevel;		
			m_HiLevel		= RHS.m_HiLevel;
			m_Release		= RHS.m_Release;		
			m_Attack		= RHS.m_Attack;	
			m_Bypass		= RHS.m_Bypass;
			m_Q				= RHS.m_Q;
		}


		/// <summary>
		/// Follows Save's packed layout: five 4-byte floats, a 2-byte release, an 8-byte double
		/// attack and a 1-byte bypass, then Q, which starts 31 bytes after where Index began.
		/// </summary>
		public void Load( ref int Index, byte[] DataStream )
		{	
			m_LoThreshold	= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;
			m_HiThreshold	= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;			
			m_Frequency		= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;
			m_LoLevel		= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;			
			m_HiLevel		= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;
			m_Release		= BitConverter.ToInt16(DataStream, Index);
			Index			+= 2;
			m_Attack		= BitConverter.ToDouble(DataStream, Index);
			Index			+= 8;
			m_Bypass		= Convert.ToBoolean(DataStream[Index++]);
			m_Q				= BitConverter.ToSingle(DataStream, Index);
		}


		/// <summary>
		/// In this layout release and bypass each take a 4-byte slot, so Q begins 36 bytes in. The
		/// 8 attack bytes are read as an unsigned 64-bit integer, and that number's value becomes
		/// the double, so bytes holding 5 give 5.0.
		/// </summary>
		public void LoadCOMData( ref int Index, byte[] DataStream )
		{
			m_LoThreshold	= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;
			m_HiThreshold	= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;			
			m_Frequency		= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;
			m_LoLevel		= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;			
			m_HiLevel		= BitConverter.ToSingle(DataStream, Index);
			Index			+= 4;
			m_Release		= BitConverter.ToInt16(DataStream, Index);
			Index			+= 4;
			m_Attack		= BitConverter.ToUInt64(DataStream, Index);
			Index			+= 8;
			m_Bypass		= Convert.ToBoolean(DataStream[Index]);
			Index			+= 4;
			m_Q				= BitConverter.ToSingle(DataStream, Index);
		}


		// Save
		public void Save( ref int Index, byte[] DataStream )
		{			
			// Writes 35 bytes (4 per float, 2 for the short release, 8 for the double attack and 1
			// for the bool) and advances Index by that total.
			byte[] TmpData;

			TmpData		= BitConverter.GetBytes( m_LoThreshold );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_HiThreshold );
			TmpData.CopyTo( DataStream, Index );			
			Index		+= TmpData.Length;			
			TmpData		= BitConverter.GetBytes( m_Frequency );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_LoLevel );
			TmpData.CopyTo( DataStream, Index );			
			Index		+= TmpData.Length;			
			TmpData		= BitConverter.GetBytes( m_HiLevel );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_Release );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_Attack );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_Bypass );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_Q );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
		}
	}
}

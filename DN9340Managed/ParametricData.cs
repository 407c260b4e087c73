/*
 * Holds one parametric band's frequency, out flag, level and Q, and moves them between the struct
 * and byte arrays at a caller-held offset. Save and Load use a packed layout, and LoadCOMData uses
 * a wider one.
 */
using System;

namespace DN9340Managed
{
	[Serializable]
	public struct ParametricData
	{
		public float m_Frequency;
		public bool	 m_Out;
		public float m_Level;
		public float m_Q;
		

		public ParametricData( ParametricData RHS )
		{			
			m_Frequency	= RHS.m_Frequency;
			m_Out		= RHS.m_Out;
			m_Level		= RHS.m_Level;
			m_Q			= RHS.m_Q;
		}


		/// <summary>
		/// Reads Save's packed layout: frequency at 0, the out byte at 4, level at 5 and Q at 9.
		/// </summary>
		public void Load( ref int Index, byte[] DataStream )
		{
			m_Frequency	= BitConverter.ToSingle(DataStream, Index);
			Index+=4;
			m_Out		= BitConverter.ToBoolean(DataStream, Index++);
			m_Level		= BitConverter.ToSingle(DataStream, Index);
			Index+=4;
			m_Q			= BitConverter.ToSingle(DataStream, Index);
		}


		/// <summary>
		/// The out flag takes a 4-byte slot here, which puts level at 8 and Q at 12.
		/// </summary>
		public void LoadCOMData( ref int Index, byte[] DataStream )
		{
			m_Frequency	= BitConverter.ToSingle(DataStream, Index);
			Index+=4;
			m_Out		= BitConverter.ToBoolean(DataStream, Index);
			Index+=4;
			m_Level		= BitConverter.ToSingle(DataStream, Index);
			Index+=4;
			m_Q			= BitConverter.ToSingle(DataStream, Index);
		}


		// Save
		public void Save( ref int Index, byte[] DataStream )
		{
			// Writes 13 bytes, 4 per float and 1 for the bool.
			byte[] TmpData;

			TmpData		= BitConverter.GetBytes( m_Frequency );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_Out );
			TmpData.CopyTo( DataStream, Index );			
			Index		+= TmpData.Length;			
			TmpData		= BitConverter.GetBytes( m_Level );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
			TmpData		= BitConverter.GetBytes( m_Q );
			TmpData.CopyTo( DataStream, Index );
			Index		+= TmpData.Length;
		}
	}
}

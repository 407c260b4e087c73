/*
 * Holds a graphic EQ's bypass, per-band levels and active flags, type, Q, display choice and
 * auto-gain and auto-EQ settings, and transfers them to and from byte arrays at a caller-held
 * offset. The band loops in the copy constructor, Load, LoadCOMData and Save all run
 * COBRINORanges.MAX_GRAPHICS times, so both arrays must hold at least that many entries. Save and
 * Load share a packed layout; LoadCOMData reads one with wider slots.
 */
using System;

namespace DN9340Managed
{
	[Serializable]
	public struct GraphicData
	{		
		public bool m_Bypass;		
		public float[] m_Level;		
		public bool[] m_Active;		
		public DN9340_GraphicEQ_Type m_Type;		
		public float m_Q;		
		public DN9340_GraphicEQ_Display m_Display;		
		public bool m_AutoGainActive;		
		public bool m_AutoEQActive;		
		public float m_AutoGainLevel;

		/// <summary>
		/// GraphicChannels sets both array lengths; because new arrays are zero-filled, levels
		/// start at 0 and every band starts inactive.
		/// </summary>
		public GraphicData( int GraphicChannels )
		{	
			m_Level = new float[GraphicChannels];
			m_Active = new bool[GraphicChannels];
			m_Type = DN9340_GraphicEQ_Type.DN360_Graphic;
			m_Q = (float)7.8;
			m_Display = DN9340_GraphicEQ_Display.Fader;
			m_AutoGainLevel = 0;
			m_AutoGainActive = false;
			m_AutoEQActive = false;
			m_Bypass = false;
		}


		/// <summary>
		/// Builds fresh arrays of MAX_GRAPHICS entries and copies values into them, so the copy and
		/// RHS share no band storage.
		/// </summary>
		public GraphicData( GraphicData RHS )
		{	
			m_Level = new float[COBRINORanges.MAX_GRAPHICS];
			m_Active = new bool[COBRINORanges.MAX_GRAPHICS];
			for(int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
			{
				m_Level[i] = RHS.m_Level[i];
			}
			for(int i = 0; i < COBRINORanges.MAX_GRAPHICS; i++)
			{
				m_Active[i] = RHS.m_Active[i];
			}
			m_Type				= RHS.m_Type;
			m_Q					= RHS.m_Q;
			m_Display			= RHS.m_Display;
			m_AutoGainLevel		= RHS.m_AutoGainLevel;
			m_AutoGainActive	= RHS.m_AutoGainActive;
			m_AutoEQActive		= RHS.m_AutoEQActive;
			m_Bypass			= RHS.m_Bypass;
		}


		/// <summary>
		/// With M standing for MAX_GRAPHICS, the packed layout is: bypass 1 byte, M levels of 4
		/// bytes, M active bytes, type 1, Q 4, display 1 and two auto flags of 1 each. That puts
		/// the auto-gain level at offset 9 + 5M. BitConverter.ToBoolean gives true for any nonzero
		/// byte.
		/// </summary>
		public void Load( ref int Index, byte[] DataStream )
		{	
			m_Bypass			= BitConverter.ToBoolean(DataStream, Index++);
			for(int x = 0; x < COBRINORanges.MAX_GRAPHICS; x++)
			{
				m_Level[x]		= BitConverter.ToSingle(DataStream, Index);
				Index			+= 4;
			}
			for(int x = 0; x < COBRINORanges.MAX_GRAPHICS; x++)
			{
				m_Active[x]		= BitConverter.ToBoolean(DataStream, Index++);
			}
			
			m_Type				= (DN9340_GraphicEQ_Type)DataStream[Index++];
			m_Q					= BitConverter.ToSingle(DataStream, Index);
			Index				+= 4;
			m_Display			= (DN9340_GraphicEQ_Display)DataStream[Index++];
			m_AutoGainActive	= BitConverter.ToBoolean(DataStream, Index++);
			m_AutoEQActive		= BitConverter.ToBoolean(DataStream, Index++);
			m_AutoGainLevel		= BitConverter.ToSingle(DataStream, Index);			
		}


		/// <summary>
		/// Here bypass takes 4 bytes and each active flag 2, with two more bytes after the flags.
		/// Type, Q and display take 4 each and each auto flag 2, so the auto-gain level begins 22 +
		/// 6M bytes in.
		/// </summary>
		public void LoadCOMData( ref int Index, byte[] DataStream )
		{	
			m_Bypass			= BitConverter.ToBoolean(DataStream, Index);
			Index				+= 4;
			for(int x = 0; x < COBRINORanges.MAX_GRAPHICS; x++)
			{
				m_Level[x]		= BitConverter.ToSingle(DataStream, Index);
				Index			+= 4;
			}
			for(int x = 0; x < COBRINORanges.MAX_GRAPHICS; x++)
			{
				m_Active[x]		= BitConverter.ToBoolean(DataStream, Index);
				Index			+= 2;
			}
			Index				+= 2;			
			m_Type				= (DN9340_GraphicEQ_Type)DataStream[Index];
			Index				+= 4;
			m_Q					= BitConverter.ToSingle(DataStream, Index);
			Index				+= 4;
			m_Display			= (DN9340_GraphicEQ_Display)DataStream[Index];
			Index				+= 4;
			m_AutoGainActive	= BitConverter.ToBoolean(DataStream, Index);
			Index				+= 2;
			m_AutoEQActive		= BitConverter.ToBoolean(DataStream, Index);
			Index				+= 2;
			m_AutoGainLevel		= BitConverter.ToSingle(DataStream, Index);	
		}
		

		public void Save( ref int Index, byte[] DataStream )
		{		
			// Writes 13 + 5M bytes in Load's order and advances Index past all of them.
			byte[] TmpData;

			TmpData				= BitConverter.GetBytes( m_Bypass );
			TmpData.CopyTo( DataStream, Index );
			Index				+= TmpData.Length;
			for(int x = 0; x < COBRINORanges.MAX_GRAPHICS; x++)
			{
				TmpData			= BitConverter.GetBytes( m_Level[x] );
				TmpData.CopyTo( DataStream, Index );
				Index			+= TmpData.Length;
			}
			for(int x = 0; x < COBRINORanges.MAX_GRAPHICS; x++)
			{
				TmpData			= BitConverter.GetBytes( m_Active[x] );
				TmpData.CopyTo( DataStream, Index );
				Index			+= TmpData.Length;
			}
			
			DataStream[Index++] = (byte)m_Type;
			TmpData				= BitConverter.GetBytes( m_Q );
			TmpData.CopyTo( DataStream, Index );
			Index				+= TmpData.Length;
			DataStream[Index++] = (byte)m_Display;
			TmpData				= BitConverter.GetBytes( m_AutoGainActive );
			TmpData.CopyTo( DataStream, Index );
			Index				+= TmpData.Length;
			TmpData				= BitConverter.GetBytes( m_AutoEQActive );
			TmpData.CopyTo( DataStream, Index );
			Index				+= TmpData.Length;
			TmpData				= BitConverter.GetBytes( m_AutoGainLevel );
			TmpData.CopyTo( DataStream, Index );
			Index				+= TmpData.Length;			
		}
	}
}

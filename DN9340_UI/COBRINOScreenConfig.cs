/*
 * Wraps DN9340NavBar objects as rows that expose the unit address, a channel letter, the short and
 * long names, and a tick flag. COBRINOChannelComparer orders those wrappers for IComparer-based
 * sorting.
 */
using System;
using System.Collections;
using DN9340Managed;
using KTMidas;

namespace DN9340_UI
{
	/// <summary>
	/// Summary description for COBRINOScreenConfig.
	/// </summary>
	public class COBRINOChannelComparer: IComparer
	{
		public COBRINOChannelComparer()
		{
		}

		#region IComparer Members

		/// <summary>
		/// Orders channels by unit address, then by channel number. Unit 2 channel 5 sorts before
		/// unit 3 channel 1 (-1). Operands that are not COBRINOMonoChannel give 0.
		/// </summary>
		public int Compare(object x, object y)
		{
			int Retval = 0;

			COBRINOMonoChannel pLeftSource = null;
			COBRINOMonoChannel pRightSource = null;

			// determine we are comparing navbars
			if ((x is COBRINOMonoChannel) && (y is COBRINOMonoChannel))
			{
				pLeftSource = (COBRINOMonoChannel)x;
				pRightSource = (COBRINOMonoChannel)y;

				if (pLeftSource.NavBar.UnitAddress == pRightSource.NavBar.UnitAddress)
				{
					if (pLeftSource.NavBar.ChannelNumber < pRightSource.NavBar.ChannelNumber)
						Retval = -1;
					else if (pLeftSource.NavBar.ChannelNumber > pRightSource.NavBar.ChannelNumber)
						Retval = 1;
				}
				else if (pLeftSource.NavBar.UnitAddress > pRightSource.NavBar.UnitAddress)
					Retval = 1;
				else
					Retval = -1;
			}

			pLeftSource = null;
			pRightSource = null;

			return Retval;
		}

		#endregion
	}

	public class COBRINOMonoChannel: IDisposable
	{
		DN9340NavBar m_myNavBar = null;
		/// <summary>
		/// The tick state, which changes only through Ticked and ToggleTicked.
		/// </summary>
		bool m_bCopyMe=false;

		public COBRINOMonoChannel(DN9340NavBar Nav)
		{
			m_myNavBar = Nav;
		}

		public DN9340NavBar NavBar
		{
			get{return m_myNavBar;}
		}

		public string Address
		{
			get{return m_myNavBar.UnitAddress.ToString();}
		}

		public string Channel
		{
			get
			{
				// A TargetChannel number of 1 gives "A", and every other number, zero included,
				// gives "B".
				string Retval = "A";
				if (m_myNavBar.TargetChannel.Number != 1)
					Retval = "B";
				return Retval;
			}
		}

		public string ShortName
		{
			get{return m_myNavBar.TargetChannel.ShortName;}
		}
		public string LongName
		{
			get{return m_myNavBar.TargetChannel.LongName;}
		}
		public bool Ticked
		{
			get{return m_bCopyMe;}
			set{m_bCopyMe=value;}
		}
		public void ToggleTicked()
		{
			m_bCopyMe=!m_bCopyMe;
		}


		#region IDisposable Members

		public void Dispose()
		{
			// Only the NavBar reference is dropped; the NavBar itself is not disposed here.
			m_myNavBar=null;
		}

		#endregion
	}
}

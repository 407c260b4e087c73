using PelneVio;
using KTMidas;

namespace DN9340Managed
{
	#region Constants

	/// <summary>
	/// Values which specify messages sent to and from the DSI.
	/// </summary>
	/// 
	public class DN9340MessageConstant
	{

		/// <summary>
		/// Marks the absence of an item, since valid numbers are never negative.
		/// </summary>
		public const short  NULL_ITEM					= -1;

	}    
	#endregion Constants
}

namespace PelneVio
{
	/// <summary>
	/// Base of the protocol objects. The protocol itself lives in CPelneVio.
	/// </summary>
	public abstract class CPelneVioBase
	{
	}
}

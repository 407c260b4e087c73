/*
 * Empty abstract base class; its protected constructor allows only subclasses.
 */
namespace DN9340_UI
{
	public abstract class DN9340Consts
	{
		protected DN9340Consts()
		{
		}
	}
}

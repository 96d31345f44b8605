/*
 * Lets an object raise an Open event that passes the object itself, alongside an OnOpen callback.
 */
namespace LorleMex
{
    public delegate void ICsOpenableHandler(ICsOpenable openable);

	public interface ICsOpenable
	{
        event ICsOpenableHandler Open;

        void OnOpen();
	}
}

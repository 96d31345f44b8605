/*
 * Abstract base for the public-field data holders in this namespace.
 */
namespace LorleMex
{
    public abstract class CsData
    {
        protected CsData()
        {

        }
	}
}

/*
 * Holds the two modes, DEBUG and PROD, of this namespace.
 */
namespace BrasaBex
{
	public enum Mode
	{
		DEBUG,
		PROD
	}
}

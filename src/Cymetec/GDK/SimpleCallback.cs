/*
 * Callback with no arguments and no result, the type of IJSONChannel's OnUpdate event.
 */
namespace Cymetec.GDK
{
	public delegate void SimpleCallback ();
}

/*
 * Callback taking one string, the type of IJSONChannel's OnMessageReceived event.
 */
namespace Cymetec.GDK
{
	public delegate void CompleteMessageCallback (string s);
}

/*
 * Declares a string channel with three send methods and events for update, pause state and each
 * received string.
 */
namespace Cymetec.GDK
{
	public delegate void BoolCallback (bool pauseStatus);
	
public interface IJSONChannel
{
	void SendErrorString(string s);
	void SendScriptString(string s);
	void PassString(string s);
	
	event SimpleCallback OnUpdate;
	event BoolCallback OnOnApplicationPause;
	event CompleteMessageCallback OnMessageReceived;
}
}

/*
 * Handler for one bridge message and its Hashtable payload, the value type in IManager's router.
 */
using System.Collections;

namespace Cymetec.GDK
{
    public delegate void MessageHandler (BridgeMessage bridgeMessage, Hashtable eventDict);
}

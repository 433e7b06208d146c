/*
 * Managers register with, and later detach from, one shared router that maps bridge messages to
 * handlers.
 */
using System.Collections.Generic;

namespace Cymetec.GDK
{
    public interface IManager
    {
        void Initialize( Dictionary<BridgeMessage, MessageHandler> messageRouter );
        void Shutdown( Dictionary<BridgeMessage, MessageHandler> messageRouter );
    }
}

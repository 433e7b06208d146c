/*
 * Exposes one static, shared list of strings, initialized with the single entry "DONE".
 */
using System.Collections.Generic;

namespace Cymetec.GDK
{
    public class Channels
    {
        /// <summary>
        /// "DONE" equals AndroidChannel's COMPLETION_TOKEN, the piece that ends a buffered message.
        /// </summary>
        public static readonly List<string> Ignore = new List<string>
        {
            "DONE"
        };
    }
}

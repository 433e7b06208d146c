/*
 * Declares an empty Harness class whose constructor does nothing.
 */
using UnityEngine;
using Cymetec.GDK;
using Cymetec.GDK.Extensions;
using Cymetec.ShipDestroyer;

namespace Cymetec.GDK 
{
    public class Harness
    {
        public Harness()
        {
            
        }
    }
}

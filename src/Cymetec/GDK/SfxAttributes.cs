/*
 * Two marker attributes with no data, usable only on methods and properties, that tag members as
 * having side effects or as changing state.
 */
using System;

namespace Cymetec.GDK
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class HasSideEffects : Attribute
    {
        public HasSideEffects()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class ChangesState : Attribute
    {
        public ChangesState()
        {
        }
    }
}

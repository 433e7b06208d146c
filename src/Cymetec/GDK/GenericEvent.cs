namespace Cymetec.GDK
{
    /// <summary>
    /// Base of the typed objects that a core message's event dictionary is coerced into.
    /// </summary>
    public class GenericEvent
    {
    }
}

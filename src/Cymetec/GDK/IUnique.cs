namespace Cymetec.GDK
{
    /// <summary>
    /// Anything exposing an identifier of type T through a read-only Id.
    /// </summary>
    public interface IUnique<T>
    {
        T Id { get; }
    }
}

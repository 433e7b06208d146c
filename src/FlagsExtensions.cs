/// <summary>
/// Tests, sets and clears enum flag bits by unboxing values as int, so T must be an int-backed
/// type; IsSet is true when any bit matches, so flags 6 and flag 12 share 4.
/// </summary>
public static class FlagsExtensions
{
    public static bool IsSet<T>(this T flags, T flag) where T : struct
    {
        int flagsValue = (int)(object)flags;
        int flagValue = (int)(object)flag;

        return (flagsValue & flagValue) != 0;
    }

    public static void Set<T>(ref T flags, T flag) where T : struct
    {
        int flagsValue = (int)(object)flags;
        int flagValue = (int)(object)flag;

        flags = (T)(object)(flagsValue | flagValue);
    }

    public static void Unset<T>(ref T flags, T flag) where T : struct
    {
        int flagsValue = (int)(object)flags;
        int flagValue = (int)(object)flag;

        flags = (T)(object)(flagsValue & (~flagValue));
    }
}

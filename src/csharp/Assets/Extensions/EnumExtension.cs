using System;

/// <summary>
/// Extension that works on any enum type by comparing the raw bit values.
/// </summary>
public static class EnumExtension
{
    public static bool HasFlag(this Enum value, Enum compareValue)
    {
        // A null source counts as not having the flag instead of throwing.
        if (value == null)
        {
            return false;
        }

        if (compareValue == null)
        {
            throw new ArgumentNullException("value");
        }

        // Not as good as the .NET 4 version of this function, but should be good enough
        if (value.GetType() != compareValue.GetType())
        {
            throw new ArgumentException(string.Format(
                "Enum type mismatch. The source enum is of type '{0}' compared to type '{1}'.", value.GetType(),
                compareValue.GetType()));
        }

        // Both values are widened to ulong so any underlying enum size works; a zero compareValue
        // always returns true.
        ulong flag = Convert.ToUInt64(compareValue);

        return ((Convert.ToUInt64(value) & flag) == flag);
    }
}

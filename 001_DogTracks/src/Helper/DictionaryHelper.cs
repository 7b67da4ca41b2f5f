/*
 * Extension overloads read typed values from string-keyed object dictionaries and return false
 * with a default when the key is missing. The generic version casts the stored object, while the
 * bool, long? and int? versions parse its string form, so stored text such as "true" or "42" still
 * converts. C# prefers these non-generic overloads over the generic one when the out variable has
 * a matching type.
 */
namespace DogTracks.Helper;

public static class DictionaryHelper
{
    public static bool TryGetValue<T>(
        this IDictionary<string, object> dictionary,
        string key,
        out T value)
    {
        if (dictionary.TryGetValue(key, out var result))
        {
            // Unboxing needs the exact stored type, so a boxed int read as long throws
            // InvalidCastException.
            value = (T)result;
            return true;
        }
        value = default(T);
        return false;
    }

    public static bool TryGetValue(
        this IDictionary<string, object> dictionary,
        string key,
        out bool value)
    {
        if (dictionary.TryGetValue(key, out var result))
        {
            // Text other than true or false, in any letter case, returns false with value false.
            return bool.TryParse(result.ToString(), out value);
        }

        value = false;
        return false;
    }

    public static bool TryGetValue(
        this IDictionary<string, object> dictionary,
        string key,
        out long? value)
    {
        // A present key whose text doesn't parse as a long also yields false and null.
        if (dictionary.TryGetValue(key, out var result)
            && long.TryParse(result.ToString(), out var outResult))
        {
            value = outResult;
            return true;
        }

        value = null;
        return false;
    }

    public static bool TryGetValue(
        this IDictionary<string, object> dictionary,
        string key,
        out int? value)
    {
        if (dictionary.TryGetValue(key, out var result)
            && int.TryParse(result.ToString(), out var outResult))
        {
            value = outResult;
            return true;
        }

        value = null;
        return false;
    }
}

/*
 * Holds named values in static, per-type dictionaries shared by all callers for as long as the
 * application domain lives. Each type has its own key space, so one key can hold an int and a
 * string at once. Getters return the type's default for a missing key, and Unset on a missing key
 * does nothing.
 */
using System.Collections.Generic;

public class DataTransfer
{
    private static Dictionary<string, bool> boolValues = new Dictionary<string, bool>();
    private static Dictionary<string, int> intValues = new Dictionary<string, int>();
    private static Dictionary<string, string> stringValues = new Dictionary<string, string>();
    private static Dictionary<string, float> floatValues = new Dictionary<string, float>();
    private static Dictionary<string, object> objectValues = new Dictionary<string, object>();

    public static void Set(string key, bool value)
    {
        // Removing first lets Set overwrite, since Dictionary.Add throws on an existing key; a
        // null key throws ArgumentNullException.
        if(boolValues.ContainsKey(key))
            boolValues.Remove(key);
        boolValues.Add(key, value);
    }

    public static void Set(string key, int value)
    {
        if (intValues.ContainsKey(key))
            intValues.Remove(key);
        intValues.Add(key, value);
    }

    public static void Set(string key, string value)
    {
        if (stringValues.ContainsKey(key))
            stringValues.Remove(key);
        stringValues.Add(key, value);
    }

    public static void Set(string key, float value)
    {
        if (floatValues.ContainsKey(key))
            floatValues.Remove(key);
        floatValues.Add(key, value);
    }

    /// <summary>
    /// A double argument binds here, since double has no implicit conversion to float, so it must
    /// be read back with GetObject.
    /// </summary>
    public static void Set(string key, object value)
    {
        if (objectValues.ContainsKey(key))
            objectValues.Remove(key);
        objectValues.Add(key, value);
    }

    public static float GetFloat(string key)
    {
        // A missing key leaves 0, indistinguishable from a stored 0; ExistsFloat tells them apart.
        float value = 0f;
        floatValues.TryGetValue(key, out value);
        return value;
    }

    public static bool GetBool(string key)
    {
        bool value = false;
        boolValues.TryGetValue(key, out value);
        return value;
    }

    public static int GetInt(string key)
    {
        int value = 0;
        intValues.TryGetValue(key, out value);
        return value;
    }

    public static string GetString(string key)
    {
        // Returns null both for a missing key and for a stored null.
        string value = null;
        stringValues.TryGetValue(key, out value);
        return value;
    }

    public static object GetObject(string key)
    {
        object value = null;
        objectValues.TryGetValue(key, out value);
        return value;
    }

    public static bool ExistsFloat(string key)
    {
        return floatValues.ContainsKey(key);
    }

    public static bool ExistsBool(string key)
    {
        return boolValues.ContainsKey(key);
    }

    public static bool ExistsInt(string key)
    {
        return intValues.ContainsKey(key);
    }

    public static bool ExistsString(string key)
    {
        return stringValues.ContainsKey(key);
    }

    public static bool ExistsObject(string key)
    {
        return objectValues.ContainsKey(key);
    }

    /// <summary>
    /// Removing an absent key is a no-op.
    /// </summary>
    public static void UnsetFloat(string key)
    {
        floatValues.Remove(key);
    }

    public static void UnsetBool(string key)
    {
        boolValues.Remove(key);
    }

    public static void UnsetInt(string key)
    {
        intValues.Remove(key);
    }

    public static void UnsetString(string key)
    {
        stringValues.Remove(key);
    }

    public static void UnsetObject(string key)
    {
        objectValues.Remove(key);
    }
}

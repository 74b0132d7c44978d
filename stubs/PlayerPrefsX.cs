// Stand-in for PlayerPrefsX, a community script that stores arrays in PlayerPrefs (no registry
// serves it): the bool array calls only, stored as a comma-separated string.
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>An empty array when the key is missing.</summary>
    public static bool[] GetBoolArray(string key)
    {
        string saved = PlayerPrefs.GetString(key);
        return saved.Length == 0 ? new bool[0] : saved.Split(',').Select(v => v == "1").ToArray();
    }

    public static bool SetBoolArray(string key, bool[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values.Select(v => v ? "1" : "0")));
        return true;
    }
}

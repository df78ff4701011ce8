/// <summary>
/// Typed key-value store kept on disk.
/// </summary>
public interface DB
{
    /// <summary>
    /// Every setter takes an optional flush flag, false unless given.
    /// </summary>
    bool HasKey(string key);
    void SetFloat(string key, float val, bool flush = false);
    void SetLong(string key, long val, bool flush = false);
    void SetInt(string key, int val, bool flush = false);
    void SetString(string key, string val, bool flush = false);
    void SetBool(string key, bool val, bool flush = false);
    /// <summary>
    /// Each getter takes a default, def, as its second argument.
    /// </summary>
    float GetFloat(string key, float def);
    long GetLong(string key, long def);
    int GetInt(string key, int def);
    string GetString(string key, string def);
    bool GetBool(string key, bool def);
    void Remove(string key);
    void Flush();
}

using System;

public static class Util
{
    /// <summary>
    /// Unix time in seconds.
    /// </summary>
    public static long GetTime()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}

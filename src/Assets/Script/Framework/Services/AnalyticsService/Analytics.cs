/*
 * Receives game events by type name, with string key-value parameters.
 */
using System.Collections.Generic;

public interface Analytics
{
    void TrackEvent(string eventType, Dictionary<string, string> parameters);
}

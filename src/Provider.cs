/// <summary>
/// A service that Configurator creates, starts and hands to Locator.
/// </summary>
public interface Provider
{
    void Start();
    void Destroy();
}

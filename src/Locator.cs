/// <summary>
/// Holds the services that Configurator hands in, for the rest of the game to reach.
/// </summary>
public static class Locator
{
    /// <summary>
    /// One slot per service interface; a later Provide replaces the earlier service.
    /// </summary>
    private static DB _db;
    private static User _user;
    private static Analytics _analytics;
    private static ResourceCache _resourceCache;

    public static void Provide(DB db)
    {
        _db = db;
    }

    public static void Provide(User user)
    {
        _user = user;
    }

    public static void Provide(Analytics analytics)
    {
        _analytics = analytics;
    }

    public static void Provide(ResourceCache resourceCache)
    {
        _resourceCache = resourceCache;
    }

    /// <summary>
    /// Each getter returns null until its service has been provided.
    /// </summary>
    public static DB GetDB()
    {
        return _db;
    }

    public static User GetUser()
    {
        return _user;
    }

    public static Analytics GetAnalytics()
    {
        return _analytics;
    }

    public static ResourceCache GetResourceCache()
    {
        return _resourceCache;
    }
}

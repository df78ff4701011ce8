using Assets.Script.Framework.Services.AnalyticsService;
using Assets.Script.Framework.Services.Persistence;
using Assets.Script.Framework.Services.UserService;
using ResourceCaches;

/// <summary>
/// Creates and starts the services once per run, each handed to Locator before it starts, since
/// the user service reads the DB and the analytics service reads the user.
/// </summary>
public static class Configurator
{
    private static bool _loaded;

    public static void LoadConfiguration()
    {
        if (_loaded)
        {
            return;
        }
        _loaded = true;

        PersistenceProvider db = new PersistenceProvider();
        Locator.Provide(db);
        db.Start();

        UserProvider user = new UserProvider();
        Locator.Provide(user);
        user.Start();

        AnalyticsProvider analytics = new AnalyticsProvider();
        Locator.Provide(analytics);
        analytics.Start();

        CacheImpl cache = new CacheImpl();
        Locator.Provide(cache);
        cache.Start();

        new FacebookManager().Start();
    }
}

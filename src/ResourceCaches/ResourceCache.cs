/// <summary>
/// One generic lookup: a resource path in, a UnityEngine.Object of type T out.
/// </summary>
public interface ResourceCache
{
    T GetResource<T>(string resourcePath) where T : UnityEngine.Object;
}

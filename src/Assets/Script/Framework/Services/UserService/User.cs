/// <summary>
/// Gives the user's ID and IDFA as strings.
/// </summary>
public interface User
{
    string GetUserID();
    string GetIDFA();
}

/// <summary>
/// Kinds of hexagon. Values below Obstacle are the colours a path can follow, Enemy1 to Enemy4 are
/// the enemies, and White is the character. Prefabs and sprites are indexed by this value.
/// </summary>
public enum HexagonType
{
    Red,
    Yellow,
    Blue,
    Obstacle,
    Enemy1,
    Enemy2,
    Enemy3,
    Enemy4,
    White
}

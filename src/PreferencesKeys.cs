/// <summary>
/// Keys of the values kept in PlayerPrefs; the name of each value is the key.
/// </summary>
public enum PreferencesKeys
{
    TUTORIAL,
    HIGHSCORE,
    COIN_COUNT,
    MELEE_ATTACK_BONUS,
    RANGE_ATTACK_BONUS,
    HEAL_BONUS,
    LAST_GAME_COINS_COLLECTED,
    LAST_GAME_DISTANCE_MOVED,
    LAST_GAME_ENEMIES_KILLED,
    LAST_GAME_SCORE
}

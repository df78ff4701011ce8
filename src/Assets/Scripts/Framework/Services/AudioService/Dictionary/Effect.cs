namespace Assets.Scripts.Framework.Services.AudioService.Dictionary
{
    /// <summary>
    /// One value for each clip field of AudioDict, under the same name.
    /// </summary>
    public enum Effect
    {
        ARROW_HIT,
        ARROW_SHOOT,
        ENEMY_DEAD,
        ENEMY_MELEE_ATTACK,
        GAME_MUSIC,
        GAME_OVER,
        HEALING_SOUND,
        LOBBY_MUSIC,
        LOOT_ADDED,
        LOOTS_DROP,
        OPEN_CHEST,
        SWORD_HIT,
        SWORD_SWING,
        TAP_ON_LOOT,
        UI_CLICK,
        WALKING_SOUND
    }
}

/*
 * Plays, stops and queries sound effects by Effect value, optionally looping.
 */
using Assets.Scripts.Framework.Services.AudioService.Dictionary;

public interface Audio
{
    void PlayEffect(Effect effect, bool isLoop = false);
    void CancelEffect(Effect effect);
    void CancelAllEffects();
    bool IsPlaying(Effect effect);
}

/*
 * Maps each Effect value to an AudioClip held on a prefab loaded from Resources. The clip fields
 * are public so they can be assigned on that prefab. GetEffectClip picks the field for the
 * requested effect. GetInstance creates the prefab the first time any clip is asked for and keeps
 * it in a static field afterwards. A new Effect value needs both a field here and a case in the
 * switch, or it reaches the default branch.
 */
using UnityEngine;

namespace Assets.Scripts.Framework.Services.AudioService.Dictionary
{
    internal class AudioDict : MonoBehaviour
    {
        public AudioClip ARROW_HIT;
        public AudioClip ARROW_SHOOT;
        public AudioClip ENEMY_DEAD;
        public AudioClip ENEMY_MELEE_ATTACK;
        public AudioClip GAME_MUSIC;
        public AudioClip GAME_OVER;
        public AudioClip HEALING_SOUND;
        public AudioClip LOBBY_MUSIC;
        public AudioClip LOOT_ADDED;
        public AudioClip LOOTS_DROP;
        public AudioClip OPEN_CHEST;
        public AudioClip SWORD_HIT;
        public AudioClip SWORD_SWING;
        public AudioClip TAP_ON_LOOT;
        public AudioClip UI_CLICK;
        public AudioClip WALKING_SOUND;

        private static AudioDict instance;

        public static AudioClip GetEffectClip(Effect effect) {
            switch (effect) {
                case Effect.ARROW_HIT:
                    return GetInstance().ARROW_HIT;
                case Effect.ARROW_SHOOT:
                    return GetInstance().ARROW_SHOOT;
                case Effect.ENEMY_DEAD:
                    return GetInstance().ENEMY_DEAD;
                case Effect.ENEMY_MELEE_ATTACK:
                    return GetInstance().ENEMY_MELEE_ATTACK;
                case Effect.GAME_MUSIC:
                    return GetInstance().GAME_MUSIC;
                case Effect.GAME_OVER:
                    return GetInstance().GAME_OVER;
                case Effect.HEALING_SOUND:
                    return GetInstance().HEALING_SOUND;
                case Effect.LOBBY_MUSIC:
                    return GetInstance().LOBBY_MUSIC;
                case Effect.LOOT_ADDED:
                    return GetInstance().LOOT_ADDED;
                case Effect.LOOTS_DROP:
                    return GetInstance().LOOTS_DROP;
                case Effect.OPEN_CHEST:
                    return GetInstance().OPEN_CHEST;
                case Effect.SWORD_HIT:
                    return GetInstance().SWORD_HIT;
                case Effect.SWORD_SWING:
                    return GetInstance().SWORD_SWING;
                case Effect.TAP_ON_LOOT:
                    return GetInstance().TAP_ON_LOOT;
                case Effect.UI_CLICK:
                    return GetInstance().UI_CLICK;
                case Effect.WALKING_SOUND:
                    return GetInstance().WALKING_SOUND;
                default:
                    // Unmatched effects log an error and return null, so callers get no clip
                    // rather than an exception.
                    Debug.LogError("Effect not matched with a clip.");
                    return null;
            }
        }

        private static AudioDict GetInstance() {
            if (instance != null)
                return instance;
            // Instantiates the loaded prefab at the origin; the component is read from this scene
            // copy, not from the asset.
            GameObject dict = Instantiate(Resources.Load("Services/Audio/AudioDict"), Vector3.zero, Quaternion.identity) as GameObject;
            // Keeps the dictionary object alive across scene loads, so the cached instance
            // survives when a new scene replaces the current one.
            DontDestroyOnLoad(dict);
            dict.name = "AudioDictionary";
            instance = dict.GetComponent<AudioDict>();
            return instance;
        }
    }
}

/*
 * Gives each Effect its own AudioSource on one object that survives scene loads, created the first
 * time that effect plays. Playing an effect again reuses its source, so the sound restarts instead
 * of overlapping. Cancelling one effect stops only its own source.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets.Scripts.Framework.Services.AudioService.Dictionary;

namespace Assets.Scripts.Framework.Services.AudioService.SFX
{
    /// <summary>
    /// Plays each effect on an AudioSource of its own, on an object kept across scene loads, so one
    /// effect can be stopped without touching the others.
    /// </summary>
    internal class EffectController
    {
        private readonly GameObject _holder;
        private readonly Dictionary<Effect, AudioSource> _sources = new Dictionary<Effect, AudioSource>();

        public EffectController()
        {
            _holder = new GameObject("EffectController");
            Object.DontDestroyOnLoad(_holder);
        }

        /// <summary>
        /// An effect without a clip plays nothing.
        /// </summary>
        public void PlayEffect(Effect effect, bool loop)
        {
            AudioClip clip = AudioDict.GetEffectClip(effect);
            if (clip == null)
            {
                return;
            }

            AudioSource source;
            // Created lazily and kept, so IsPlaying and CancelEffect only find effects that have
            // played at least once.
            if (!_sources.TryGetValue(effect, out source))
            {
                source = _holder.AddComponent<AudioSource>();
                _sources.Add(effect, source);
            }
            source.clip = clip;
            source.loop = loop;
            source.Play();
        }

        public void CancelEffect(Effect effect)
        {
            AudioSource source;
            if (_sources.TryGetValue(effect, out source))
            {
                source.Stop();
            }
        }

        /// <summary>
        /// Stops every source but keeps them for reuse.
        /// </summary>
        public void RemoveAllEffects()
        {
            foreach (AudioSource source in _sources.Values)
            {
                source.Stop();
            }
        }

        public bool IsPlaying(Effect effect)
        {
            AudioSource source;
            return _sources.TryGetValue(effect, out source) && source.isPlaying;
        }

        /// <summary>
        /// Stops all sounds, forgets the sources and destroys the holder; the controller is not
        /// meant to be used after this.
        /// </summary>
        public void Destroy()
        {
            RemoveAllEffects();
            _sources.Clear();
            Object.Destroy(_holder);
        }
    }
}

/*
 * Plays and cancels sound effects by passing each request to an EffectController that Start
 * creates, so any call made before Start finds no controller. The static Instance property creates
 * one shared provider on first use and starts it at once. Providers made with the constructor are
 * separate objects and need their own Start.
 */
using UnityEngine;

using Assets.Scripts.Framework.Services.AudioService.Dictionary;
using Assets.Scripts.Framework.Services.AudioService.SFX;

namespace Assets.Scripts.Framework.Services.AudioService
{
	internal class AudioProvider : Provider, Audio
	{
		private static AudioProvider _singleton;
		private EffectController sfx;
		
		public AudioProvider ()
		{
		}
		
		public void Awake() {
				
		}

		public void Start()
		{
			sfx = new EffectController();
			Debug.Log("SOUND: ON");
		}

		public void Destroy()
		{
			sfx.Destroy ();
		}

        public void PlayEffect(Effect effect, bool isLoop = false) {
            sfx.PlayEffect(effect, isLoop);
        }

        public static AudioProvider Instance {
            get {
                if (_singleton == null) {
                    _singleton = new AudioProvider ();
                    _singleton.Start();
                }
                return _singleton;
            }
        }

        public void CancelEffect(Effect effect) {
            sfx.CancelEffect(effect);
        }


        public void CancelAllEffects() {
            sfx.RemoveAllEffects();
        }


        public bool IsPlaying(Effect effect) {
            return sfx.IsPlaying(effect);
        }
	}
}

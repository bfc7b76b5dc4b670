/*
 * Plays a SoundData entry by its type, either at once or after a DOTween delayed call, through
 * HCommon.Audio.PlaySFX. It then sets the returned source's pitch from the entry's pitch sequence.
 */
using System.Collections.Generic;
using DG.Tweening;
using H.Common;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Sound {
    public class SoundPlayer : MonoBehaviour {
        [SerializeField] private List<SoundData> sounds;
        /// <summary>
        /// Takes a position in the sounds list, not a SoundTypeEnum value.
        /// </summary>
        public SoundData GetSound(int index) {
            return sounds[index];
        }

        public void PlaySound(SoundData.SoundTypeEnum type, bool resetPitch = false, float delay = 0)
        {
            if (delay > 0)
            {
                DOVirtual.DelayedCall(delay, () =>
                {
                    TryPlaySound(type, resetPitch);
                });
            }
            else
            {
                TryPlaySound(type, resetPitch);
            }
        }

        private void TryPlaySound(SoundData.SoundTypeEnum type, bool resetPitch = false)
        {
            // Find returns the first entry with the type, so any later duplicates are never used,
            // and a type with no entry plays nothing.
            var soundData = sounds.Find(x => x.Type == type);
            if (soundData != null)
            {
                if (resetPitch)
                {
                    soundData.ResetPitch();
                }

                var source = HCommon.Audio.PlaySFX(soundData.GetNextClip(), soundData.Volume);
                source.pitch = soundData.GetNextPitch();
            }
        }
    }
}

/*
 * Holds one configurable sound effect: an enum type used as the lookup key, plus a set of clips
 * and a set of pitches, each with its own order. GetNextClip and GetNextPitch each advance a
 * private cursor on every call, so successive plays step through the arrays. ResetPitch rewinds
 * only the pitch cursor.
 */
using System;
using System.ComponentModel;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BravoVio.StackEyes.Gameplay.Sound {
    [Serializable]
    public class SoundData {
        /// <summary>
        /// Values are grouped in blocks of ten. Unity stores enum fields by their integer value, so
        /// changing a number would remap the type already set on existing entries, while new
        /// members can go into the gap of their block.
        /// </summary>
        public enum SoundTypeEnum {
            SimpleJump,
            ExtraJump,

            SimpleFall = 10,
            StrongFall,
            SoftFall,
            SoftFly,

            SimpleLanding = 20,
            StrongLanding,
            SoftLanding,

            CorrectStackUp = 30,
            PerfectStackUp,
            ExtraStackUp,
            WrongStackUp,

            ObstacleHit = 40,
            FragileHit,
            SpikyHit,
            BallHit,

            DeadPlayerCollision = 50,
            GroundCollision,

            CollectCoin = 60,
            IncreaseScore,
            ReachHighscore,

            PerfectFirework = 70,
            ExtraFirework,
            HighscoreFirework
        }

        private enum PlayOrderEnum {
            Ordered,
            Random
        }

        private enum PitchOrderEnum {
            Ascending,
            Descending,
            Random
        }

        [SerializeField] private SoundTypeEnum type;
        [SerializeField] private PlayOrderEnum playOrder;
        [SerializeField] private AudioClip[] clips;
        [SerializeField] private PitchOrderEnum pitchOrder;
        [SerializeField] private float[] pitches;
        [SerializeField] private float volume = 0.5f;

        /// <summary>
        /// Runtime cursors into clips and pitches. A value of -1 means nothing has been picked yet,
        /// so the first ordered pick lands on index 0.
        /// </summary>
        private int currentClip = -1;
        private int currentPitch = -1;

        public SoundTypeEnum Type => type;
        public float Volume => volume;

        public float[] Pitches {
            get => pitches;
            set => pitches = value;
        }

        public AudioClip GetNextClip() {
            switch (playOrder) {
                case PlayOrderEnum.Ordered:
                    return GetNextOrderedClip();
                case PlayOrderEnum.Random:
                    return GetNextRandomClip();
                default:
                    // Only reached if playOrder holds an integer outside the declared members.
                    throw new InvalidEnumArgumentException();
            }
        }

        private AudioClip GetNextOrderedClip() {
            // An empty array returns null rather than indexing. The modulo wraps the cursor, so
            // with 3 clips it goes 0, 1, 2, 0.
            if (clips.Length > 0) {
                currentClip++;
                currentClip %= clips.Length;
                return clips[currentClip];
            }
            return null;
        }

        private AudioClip GetNextRandomClip() {
            if (clips.Length > 0) {
                // The integer overload of Random.Range excludes its maximum, so the step runs from
                // 1 to Length - 1 before wrapping. With 4 clips it moves 1, 2 or 3 places.
                currentClip += Random.Range(1, clips.Length);
                currentClip %= clips.Length;
                return clips[currentClip];
            }
            return null;
        }

        public float GetNextPitch() {
            switch (pitchOrder) {
                case PitchOrderEnum.Ascending:
                    return GetNextAscendingPitch();
                case PitchOrderEnum.Descending:
                    return GetNextDescendingPitch();
                case PitchOrderEnum.Random:
                    return GetNextRandomPitch();
                default:
                    throw new InvalidEnumArgumentException();
            }
        }

        private float GetNextAscendingPitch() {
            if (pitches.Length > 0) {
                currentPitch++;
                currentPitch %= pitches.Length;
                return pitches[currentPitch];
            }
            // With no pitches configured, the normal pitch 1.0 is used.
            return 1.0f;
        }

        /// <summary>
        /// Starting from -1, the first decrement goes below zero and wraps to the last index, so
        /// with 4 pitches the order is 3, 2, 1, 0, 3.
        /// </summary>
        private float GetNextDescendingPitch() {
            if (pitches.Length > 0) {
                currentPitch--;
                if (currentPitch < 0) {
                    currentPitch = pitches.Length - 1;
                }
                return pitches[currentPitch];
            }
            return 1.0f;
        }

        private float GetNextRandomPitch() {
            if (pitches.Length > 0) {
                // Uses the same stepping as GetNextRandomClip, so with two or more pitches the
                // same pitch never plays twice in a row. From the reset value -1, the first pick
                // with 4 pitches is index 0, 1 or 2.
                currentPitch += Random.Range(1, pitches.Length);
                currentPitch %= pitches.Length;
                return pitches[currentPitch];
            }
            return 1.0f;
        }

        public void ResetPitch() {
            currentPitch = -1;
        }
    }
}

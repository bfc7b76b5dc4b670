/*
 * Turns gameplay events into sound effects. OnEnable subscribes a handler to each event of the
 * jump, player, gameplay, score, ground-collision and three fireworks components, and OnDisable
 * removes the same handlers, so sounds are only triggered while this component is enabled. Most
 * handlers pass one fixed SoundData.SoundTypeEnum value to SoundPlayer.PlaySound. The jump,
 * landing, dead-collision and ground handlers first read state from JumpController,
 * PlayerController or the collider to choose or filter the sound.
 */
using BravoVio.StackEyes.Gameplay.Controllers;
using BravoVio.StackEyes.Gameplay.Effects;
using BravoVio.StackEyes.Gameplay.Game;
using BravoVio.StackEyes.Gameplay.Game.Player;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using System.Collections;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Sound {
    public class SoundController : MonoBehaviour {

        [Header("Settings")]
        [SerializeField] private float sofyFlyDelay;

        [Header("Dependencies")]
        [SerializeField] private SoundPlayer soundPlayer;
        [SerializeField] private GameplayController gameplayController;
        [SerializeField] private PlayerController playerController;
        [SerializeField] private JumpController jumpController;
        [SerializeField] private ScoreController scoreController;
        [SerializeField] private CollisionChecker groundCollisionChecker;
        [SerializeField] private FireworksLauncher perfectFireworksLauncher;
        [SerializeField] private FireworksLauncher extraFireworksLauncher;
        [SerializeField] private FireworksLauncher highscoreFireworksLauncher;

        /// <summary>
        /// Subscriptions must be mirrored exactly in OnDisable: a handler added here without a
        /// matching removal would keep firing after the component is disabled, and re-enabling
        /// would add it a second time.
        /// </summary>
        private void OnEnable()
        {
            jumpController.OnStateChanged += ProcessJumpStateChanged;
            playerController.OnLanded += ProcessPlayerLanded;
            playerController.OnDeadCollided += ProcessDeadPlayerCollided;
            gameplayController.OnCorrectStackUp += ProcessStackUp;
            gameplayController.OnWrongStackUp += ProcessWrongStackUp;
            gameplayController.OnPerfectStackUp += ProcessPerfectStackUp;
            gameplayController.OnExtraStackUp += ProcessExtraStackUp;
            gameplayController.OnObstacleHit += ProcessObstacleHit;
            gameplayController.OnSpikyStoneHit += ProcessSpikyStoneHit;
            gameplayController.OnBallHit += ProcessBallHit;
            gameplayController.OnFragileCrash += ProcessFragileCrash;
            gameplayController.OnCurrencyCollected += ProcessCurrencyCollected;
            scoreController.OnScoreUpdated += ProcessScoreIncreased;
            scoreController.OnHighScoreReached += ProcessHighscoreReached;
            groundCollisionChecker.OnCollided += ProcessGroundCollided;
            perfectFireworksLauncher.OnFireworkLaunched += ProcessPerfectFireworkLaunched;
            extraFireworksLauncher.OnFireworkLaunched += ProcessExtraFireworkLaunched;
            highscoreFireworksLauncher.OnFireworkLaunched += ProcessHighscoreFireworkLaunched;
        }

        /// <summary>
        /// Each removal is guarded by a null check, so a dependency that is unassigned or already
        /// destroyed during teardown is skipped instead of throwing; destroyed Unity objects
        /// compare equal to null.
        /// </summary>
        private void OnDisable()
        {
            if (jumpController != null)
            {
                jumpController.OnStateChanged -= ProcessJumpStateChanged;
            }

            if (playerController != null)
            {
                playerController.OnLanded -= ProcessPlayerLanded;
                playerController.OnDeadCollided -= ProcessDeadPlayerCollided;
            }

            if (gameplayController != null)
            {
                gameplayController.OnCorrectStackUp -= ProcessStackUp;
                gameplayController.OnWrongStackUp -= ProcessWrongStackUp;
                gameplayController.OnPerfectStackUp -= ProcessPerfectStackUp;
                gameplayController.OnExtraStackUp -= ProcessExtraStackUp;
                gameplayController.OnObstacleHit -= ProcessObstacleHit;
                gameplayController.OnSpikyStoneHit -= ProcessSpikyStoneHit;
                gameplayController.OnBallHit -= ProcessBallHit;
                gameplayController.OnFragileCrash -= ProcessFragileCrash;
                gameplayController.OnCurrencyCollected -= ProcessCurrencyCollected;
            }

            if (scoreController != null)
            {
                scoreController.OnScoreUpdated -= ProcessScoreIncreased;
                scoreController.OnHighScoreReached -= ProcessHighscoreReached;
            }

            if (groundCollisionChecker != null)
            {
                groundCollisionChecker.OnCollided -= ProcessGroundCollided;
            }

            if (perfectFireworksLauncher != null)
            {
                perfectFireworksLauncher.OnFireworkLaunched -= ProcessPerfectFireworkLaunched;
            }

            if (extraFireworksLauncher != null)
            {
                extraFireworksLauncher.OnFireworkLaunched -= ProcessExtraFireworkLaunched;
            }

            if (highscoreFireworksLauncher != null)
            {
                highscoreFireworksLauncher.OnFireworkLaunched -= ProcessHighscoreFireworkLaunched;
            }
        }

        /// <summary>
        /// Plays a sound as each jump state is entered. States without a case, such as FreeFalling,
        /// stay silent, and SoftFlying does not play at once but starts a delayed check.
        /// </summary>
        private void ProcessJumpStateChanged(JumpController.StateEnum state)
        {
            switch (state)
            {
                case JumpController.StateEnum.Jumping:
                    soundPlayer.PlaySound(SoundData.SoundTypeEnum.SimpleJump);
                    break;
                case JumpController.StateEnum.ExtraJumping:
                    soundPlayer.PlaySound(SoundData.SoundTypeEnum.ExtraJump);
                    break;
                case JumpController.StateEnum.SimpleFalling:
                    soundPlayer.PlaySound(SoundData.SoundTypeEnum.SimpleFall);
                    break;
                case JumpController.StateEnum.StrongFalling:
                    soundPlayer.PlaySound(SoundData.SoundTypeEnum.StrongFall);
                    break;
                case JumpController.StateEnum.SoftFalling:
                    soundPlayer.PlaySound(SoundData.SoundTypeEnum.SoftFall);
                    break;
                case JumpController.StateEnum.SoftFlying:
                    // Each entry into SoftFlying starts its own coroutine, so leaving and
                    // re-entering the state within the delay can leave several pending, and each
                    // one checks the state only when it wakes.
                    StartCoroutine(PlaySoftFly());
                    break;
            }
        }

        private IEnumerator PlaySoftFly()
        {
            yield return new WaitForSeconds(sofyFlyDelay);
            // Re-checks the live state after the wait: if the player has landed or moved to
            // another state within sofyFlyDelay seconds, no soft-fly sound plays.
            if (jumpController.State == JumpController.StateEnum.SoftFlying)
            {
                soundPlayer.PlaySound(SoundData.SoundTypeEnum.SoftFly);
            }
        }

        /// <summary>
        /// Reads JumpController.State at the moment the landing event arrives, so the sound chosen
        /// depends on whether the jump state has already changed by then. Jumping, ExtraJumping and
        /// any other unlisted state produce no landing sound.
        /// </summary>
        private void ProcessPlayerLanded(Component component)
        {
            switch (jumpController.State)
            {
                case JumpController.StateEnum.StrongFalling:
                    soundPlayer.PlaySound(SoundData.SoundTypeEnum.StrongLanding);
                    break;
                case JumpController.StateEnum.SoftFlying:
                case JumpController.StateEnum.SoftFalling:
                    soundPlayer.PlaySound(SoundData.SoundTypeEnum.SoftLanding);
                    break;
                case JumpController.StateEnum.FreeFalling:
                case JumpController.StateEnum.SimpleFalling:
                    soundPlayer.PlaySound(SoundData.SoundTypeEnum.SimpleLanding);
                    break;
            }
        }

        private void ProcessDeadPlayerCollided(Collider2D other)
        {
            // The event alone is not enough: the sound plays only while PlayerController.Dead is
            // true, so collisions reported for a living player are ignored.
            if (playerController.Dead)
            {
                soundPlayer.PlaySound(SoundData.SoundTypeEnum.DeadPlayerCollision);
            }
        }

        private void ProcessStackUp()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.CorrectStackUp);
        }

        private void ProcessWrongStackUp()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.WrongStackUp);
        }

        private void ProcessPerfectStackUp()
        {
            // The second argument resets the pitch sequence exactly when the score multiplier
            // equals 2, so the run of perfect-stack pitches restarts from its first step then. Any
            // other multiplier continues the sequence where it left off.
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.PerfectStackUp, scoreController.Multiplier == 2);
        }

        private void ProcessExtraStackUp()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.ExtraStackUp);
        }

        private void ProcessObstacleHit()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.ObstacleHit);
        }

        private void ProcessSpikyStoneHit()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.SpikyHit);
        }

        private void ProcessBallHit()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.BallHit);
        }

        private void ProcessFragileCrash()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.FragileHit);
        }

        private void ProcessScoreIncreased()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.IncreaseScore);
        }

        private void ProcessCurrencyCollected()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.CollectCoin);
        }

        private void ProcessGroundCollided(Collider2D other)
        {
            // GetComponent looks only on the collider's own GameObject, so a ground contact plays
            // a sound only when that object carries an Obstacle; all other contacts are silent.
            var obstacle = other.GetComponent<Obstacle>();
            if (obstacle != null)
            {
                soundPlayer.PlaySound(SoundData.SoundTypeEnum.GroundCollision);
            }
        }

        /// <summary>
        /// Each launcher has its own handler, so the three firework kinds map to three different
        /// sound types.
        /// </summary>
        private void ProcessPerfectFireworkLaunched()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.PerfectFirework);
        }

        private void ProcessExtraFireworkLaunched()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.ExtraFirework);
        }

        private void ProcessHighscoreFireworkLaunched()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.HighscoreFirework);
        }

        private void ProcessHighscoreReached()
        {
            soundPlayer.PlaySound(SoundData.SoundTypeEnum.ReachHighscore);
        }
    }
}

/*
 * Runs a round: Start resets the stack, height, score and player controllers before the first
 * stone spawns, and OnEnable hooks the handlers to stack-up, collision, spawn and high-score
 * events. Each handler updates the score or spawner and then raises its UnityAction for listeners
 * such as sound, launching fireworks for perfect, extra and high-score moments. After a judged
 * stack-up, except on an extra stone, and after a fragile crash, the spawner is asked for the next
 * obstacle; a deadly hit does not ask. A new stone may get a coin from coinContainer, whose pickup
 * adds one soft currency through the shop.
 */
using BravoVio.StackEyes.Gameplay.Effects;
using BravoVio.StackEyes.Gameplay.Game.Player;
using BravoVio.StackEyes.Gameplay.Game.Stack;
using BravoVio.StackEyes.Gameplay.Game.Stack.Containers;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using BravoVio.StackEyes.Gameplay.Game.Stack.Spawners;
using H.Common;
using H.Framework;
using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay.Controllers
{
    /// <summary>
    /// The hub of a round: starts it, judges stack-ups and hits, hands out coins and tells the
    /// listeners (sound, effects) what happened.
    /// </summary>
    public class GameplayController : MonoBehaviour
    {
        /// <summary>
        /// Every action here is raised through Raise, so one with no listeners is skipped.
        /// </summary>
        public UnityAction OnCorrectStackUp;
        public UnityAction OnWrongStackUp;
        public UnityAction OnPerfectStackUp;
        public UnityAction OnExtraStackUp;
        public UnityAction OnObstacleHit;
        public UnityAction OnSpikyStoneHit;
        public UnityAction OnBallHit;
        public UnityAction OnFragileCrash;
        public UnityAction OnCurrencyCollected;

        [Header("Coins")]
        //the chance of a new stone to carry a coin
        [SerializeField]
        private float coinChance;

        /// <summary>
        /// Handed to each coin's Init together with the stone it rides on.
        /// </summary>
        [SerializeField]
        private Vector3 coinOffset;

        /// <summary>
        /// Asked for one object per coin, with the running coinIndex.
        /// </summary>
        [SerializeField]
        private ObjectContainer coinContainer;

        [Header("Dependencies")]
        [SerializeField]
        private StackController stackController;

        [SerializeField]
        private StackHeightController heightController;

        [SerializeField]
        private StackUpController stackUpController;

        [SerializeField]
        private SpawnController spawnController;

        [SerializeField]
        private ScoreController scoreController;

        [SerializeField]
        private PlayerController playerController;

        [SerializeField]
        private JumpController jumpController;

        [SerializeField]
        private FireworksLauncher perfectFireworksLauncher;

        [SerializeField]
        private FireworksLauncher extraFireworksLauncher;

        [SerializeField]
        private FireworksLauncher highscoreFireworksLauncher;

        //index of the next coin taken from the container
        private int coinIndex;

        /// <summary>
        /// The resets run before the first stone spawns, so the round starts at zero score with the
        /// multiplier at 1.
        /// </summary>
        private void Start()
        {
            stackController.Reset();
            heightController.Reset();
            scoreController.Reset();
            playerController.Reset();
            spawnController.SpawnStartStone();
        }

        /// <summary>
        /// Each subscription is removed again in OnDisable, so an enable and disable cycle never
        /// leaves a handler attached twice.
        /// </summary>
        private void OnEnable()
        {
            stackUpController.OnStackedUpCorrectly += ProcessStackedUpCorrectly;
            stackUpController.OnStackedUpWrong += ProcessStackedUpWrong;
            playerController.OnCollided += ProcessPlayerCollided;
            spawnController.OnStoneCreated += ProcessStoneCreated;
            scoreController.OnHighScoreReached += ProcessHighScoreReached;
        }

        private void OnDisable()
        {
            // Unity's null check is also true for a dependency already destroyed, e.g. when the
            // scene unloads before this is disabled.
            if (stackUpController != null)
            {
                stackUpController.OnStackedUpCorrectly -= ProcessStackedUpCorrectly;
                stackUpController.OnStackedUpWrong -= ProcessStackedUpWrong;
            }

            if (playerController != null)
            {
                playerController.OnCollided -= ProcessPlayerCollided;
            }

            if (spawnController != null)
            {
                spawnController.OnStoneCreated -= ProcessStoneCreated;
            }

            if (scoreController != null)
            {
                scoreController.OnHighScoreReached -= ProcessHighScoreReached;
            }
        }

        /// <summary>
        /// The score counts the stack-up before anyone hears of it; an extra stone makes the next
        /// jump an extra one instead of bringing the next piece.
        /// </summary>
        private void ProcessStackedUpCorrectly(Stone stone)
        {
            // Perfection is judged before counting, so a streak raises the multiplier: three
            // perfect stack-ups in a row give 2, 3 and 4 points.
            bool perfect = stackUpController.IsPerfect(stone);
            scoreController.CountStackUp(perfect);
            if (perfect)
            {
                Raise(OnPerfectStackUp);
                perfectFireworksLauncher.Launch();
            }
            else
            {
                Raise(OnCorrectStackUp);
            }

            if (stone.Extra)
            {
                jumpController.MakeExtraJumpable();
                Raise(OnExtraStackUp);
                extraFireworksLauncher.Launch();
            }
            else
            {
                spawnController.StartNextObstacle();
            }
        }

        private void ProcessStackedUpWrong(Stone stone)
        {
            // The stone has already been stacked up and sent to die by StackUpController, so the
            // height is set again before the score hears of it.
            heightController.UpdateToActualHeight();
            scoreController.CountWrongStackUp();
            Raise(OnWrongStackUp);
            spawnController.StartNextObstacle();
        }

        /// <summary>
        /// A fragile stone only crashes and the next piece comes; any other hit kills the player
        /// and is named by what hit.
        /// </summary>
        private void ProcessPlayerCollided(Obstacle obstacle)
        {
            // The fragile check comes first, so a fragile piece never kills the player, whatever
            // its collider.
            var fragileStone = obstacle.GetComponent<FragileStone>();
            if (fragileStone != null)
            {
                fragileStone.Crash();
                Raise(OnFragileCrash);
                spawnController.StartNextObstacle();
                return;
            }

            // The player dies before the event is raised; the branches then test Stone first, then
            // any CircleCollider2D, and otherwise use the plain obstacle event.
            playerController.DieWithForce(obstacle);
            if (obstacle is Stone)
            {
                Raise(OnSpikyStoneHit);
            }
            else if (obstacle.GetComponent<CircleCollider2D>() != null)
            {
                Raise(OnBallHit);
            }
            else
            {
                Raise(OnObstacleHit);
            }
        }

        private void ProcessStoneCreated(Stone stone)
        {
            // Random.value lies between 0 and 1, so a coinChance of 0.3 lets about three stones in
            // ten carry a coin, and 0 lets none.
            if (Random.value >= coinChance)
            {
                return;
            }

            // coinIndex only grows; Start does not set it back.
            var coin = coinContainer.Create(coinIndex++).GetComponent<CurrencyController>();
            // The coin is switched on before Init and Activate, so it is live when placed on its
            // stone.
            coin.gameObject.SetActive(true);
            coin.Init(stone, coinOffset);
            coin.Activate();
            //a pooled coin may come back: it is listened to once
            coin.OnCollected -= ProcessCoinCollected;
            coin.OnCollected += ProcessCoinCollected;
        }

        private void ProcessCoinCollected(Transform coin)
        {
            // Each pickup adds one unit of soft currency, and listeners hear of it afterwards.
            HCommon.Shop.TryAddCurrency(CurrencyType.Soft, 1);
            Raise(OnCurrencyCollected);
        }

        private void ProcessHighScoreReached()
        {
            highscoreFireworksLauncher.Launch();
        }

        /// <summary>
        /// Shared null check so any event can be raised with no listeners.
        /// </summary>
        private static void Raise(UnityAction action)
        {
            if (action != null)
            {
                action();
            }
        }
    }
}

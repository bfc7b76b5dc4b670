/*
 * Drives obstacle spawning for the stack. StartNextObstacle asks objectSpawner for an obstacle at
 * the current stack index, places it on the next depth and starts it moving. Stones are announced
 * through OnStoneCreated; other obstacles get a deactivation handler that starts the next
 * obstacle, so those chain until the player dies or collides with one. Extra stones come in a
 * timed burst, are frozen at centerX when deactivated, and reset the run of forced standard
 * obstacles; start and continue stones come from their own spawners.
 */
using BravoVio.StackEyes.Extensions;
using BravoVio.StackEyes.Gameplay.Common.Math;
using BravoVio.StackEyes.Gameplay.Game.Player;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Spawners
{
    public class SpawnController : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private float centerX;
        [SerializeField] private ValueController leftBound;
        [SerializeField] private ValueController rightBound;
        [Header("Extra Stones")]
        [SerializeField] private int numOfExtraStones;
        [SerializeField] private int numOfStandardStones;
        [SerializeField] private float extraStoneSpawnInterval;
        [Header("Spawners")]
        [SerializeField] private Spawner objectSpawner;
        [SerializeField] private SimpleSpawner startSpawner;
        [SerializeField] private SimpleSpawner continueSpawner;
        [SerializeField] private ExtraSpawner extraSpawner;
        [Header("Dependencies")]
        [SerializeField] private StackHeightController heightController;
        [SerializeField] private StackDepthController depthController;
        [SerializeField] private PlayerController playerController;
        [SerializeField] private StackController stackController;
        [SerializeField] private JumpController jumpController;

        public UnityAction<Stone> OnStoneCreated;
        public UnityAction<Obstacle> OnObstacleCreated;
        public UnityAction OnExtraStonesCreated;

        private int standardStonesCount;

        /// <summary>
        /// Set by other code; it is consumed and cleared on the next jump.
        /// </summary>
        [HideInInspector] public bool ShouldSpawnContinueStone;

        private void Start()
        {
            leftBound.Init();
            rightBound.Init();
            // Starting at the limit means the first StartNextObstacle is not forced standard.
            standardStonesCount = numOfStandardStones;
        }

        private void OnEnable()
        {
            playerController.OnCollided += ProcessPlayerCollided;
            jumpController.OnStateChanged += ProcessJumpStateChanged;
        }

        private void OnDisable()
        {
            if (playerController != null)
            {
                playerController.OnCollided -= ProcessPlayerCollided;
            }

            if (jumpController != null)
            {
                jumpController.OnStateChanged -= ProcessJumpStateChanged;
            }
        }

        private void ProcessPlayerCollided(Obstacle obstacle)
        {
            // Stops a collided obstacle's later deactivation from starting another obstacle.
            obstacle.OnDeactivated -= ProcessObstacleDeactivated;
        }

        private void ProcessJumpStateChanged(JumpController.StateEnum state)
        {
            // A pending continue stone is spawned only on entering Jumping, and only once per
            // request.
            if(state != JumpController.StateEnum.Jumping)
            {
                return;
            }

            if (ShouldSpawnContinueStone)
            {
                SpawnContinueStone();
                ShouldSpawnContinueStone = false;
            }
        }

        public void StartNextObstacle()
        {
            int index = stackController.CurrentIndex;
            float height = heightController.Height;
            standardStonesCount++;
            // With numOfStandardStones 3, after SpawnExtraStones sets the count to 0, the next
            // three calls are forced standard and the fourth is not.
            bool forceStandard = standardStonesCount <= numOfStandardStones;

            Obstacle newObstacle = objectSpawner.Spawn(leftBound.GetValue(index), rightBound.GetValue(index), height, index, forceStandard);
            SetDepth(newObstacle.transform);
            newObstacle.StartMoving();

            var newStone = newObstacle.GetComponent<Stone>();
            if (newStone != null)
            {
                OnStoneCreated(newStone);
            }
            else
            {
                SubscribeTo(newObstacle);
                OnObstacleCreated(newObstacle);
            }
        }

        private void SubscribeTo(Obstacle obstacle)
        {
            obstacle.OnDeactivated += ProcessObstacleDeactivated;
        }

        private void ProcessObstacleDeactivated(Obstacle obstacle)
        {
            obstacle.OnDeactivated -= ProcessObstacleDeactivated;

            if (!playerController.Dead)
            {
                var stone = obstacle.GetComponent<Stone>();
                // Extra stones never start a regular obstacle from here, even when deactivated.
                if (stone == null || !stone.Extra)
                {
                    StartNextObstacle();
                }
            }
        }

        public void SpawnExtraStones()
        {
            standardStonesCount = 0;
            // StartCoroutine runs the coroutine up to its first wait, so the first extra stone
            // already exists when OnExtraStonesCreated fires.
            StartCoroutine(SpawnExtraStonesCoroutine());
            OnExtraStonesCreated?.Invoke();
        }

        private IEnumerator SpawnExtraStonesCoroutine()
        {
            for (int i = 0; i < numOfExtraStones; i++)
            {
                var stone = StartExtraStone(i);
                // Every extra stone but the last raises the stack height and is announced. With 4
                // stones, stones 0 to 2 do so and stone 3 is only spawned.
                if (i < numOfExtraStones - 1)
                {
                    heightController.IncreaseHeight(stone);
                    OnStoneCreated(stone);
                }
                // The wait also follows the last stone, so the coroutine ends one interval after
                // it.
                yield return new WaitForSeconds(extraStoneSpawnInterval);
            }
        }

        private Stone StartExtraStone(int extraIndex)
        {
            int index = stackController.CurrentIndex;
            float height = heightController.Height;

            // The bounds use the stack index, but the spawner gets the extra stone's position in
            // the burst.
            Obstacle newObstacle = extraSpawner.Spawn(leftBound.GetValue(index), rightBound.GetValue(index), height, extraIndex, false);
            SetDepth(newObstacle.transform);
            newObstacle.OnDeactivated += ProcessExtraStoneDeactivated;

            var movable = newObstacle.GetComponent<Movable>();
            // Assumes the obstacle carries a Movable, whose Reversible flag is turned off.
            movable.Reversible = false;

            newObstacle.StartMoving();

            var newStone = newObstacle.GetComponent<Stone>();
            newStone.MakeExtraJumpable();

            return newStone;
        }

        private void ProcessExtraStoneDeactivated(Obstacle obstacle)
        {
            obstacle.OnDeactivated -= ProcessExtraStoneDeactivated;
            var stone = obstacle.GetComponent<Stone>();

            if (!playerController.Dead)
            {
                stone.StopMoving();
                // While the player lives, the stone stops, snaps to centerX and freezes three
                // seconds later; otherwise it dies at once.
                stone.transform.position = stone.transform.position.SetX(centerX);
                StartCoroutine(Freeze(stone));
            }
            else
            {
                stone.Die();
            }
        }

        private IEnumerator Freeze(Stone stone)
        {
            yield return new WaitForSeconds(3f);
            stone.Freeze();
        }

        public void SpawnStartStone()
        {
            int index = stackController.CurrentIndex;
            float height = heightController.Height;

            // The start stone always uses spawner index 0 and is forced standard.
            Obstacle newObstacle = startSpawner.Spawn(leftBound.GetValue(index), rightBound.GetValue(index), height, 0, true);
            SetDepth(newObstacle.transform);
            newObstacle.StartMoving();

            var newStone = newObstacle.GetComponent<Stone>();
            OnStoneCreated(newStone);
        }

        public void SpawnContinueStone()
        {
            int index = stackController.CurrentIndex;
            float height = heightController.Height;

            // Unlike the start stone, this passes the current stack index.
            Obstacle newObstacle = continueSpawner.Spawn(leftBound.GetValue(index), rightBound.GetValue(index), height, index, true);
            SetDepth(newObstacle.transform);
            newObstacle.StartMoving();

            var newStone = newObstacle.GetComponent<Stone>();
            OnStoneCreated(newStone);
        }

        private void SetDepth(Transform obstacle)
        {
            // Each obstacle takes the next Z from StackDepthController's cycle.
            obstacle.position = obstacle.position.SetZ(depthController.GetNextDepth());
        }

        public void MoveSpawnBoundsIndicies(int toIndex)
        {
            leftBound.Duration = toIndex;
            rightBound.Duration = toIndex;
            // Init is repeated after changing Duration, as in Start, before the bounds are read
            // again.
            leftBound.Init();
            rightBound.Init();
        }
    }
}

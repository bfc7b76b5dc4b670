/*
 * Tracks the most recent obstacle reported by the spawn controller and raises OnJumpedOver once
 * that obstacle passes a horizontal point on the side it is moving toward. The check runs every
 * frame in Update.
 */
using System.Collections;
using UnityEngine;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using BravoVio.StackEyes.Gameplay.Game.Stack.Spawners;

namespace BravoVio.StackEyes.Gameplay.Game.Stack
{
    public class JumpOverController : MonoBehaviour
    {
        public UnityEngine.Events.UnityAction OnJumpedOver;
        
        [Header("Settings")]
        [SerializeField]
        private float jumpOverPointX;

        [Header("Dependencies")]
        [SerializeField]
        private SpawnController spawnController;
        /// <summary>
        /// Only the latest obstacle is tracked. A newly created one replaces any still pending, so
        /// the earlier one never raises the event.
        /// </summary>
        private Obstacle currentObstacle;

        private void OnEnable()
        {
            spawnController.OnObstacleCreated += ProcessObstacleCreated;
        }

        private void OnDisable()
        {
            if (spawnController != null)
            {
                spawnController.OnObstacleCreated -= ProcessObstacleCreated;
            }
        }

        private void ProcessObstacleCreated(Obstacle obstacle)
        {
            currentObstacle = obstacle;
        }

        private void Update()
        {
            if (currentObstacle != null)
            {
                //the movement direction depends of moving peak
                if (currentObstacle.Velocity.x > 0)
                {
                    if (currentObstacle.transform.position.x > jumpOverPointX)
                    {
                        // Clearing before invoking makes the event fire only once per obstacle.
                        // With zero horizontal velocity, neither branch runs and the obstacle
                        // stays pending.
                        currentObstacle = null;

                        if (OnJumpedOver != null)
                        {
                            OnJumpedOver();
                        }
                    }
                }
                else if (currentObstacle.Velocity.x < 0)
                {
                    // The threshold is mirrored by direction. With jumpOverPointX of 3, a
                    // rightward obstacle passes at x above 3 and a leftward one at x below -3.
                    if (currentObstacle.transform.position.x < -jumpOverPointX)
                    {
                        currentObstacle = null;

                        if (OnJumpedOver != null)
                        {
                            OnJumpedOver();
                        }
                    }
                }
            }
        }
    }
}

/*
 * Picks one child group spawner per call by weighted random choice over the children's current
 * spawn probabilities, or picks the first child when a standard obstacle is forced.
 */
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using System;
using UnityEngine;
using DG.Tweening;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Spawners
{
    [Serializable]
    public class UniformGroupSpawner : GroupSpawner
    {
        [SerializeField] GroupSpawner[] spawners;

        public float GetUniformProbability(int index)
        {
            var sum = 0.0f;

            foreach (GroupSpawner spawner in spawners)
            {
                // Each call also stamps index on that child, which its later Spawn records as its
                // last spawn.
                sum += spawner.GetSpawnProbability(index);
            }

            return sum;
        }

        protected override Obstacle SpawnInternal(float leftBound, float rightBound, float height, int index, bool forceStandard)
        {
            if (!forceStandard)
            {
                var uniformProbability = GetUniformProbability(index);
                // Example: probabilities 0.2, 0.5 and 0.3 with Random.value 0.6 give target 0.6.
                // The running sums are 0.2 then 0.7, so the second child spawns.
                var target = UnityEngine.Random.value * uniformProbability;
                var sum = 0.0f;

                foreach (GroupSpawner spawner in spawners)
                {
                    sum += spawner.GetSpawnProbability(index);

                    if (target <= sum)
                    {
                        return spawner.Spawn(leftBound, rightBound, height, index, false);
                    }
                }
            }
            else if (spawners.Length > 0)
            {
                return spawners[0].Spawn(leftBound, rightBound, height, index, true);
            }

            // Reached when there are no children, or when no running sum reaches the target.
            throw new UnityException("BUG: Invalid probability.");
        }
    }
}

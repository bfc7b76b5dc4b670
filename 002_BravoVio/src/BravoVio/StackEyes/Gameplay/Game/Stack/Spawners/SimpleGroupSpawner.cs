/*
 * Group spawner whose obstacles all come from one SpawnerConfig. Reset clears the config's counter
 * on top of the base gating reset, and SpawnInternal hands the call straight to the config.
 */
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using System;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Spawners
{
    [Serializable]
    public class SimpleGroupSpawner : GroupSpawner
    {
        [SerializeField] SpawnerConfig spawner;

        public override void Reset()
        {
            base.Reset();
            spawner.Clear();
        }

        protected override Obstacle SpawnInternal(float leftBound, float rightBound, float height, int index, bool forceStandard)
        {
            return spawner.Spawn(leftBound, rightBound, height, index, forceStandard);
        }
    }
}

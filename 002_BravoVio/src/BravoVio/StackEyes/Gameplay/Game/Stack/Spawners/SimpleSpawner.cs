/*
 * Ungated spawner that wraps a single SpawnerConfig. Spawn, speed changes and index moves all go
 * straight to it, and Reset clears its counter so the next spawn that doesn't use the stack index
 * starts at 0.
 */
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using System;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Spawners
{
    [Serializable]
    public class SimpleSpawner : Spawner
    {
        [SerializeField] SpawnerConfig spawner;

        public override void Reset()
        {
            // Needed because Spawner.Start calls Reset before the first spawn.
            spawner.Clear();
        }
        
        public override Obstacle Spawn(float leftBound, float rightBound, float height, int index, bool forceStandard)
        {
            return spawner.Spawn(leftBound, rightBound, height, index, forceStandard);
        }

        public override void ModifySpeed(float multiplayer, StackEyes.Common.FloatRange allowedSpeed, int fromIndex)
        {
            spawner.ModifySpeed(multiplayer, allowedSpeed, fromIndex);
        }

        public override void MoveAllIndicies(int fromIndex, int toIndex)
        {
            spawner.MoveAllIndicies(fromIndex, toIndex);
        }
    }
}

/*
 * Gates a group's spawn chance by its distance from the last spawn. GetSpawnProbability records
 * the index it is asked about. It returns zero while that index is within spawnInterval of the
 * last spawn, and the configured probability otherwise. Spawn then stamps the recorded index as
 * the last spawn and hands off to the subclass's SpawnInternal, so a probability query for an
 * index should come before Spawn for it.
 */
using DG.Tweening;
using BravoVio.StackEyes.Gameplay.Common.Math;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Spawners
{
    public abstract class GroupSpawner : Spawner
    {
        [SerializeField] private ExtendedValueController spawnInterval;
        [SerializeField] private ExtendedValueController spawnProbability;

        private int lastSpawnIndex;
        private int index;

        public override void Reset()
        {
            lastSpawnIndex = -1;
            index = 0;
        }

        public float GetSpawnProbability(int extIndex)
        {
            index = extIndex;
            return IsWithinSpawnInterval(extIndex) ? 0.0f : spawnProbability.GetValue(extIndex);
        }

        private bool IsWithinSpawnInterval(int extIndex)
        {
            // The check is inclusive: a last spawn at 5 with interval 3 blocks 6, 7 and 8. After
            // Reset's -1, index 0 is blocked whenever the interval is at least 1.
            return extIndex - lastSpawnIndex <= spawnInterval.GetValue(extIndex);
        }

        public override Obstacle Spawn(float leftBound, float rightBound, float height, int index, bool forceStandard)
        {
            SpawnUpdate();
            return SpawnInternal(leftBound, rightBound, height, index, forceStandard);
        }
        
        protected abstract Obstacle SpawnInternal(float leftBound, float rightBound, float height, int index, bool forceStandard);

        private void SpawnUpdate()
        {
            // Records the index last passed to GetSpawnProbability, not the index given to Spawn.
            lastSpawnIndex = index;
        }

        public void ModifySpawnProbability(float multiplayer, StackEyes.Common.FloatRange range, int fromIndex)
        {
            spawnProbability.ModifyValues(multiplayer, range, fromIndex);
        }

        public void ModifySpawnInterval(float multiplayer, StackEyes.Common.FloatRange range, int fromIndex)
        {
            spawnInterval.ModifyValues(multiplayer, range, fromIndex);
        }

        public override void MoveAllIndicies(int fromIndex, int toIndex)
        {
            base.MoveAllIndicies(fromIndex, toIndex);
            spawnProbability.MoveIndicies(fromIndex, toIndex);
            spawnInterval.MoveIndicies(fromIndex, toIndex);
        }
    }
}

/*
 * Base for every spawner. Unity's Start calls Reset once so subclass state is set up before use.
 * ModifySpeed and MoveAllIndicies default to doing nothing, so subclasses override only what they
 * support.
 */
using BravoVio.StackEyes.Gameplay.Common;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Spawners
{
    public abstract class Spawner : MonoBehaviour, IResettable
    {
        private void Start()
        {
            Reset();
        }

        public abstract void Reset();

        public abstract Obstacle Spawn(float leftBound, float rightBound, float height, int index, bool forceStandard);

        public virtual void ModifySpeed(float multiplayer, StackEyes.Common.FloatRange allowedSpeed, int fromIndex)
        {
        }

        public virtual void MoveAllIndicies(int fromIndex, int toIndex)
        {
        }
    }
}

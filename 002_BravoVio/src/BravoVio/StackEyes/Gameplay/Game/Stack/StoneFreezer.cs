using System.Collections;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack
{
    /// <summary>
    /// Freezes stones that left the active part of the stack, after a delay.
    /// </summary>
    public class StoneFreezer : MonoBehaviour
    {
        [SerializeField]
        private float delay;

        public void Freeze(Stone stone)
        {
            StartCoroutine(FreezeAfterDelay(stone));
        }

        private IEnumerator FreezeAfterDelay(Stone stone)
        {
            yield return new WaitForSeconds(delay);
            stone.Freeze();
        }
    }
}

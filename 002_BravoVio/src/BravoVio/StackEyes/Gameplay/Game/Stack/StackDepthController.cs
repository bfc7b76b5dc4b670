/*
 * Hands out Z depths that step by dDepth and wrap between minDepth and maxDepth. With range 0 to 1
 * and step 0.25 from 0, it yields 0.25, 0.5, 0.75, 1, then 0.
 */
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack
{
    public class StackDepthController : MonoBehaviour
    {
        [SerializeField] private float minDepth;
        [SerializeField] private float maxDepth;
        [SerializeField] private float dDepth;

        private float depth;

        public float GetNextDepth()
        {
            depth += dDepth;

            if (depth > maxDepth)
            {
                depth = minDepth;
            }

            if (depth < minDepth)
            {
                depth = maxDepth;
            }

            return depth;
        }
    }
}

/*
 * Keeps an inspector-editable pair of bounds and clamps values into them, e.g. with min 1 and max
 * 3, Clamp(5) gives 3 and Clamp(-2) gives 1.
 */
using System;
using UnityEngine;

namespace BravoVio.StackEyes.Common
{
    /// <summary>
    /// Serializable min/max pair.
    /// </summary>
    [Serializable]
    public class FloatRange
    {
        public float min;
        public float max;

        public FloatRange(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        public float Clamp(float value)
        {
            return Mathf.Clamp(value, min, max);
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Common.Math
{
    /// <summary>
    /// A value given at key indices, interpolated between neighbouring keys and kept at the first
    /// or last key's value outside them. Keys are in ascending index order.
    /// </summary>
    [Serializable]
    public class ExtendedValueController
    {
        [Serializable]
        public class Key
        {
            public int index;
            public float value;
        }

        [SerializeField] private List<Key> keys = new List<Key>();

        private readonly IFunction function = new LinearFunction();

        public float GetValue(int index)
        {
            if (index <= keys[0].index)
            {
                return keys[0].value;
            }

            for (int i = 1; i < keys.Count; i++)
            {
                if (index <= keys[i].index)
                {
                    function.Init(new Vector2(keys[i - 1].index, keys[i - 1].value), new Vector2(keys[i].index, keys[i].value));
                    return function.F(index);
                }
            }

            return keys[keys.Count - 1].value;
        }

        /// <summary>
        /// Multiplies the values of the keys from fromIndex on and keeps them inside range.
        /// </summary>
        public void ModifyValues(float multiplier, StackEyes.Common.FloatRange range, int fromIndex)
        {
            foreach (var key in keys)
            {
                if (key.index >= fromIndex)
                {
                    key.value = range.Clamp(key.value * multiplier);
                }
            }
        }

        /// <summary>
        /// Shifts the keys from fromIndex on, so that the key at fromIndex lands on toIndex.
        /// </summary>
        public void MoveIndicies(int fromIndex, int toIndex)
        {
            foreach (var key in keys)
            {
                if (key.index >= fromIndex)
                {
                    key.index += toIndex - fromIndex;
                }
            }
        }
    }
}

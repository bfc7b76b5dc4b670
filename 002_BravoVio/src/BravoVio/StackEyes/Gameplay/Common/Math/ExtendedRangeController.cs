/*
 * Pairs two ExtendedValueController bounds and passes each edit to both, so the left and right
 * bound shift and scale their keys together; GetRandom draws a value between what the two bounds
 * give at one index.
 */
using System;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Common.Math
{
    /// <summary>
    /// A range whose both bounds change with the index.
    /// </summary>
    [Serializable]
    public class ExtendedRangeController
    {
        [SerializeField] private ExtendedValueController leftBound = new ExtendedValueController();
        [SerializeField] private ExtendedValueController rightBound = new ExtendedValueController();

        public ExtendedValueController LeftBound
        {
            get { return leftBound; }
        }

        public ExtendedValueController RightBound
        {
            get { return rightBound; }
        }

        public float GetRandom(int index)
        {
            // The float overload of Random.Range includes both ends, so with left 2 and right 5 at
            // this index the result lies between 2 and 5.
            return UnityEngine.Random.Range(leftBound.GetValue(index), rightBound.GetValue(index));
        }

        /// <summary>
        /// One multiplier and range serve both bounds, e.g. keys 2 and 4 times 1.5 within 0..5
        /// become 3 and 5.
        /// </summary>
        public void ModifyValues(float multiplier, StackEyes.Common.FloatRange range, int fromIndex)
        {
            leftBound.ModifyValues(multiplier, range, fromIndex);
            rightBound.ModifyValues(multiplier, range, fromIndex);
        }

        public void MoveIndicies(int fromIndex, int toIndex)
        {
            leftBound.MoveIndicies(fromIndex, toIndex);
            rightBound.MoveIndicies(fromIndex, toIndex);
        }
    }
}

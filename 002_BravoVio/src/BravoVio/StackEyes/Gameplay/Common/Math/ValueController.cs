using System;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Common.Math
{
    /// <summary>
    /// A value that goes along a line from startValue at index 0 to endValue at index Duration and
    /// stays at the nearer end outside them. Init must run after the settings change.
    /// </summary>
    [Serializable]
    public class ValueController
    {
        [SerializeField] private float startValue;
        [SerializeField] private float endValue;
        [SerializeField] private int duration;

        private readonly IFunction function = new LinearFunction();

        public int Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public void Init()
        {
            function.Init(new Vector2(0, startValue), new Vector2(duration, endValue));
        }

        public float GetValue(int index)
        {
            return function.F(Mathf.Clamp(index, 0, duration));
        }
    }
}

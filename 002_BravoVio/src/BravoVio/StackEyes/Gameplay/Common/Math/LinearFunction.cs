using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Common.Math
{
    /// <summary>
    /// The line through two points. Two points with the same x give the first point's y.
    /// </summary>
    public class LinearFunction : IFunction
    {
        private float slope;
        private float intercept;

        public void Init(Vector2 first, Vector2 second)
        {
            slope = first.x == second.x ? 0 : (second.y - first.y) / (second.x - first.x);
            intercept = first.y - slope * first.x;
        }

        public float F(float x)
        {
            return slope * x + intercept;
        }
    }
}

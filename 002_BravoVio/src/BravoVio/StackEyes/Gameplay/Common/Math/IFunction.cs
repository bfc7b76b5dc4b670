using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Common.Math
{
    public interface IFunction
    {
        //defines the function by two of its points
        void Init(Vector2 first, Vector2 second);

        float F(float x);
    }
}

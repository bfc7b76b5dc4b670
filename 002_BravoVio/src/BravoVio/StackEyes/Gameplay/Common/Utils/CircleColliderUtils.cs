using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Common.Utils
{
    public static class CircleColliderUtils
    {
        //radius of the circle collider in the world, scaled by the object's y scale
        public static float GetYRadius(Component component)
        {
            return component.GetComponent<CircleCollider2D>().radius * component.transform.localScale.y;
        }
    }
}

using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Common.Utils
{
    public static class BoxColliderUtils
    {
        //height of the box collider in the world, scaled by the object's y scale
        public static float GetHeight(Component component)
        {
            return component.GetComponent<BoxCollider2D>().size.y * component.transform.localScale.y;
        }
    }
}

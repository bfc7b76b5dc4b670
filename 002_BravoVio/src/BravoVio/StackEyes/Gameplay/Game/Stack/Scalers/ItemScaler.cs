using BravoVio.StackEyes.Common;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Scalers
{
    /// <summary>
    /// Gives each piece a random uniform scale.
    /// </summary>
    public class ItemScaler : MonoBehaviour
    {
        [SerializeField]
        private FloatRange scale;

        public void Scale(Component item)
        {
            item.transform.localScale = Vector3.one * Random.Range(scale.min, scale.max);
        }
    }
}

using Assets.BravoVio.StackEyes.Scripts.Gameplay.Game.Common;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Common
{
    /// <summary>
    /// Each time the piece is enabled it takes a random collection and shows its first sprite.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class RandomSpriteCollectionInitializer : MonoBehaviour, ISpriteCollectionAware
    {
        private SpriteCollection collection;

        public SpriteCollectionProvider Provider { get; set; }

        private void OnEnable()
        {
            collection = Provider.GetRandomCollection();
            GetComponent<SpriteRenderer>().sprite = collection.Sprites[0];
        }

        public SpriteCollection GetSpriteCollection()
        {
            return collection;
        }
    }
}

/*
 * Hands out one of its serialized sprite collections at random, as
 * RandomSpriteCollectionInitializer asks for on each enable.
 */
using System.Collections.Generic;
using Assets.BravoVio.StackEyes.Scripts.Gameplay.Game.Common;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Common
{
    public class SpriteCollectionProvider : MonoBehaviour
    {
        [SerializeField]
        private List<SpriteCollection> collections;

        public SpriteCollection GetRandomCollection()
        {
            // The int Random.Range leaves out its top, so with 3 collections the indices 0 to 2
            // are drawn.
            return collections[Random.Range(0, collections.Count)];
        }
    }
}

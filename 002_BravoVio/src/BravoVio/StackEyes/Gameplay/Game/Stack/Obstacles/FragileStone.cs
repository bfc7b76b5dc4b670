using Assets.BravoVio.StackEyes.Scripts.Gameplay.Game.Common;
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class represent the broken stone
/// </summary>
namespace BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles
{
    [RequireComponent(typeof(SpriteRenderer))]
    [RequireComponent(typeof(BoxCollider2D))]
    public class FragileStone : MonoBehaviour
    {
        [SerializeField]
        private Vector2 crashedColliderOffset;

        [SerializeField]
        private Vector2 crashedColliderSize;

        ISpriteCollectionAware spariteCollectionAware;

        SpriteRenderer spriteRenderer;

        BoxCollider2D boxCollider;

        /// <summary>
        /// Get components
        /// </summary>
        private void Awake()
        {
            spariteCollectionAware = GetComponent<ISpriteCollectionAware>();

            spriteRenderer = GetComponent<SpriteRenderer>();

            boxCollider = GetComponent<BoxCollider2D>();
        }

        private void Start()
        {
        }

        /// <summary>
        /// Shrink the collider and show the last sprite of the collection as the crashed stone
        /// </summary>
        public void Crash()
        {
            boxCollider.size = crashedColliderSize;
            boxCollider.offset = crashedColliderOffset;

            // Assumes the last sprite in the collection is the broken look; an empty collection
            // makes Last throw.
            spriteRenderer.sprite = spariteCollectionAware.GetSpriteCollection().Sprites.Last();
        }
    }
}

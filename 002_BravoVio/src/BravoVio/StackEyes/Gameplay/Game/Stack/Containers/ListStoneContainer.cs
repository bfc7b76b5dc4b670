/*
 * Extends the list container so that each stone it creates is wired to the shared sprite provider
 * and shine target before being handed out.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using BravoVio.StackEyes.Gameplay.Game.Common;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Containers
{
    /// <summary>
    /// To initiolaze created stones appropriately
    /// </summary>
    public class ListStoneContainer : ListObjectContainer
    {
        [SerializeField]
        private SpriteCollectionProvider provider;

        [SerializeField]
        private Transform shineTarget;

        public override GameObject Create(int index)
        {
            // The base call instantiates a random template, deactivated, and records it. The
            // template must carry both components looked up below.
            var obj = base.Create(index);

            var initializer = obj.GetComponent<RandomSpriteCollectionInitializer>();
            initializer.Provider = provider;

            var fx = obj.GetComponent<StoneShine>();
            fx.Target = shineTarget;

            return obj;
        }
    }
}

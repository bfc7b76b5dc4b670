using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using BravoVio.StackEyes.Gameplay.Common;

/// <summary>
/// Class represent the container, which creates only special amount of objects and reusee it.
/// </summary>
namespace BravoVio.StackEyes.Gameplay.Game.Stack.Containers
{
    /// <summary>
    /// Holds poolSize objects made once, and indexes wrap around, so index i and i + poolSize share
    /// one object.
    /// </summary>
    public class PooledObjectContainer : ObjectContainer
    {
        //how many items it cares of
        [SerializeField]
        private int poolSize = 20;
        
        //if it must to activate objects on start
        [SerializeField]
        private bool activateOnStart;

        private GameObject[] items;

        public override int GetSize()
        {
            return poolSize;
        }

        protected override void Init()
        {
            InitItems();
        }

        /// <summary>
        /// Create objects from templates and fit it on our povot and allow be used (if activateOnStart == true)
        /// </summary>
        private void InitItems()
        {
            //init list
            items = new GameObject[poolSize];

            for (var i = 0; i < items.Length; i++)
            {
                var item = Instantiate(GetTemplate(), transform);

                //set activity flag
                item.SetActive(activateOnStart);

                items[i] = item;
            }
        }

        /// <summary>
        /// Reset all objects in list
        /// </summary>
        public override void Reset()
        {
            foreach (var item in items)
            {
                // Components are reset before reactivation so OnEnable sees clean values.
                Reset(item);

                //hide object if needs
                item.SetActive(activateOnStart);
            }
        }

        /// <summary>
        /// reset object once
        /// </summary>
        /// <param name="item"></param>
        private void Reset(GameObject item)
        {
            //reset all resettable components
            foreach (var resettable in item.GetComponents<IResettable>())
            {
                resettable.Reset();
            }
        }

        /// <summary>
        /// Always return the same object, gained by index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override GameObject Create(int index)
        {
            //for negative values add each iteration the number of all avialable items till the value be more then 0.
            while (index < 0)
            {
                // Brings a negative index into range, e.g. -3 with 20 items becomes 17; a pool of
                // size 0 would loop forever.
                index += items.Length;
            }

            //return item by index
            return items[index % items.Length];
        }

        /// <summary>
        /// Get the current object
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override GameObject Get(int index)
        {
            //for negative values add each iteration the number of all avialable items till the value be more then 0.
            while (index < 0)
            {
                index += items.Length;
            }

            //return item by index
            return items[index % items.Length];
        }
    }
}

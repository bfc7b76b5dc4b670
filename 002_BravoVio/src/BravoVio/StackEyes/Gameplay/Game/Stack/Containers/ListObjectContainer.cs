using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Class represent the container, which contains all created objecs and keep it in the list
/// </summary>
namespace BravoVio.StackEyes.Gameplay.Game.Stack.Containers
{
    /// <summary>
    /// Grows without limit; each Create instantiates a new object, and Reset destroys them all.
    /// </summary>
    public class ListObjectContainer : ObjectContainer
    {
        private List<GameObject> items;

        /// <summary>
        /// Current size of list
        /// </summary>
        /// <returns></returns>
        public override int GetSize()
        {
            return items.Count;
        }

        protected override void Init()
        {
            items = new List<GameObject>();
        }

        /// <summary>
        /// Destroy all created objects and clear the list
        /// </summary>
        public override void Reset()
        {
            foreach (var item in items)
            {
                // Destroy is deferred until frame end, so the objects still exist briefly after
                // Clear.
                Destroy(item);
            }

            items.Clear();
        }

        /// <summary>
        /// Create new object from template, deactivate it and add to the list
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override GameObject Create(int index)
        {
            // The index is ignored; items are appended in creation order, so Get(i) returns the
            // i-th created object.
            var item = Instantiate(GetTemplate(), transform);

            item.SetActive(false);

            //save to the list
            items.Add(item);

            return item;
        }

        /// <summary>
        /// Returns the object which is at the position
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override GameObject Get(int index)
        {
            //return the object by index if index is not negative
            return (index >= 0) ? items[index] : null;
        }
    }
}

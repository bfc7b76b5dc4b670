using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using BravoVio.StackEyes.Gameplay.Common;

/// <summary>
/// Parent class of two containers
/// </summary>
namespace BravoVio.StackEyes.Gameplay.Game.Stack.Containers
{
    /// <summary>
    /// Base for the list and pool containers; the template is chosen at random per created object.
    /// </summary>
    public abstract class ObjectContainer : MonoBehaviour, IResettable
    {
        [SerializeField]
        private GameObject[] templates;

        private void Awake()
        {
            // Init runs in Awake so pools exist before other objects' Start can query them.
            Init();
        }

        private void Start()
        {
        }

        protected virtual void Init() { }

        /// <summary>
        /// Get the size of container.
        /// For ListObjectContainer it is count of added elements
        /// For PooledObjectContainer it is  LifeSpan
        /// </summary>
        /// <returns></returns>
        public abstract int GetSize();

        /// <summary>
        /// Destroy all created objects for ListObjectContainer
        /// Reset all items of PooledObjectContainer
        /// </summary>
        public abstract void Reset();

        public abstract GameObject Create(int index);
        public abstract GameObject Get(int index);


        protected GameObject GetTemplate()
        {
            //template must be choosen randomly
            return templates[Random.Range(0, templates.Length)];
        }
    }
}

using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.BravoVio.StackEyes.Scripts.Gameplay.Game.Common
{
    /// <summary>
    /// The sprites of one look of a piece, e.g. whole then broken.
    /// </summary>
    [Serializable]
    public class SpriteCollection
    {
        public List<Sprite> Sprites = new List<Sprite>();
    }

    public interface ISpriteCollectionAware
    {
        SpriteCollection GetSpriteCollection();
    }
}

using UnityEngine;

namespace BravoVio.StackEyes.Gameconfig
{
    /// <summary>
    /// The game's part of the publisher's game config (its CustomConfig).
    /// </summary>
    public class StackEyesCustomConfig : ScriptableObject
    {
        public bool AllowStrongFall;
        public bool AllowSoftFall;
    }
}

using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay
{
    /// <summary>
    /// Passes on every contact the engine reports for this object.
    /// </summary>
    public class CollisionChecker : MonoBehaviour
    {
        public UnityAction<Collider2D> OnCollided;

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (OnCollided != null)
            {
                OnCollided(collision.collider);
            }
        }
    }
}

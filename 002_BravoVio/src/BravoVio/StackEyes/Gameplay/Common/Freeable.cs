using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Common
{
    /// <summary>
    /// Lets the body tumble freely; Reset gives it back the constraints it had.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class Freeable : MonoBehaviour, IResettable
    {
        private Rigidbody2D body;
        private RigidbodyConstraints2D constraints;
        private bool free;

        private void Awake()
        {
            body = GetComponent<Rigidbody2D>();
        }

        public void SetFree()
        {
            //remember the constraints only the first time, so a second call keeps the original ones
            if (!free)
            {
                constraints = body.constraints;
                free = true;
            }

            body.constraints = RigidbodyConstraints2D.None;
        }

        public void Reset()
        {
            if (free)
            {
                body.constraints = constraints;
                free = false;
            }
        }
    }
}

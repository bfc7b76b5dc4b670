using System.Collections;
using BravoVio.StackEyes.Gameplay.Common;
using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles
{
    /// <summary>
    /// A piece that moves along its path at Speed and, once dead, falls freely.
    /// </summary>
    [RequireComponent(typeof(Movable))]
    [RequireComponent(typeof(Freeable))]
    public class Obstacle : MonoBehaviour, IResettable
    {
        public UnityAction<Obstacle> OnDeactivated;

        protected Rigidbody2D body;
        private Movable movable;
        private RigidbodyType2D bodyType;
        private bool dead;

        public float Speed { get; set; }

        public Vector2 Velocity
        {
            get { return body.velocity; }
        }

        public bool Dead
        {
            get { return dead; }
        }

        private void Awake()
        {
            body = GetComponent<Rigidbody2D>();
            bodyType = body.bodyType;
            movable = GetComponent<Movable>();
            movable.OnPathEnded += ProcessPathEnded;
        }

        public virtual void Reset()
        {
            StopAllCoroutines();
            dead = false;
            body.bodyType = bodyType;
            body.angularVelocity = 0;
            transform.rotation = Quaternion.identity;
        }

        /// <summary>
        /// Resets every resettable component of the piece and of its children.
        /// </summary>
        public void ResetWithChildren()
        {
            foreach (var resettable in GetComponentsInChildren<IResettable>(true))
            {
                resettable.Reset();
            }
        }

        //places the piece at the start of its path
        public void InitMoveConstraints(Vector2 from, Vector2 to)
        {
            movable.Init(from, to);
        }

        public void StartMoving()
        {
            movable.StartMoving(Speed);
        }

        public void StopMoving()
        {
            movable.StopMoving();
        }

        public void Die(float delay = 0)
        {
            StartCoroutine(DieAfter(delay));
        }

        private IEnumerator DieAfter(float delay)
        {
            if (delay > 0)
            {
                yield return new WaitForSeconds(delay);
            }

            dead = true;
            StopMoving();
            //a dead piece is no longer led along its path: it falls
            body.bodyType = RigidbodyType2D.Dynamic;
            GetComponent<Freeable>().SetFree();
        }

        private void ProcessPathEnded()
        {
            if (OnDeactivated != null)
            {
                OnDeactivated(this);
            }
        }
    }
}

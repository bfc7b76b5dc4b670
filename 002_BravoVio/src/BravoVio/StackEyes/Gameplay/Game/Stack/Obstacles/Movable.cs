using BravoVio.StackEyes.Gameplay.Common;
using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles
{
    /// <summary>
    /// Leads the body from the start of its path to the end. A reversible piece then turns back and
    /// goes to and fro; any other stops at the end and reports it once.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class Movable : MonoBehaviour, IResettable
    {
        public UnityAction OnPathEnded;

        [SerializeField]
        private bool reversible = true;

        private Rigidbody2D body;
        private Vector2 start;
        private Vector2 end;
        private bool moving;
        private bool defaultReversible;

        public bool Reversible
        {
            get { return reversible; }
            set { reversible = value; }
        }

        private void Awake()
        {
            body = GetComponent<Rigidbody2D>();
            defaultReversible = reversible;
        }

        public void Reset()
        {
            StopMoving();
            reversible = defaultReversible;
        }

        public void Init(Vector2 from, Vector2 to)
        {
            start = from;
            end = to;
            body.position = from;
        }

        public void StartMoving(float speed)
        {
            moving = true;
            body.velocity = (end - start).normalized * speed;
        }

        public void StopMoving()
        {
            moving = false;
            body.velocity = Vector2.zero;
        }

        private void FixedUpdate()
        {
            //the end is reached once the body no longer moves towards it
            if (!moving || Vector2.Dot(end - body.position, body.velocity) > 0)
            {
                return;
            }

            body.position = end;
            if (reversible)
            {
                end = start;
                start = body.position;
                body.velocity = -body.velocity;
            }
            else
            {
                StopMoving();
                if (OnPathEnded != null)
                {
                    OnPathEnded();
                }
            }
        }
    }
}

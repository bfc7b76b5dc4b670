using UnityEngine;
using BravoVio.StackEyes.Gameplay;
using BravoVio.StackEyes.Gameplay.Common;
using BravoVio.StackEyes.Gameplay.Game.Stack;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;

/// <summary>
/// Class represent the player which keeps all his logic
/// </summary>
namespace BravoVio.StackEyes.Gameplay.Game.Player
{
    /// <summary>
    /// Classifies each collision as landing, collecting or deadly and tracks alive or dead.
    /// </summary>
    [RequireComponent(typeof(JumpController))]
    [RequireComponent(typeof(Rigidbody2D))]
    [RequireComponent(typeof(Freeable))]
    public class PlayerController : MonoBehaviour, IResettable
    {
        //possible states
        public enum StateEnum
        {
            Alive,
            Dead
        }

        //the current state of the player
        private StateEnum state;
        private StateEnum State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;

                    //notify subscribers
                    if (OnStateChanged != null)
                    {
                        OnStateChanged(state);
                    }
                }
            }
        }

        public bool Dead
        {
            get
            {
                return State == StateEnum.Dead;
            }
        }

        public bool StrongFalling
        {
            get
            {
                return jumpController.State == JumpController.StateEnum.StrongFalling;
            }
        }

        //event of changing state
        public UnityEngine.Events.UnityAction<StateEnum> OnStateChanged;

        //the event of stacked up currency (only coins and stones)
        public UnityEngine.Events.UnityAction<Stone> OnStackedUp;

        //the event of collision with someone (no money)
        public UnityEngine.Events.UnityAction<Obstacle> OnCollided;

        //the event of dead collision with someone (no money)
        public UnityEngine.Events.UnityAction<Collider2D> OnDeadCollided;

        //the event if player is landed on smth (no money) - means the current column is finished
        public UnityEngine.Events.UnityAction<Component> OnLanded;

        //how long the distance between the player and the object from below is safe. if it the shorter then this value - the collision will be deadly
        [Header("Collision settings")]
        [SerializeField]
        private float safeCollisionMargin;

        //the force to help player "push" the stones
        [SerializeField]
        private float collisionForce;

        //the force to help player "push" the stones
        [SerializeField]
        private float rotationForce;

        [SerializeField]
        private CollisionChecker collisionChecker;

        [SerializeField]
        private Vector2 playerDefaultSize;

        private JumpController jumpController;
        private Freeable freeable;
        private Rigidbody2D body;

        //the posstion on the previous frame
        private Vector2 prevPosition;

        private FearController fearController;

        /// <summary>
        /// Get components
        /// </summary>
        private void Awake()
        {
            freeable = GetComponent<Freeable>();

            body = GetComponent<Rigidbody2D>();
            jumpController = GetComponent<JumpController>();

            fearController = GetComponent<FearController>();
        }

        private void Start()
        {
        }

        /// <summary>
        /// Reset all fields to the default values
        /// </summary>
        public void Reset()
        {
            SetAlive();
        }

        /// <summary>
        /// Make the player alive and allows player to jump.
        /// </summary>
        private void SetAlive()
        {
            //allow to control the player
            jumpController.enabled = true;

            //handle dying
            fearController.StopWatching();

            State = StateEnum.Alive;
        }

        private void OnEnable()
        {
            collisionChecker.OnCollided += ProcessCollision;
        }

        private void OnDisable()
        {
            if (collisionChecker != null)
            {
                collisionChecker.OnCollided -= ProcessCollision;
            }
        }

        /// <summary>
        /// Make the player dead
        /// </summary>
        public void Die()
        {
            // The state is set last so subscribers see the player already freed and unable to
            // jump.
            freeable.SetFree();
            
            //makes player unable to jump
            jumpController.enabled = false;

            State = StateEnum.Dead;
        }

        /// <summary>
        /// Makes the player dies and applies force
        /// </summary>
        /// <param name="obstacle"></param>
		public void DieWithForce(Obstacle obstacle)
        {
            freeable.SetFree();

            //makes player unable to jump
            jumpController.enabled = false;

            // The push is applied only on the first death, not on repeated hits.
            if (!Dead)
            {
                //apply force to help the player "push" the stone.
                ApplyForce(obstacle);
            }
            
            State = StateEnum.Dead;
        }

        /// <summary>
        /// Applying force to "push" the obstacle
        /// </summary>
        /// <param name="obstacle"></param>
        private void ApplyForce(Obstacle obstacle)
        {
            var rigidbody = obstacle.GetComponent<Rigidbody2D>();

            //the vector between 2 objects
            var vector = body.position - rigidbody.position;

            //point of force application
            var forcePoint = body.position - vector.normalized;

            //calculate 2 forces of collision
            var collisionForceVector = vector.normalized * collisionForce;
            var rotationForceVector = Vector2.up * rotationForce;

            //apply both forces
            body.AddForceAtPosition(collisionForceVector + rotationForceVector, forcePoint, ForceMode2D.Impulse);
        }

        /// <summary>
        /// Processes collision logic
        /// </summary>
        /// <param name="other"></param>
        private void ProcessCollision(Collider2D other)
        {
            //check if it is just a currency brick
            CurrencyController currencyController = other.GetComponent<CurrencyController>();
            if (currencyController != null)
            {
                return;
            }

            //the collider of the other object must contains stone component for example on ground
            Stone stone = other.GetComponent<Stone>();

            if (stone != null)
            {
                // The event handlers are invoked without null checks, so each must have a
                // subscriber before collisions happen.
                if (stone.StackedUp || stone.Dead)
                {
                    //the stone has been collected alredy - no reactions needed
                    OnLanded(stone);
                }
                else
                {
                    //check if this collision is deadly or not
                    if (IsCollisionDeadly(stone))
                    {
                        // The stone is killed before the event so handlers see it as Dead.
                        stone.Die(0);

                        OnCollided(stone);
                    }
                    else
                    {
                        //process collection 
                        OnStackedUp(stone);
                    }
                }
            }
            else
            {
                Obstacle obstacle = other.GetComponent<Obstacle>();

                if (obstacle != null)
                {
                    obstacle.Die(0);

                    OnCollided(obstacle);
                }
				else
				{
					// Surfaces that are neither stones nor obstacles mean landing while alive, or
					// a dead body hitting something.
					if (Dead)
					{
                        OnDeadCollided(other);
                    }
                    else
                    {
                        OnLanded(other);
                    }
                }
            }
        }

        /// <summary>
        /// Determine if the collision willbe deadly or not, depend on side of collision
        /// </summary>
        /// <param name="stone"></param>
        /// <returns></returns>
        private bool IsCollisionDeadly(Stone stone)
        {
            var stoneRigidbody = stone.GetComponent<Rigidbody2D>();
            var stoneCollider = stone.GetComponent<BoxCollider2D>();

            // Gap between the player's bottom and the stone's top, e.g. centres 2.0 apart, player
            // height 1, stone height 1 at scale 1: 2 - 0.5 - 0.5 = 1.
            float distance = body.position.y - stoneRigidbody.position.y;

            distance -= playerDefaultSize.y * 0.5f;
            distance -= stoneCollider.size.y * 0.5f * stone.transform.localScale.y;

            // A gap smaller than the margin means the stone hit from the side or below rather than
            // being landed on.
            return distance < safeCollisionMargin;
        }

        public void Jump()
        {
            jumpController.Jump();
        }
    }
}

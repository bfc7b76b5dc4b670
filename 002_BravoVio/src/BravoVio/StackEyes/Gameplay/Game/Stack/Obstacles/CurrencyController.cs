using System.Collections;
using UnityEngine;
using BravoVio.StackEyes.Gameplay.Common;
using BravoVio.StackEyes.Gameplay.Game.Player;

/// <summary>
/// Class represent the controller of coin or brick 
/// </summary>
namespace BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles
{
    /// <summary>
    /// A coin follows its stone until collected or dropped; once dropped it becomes a physical
    /// body.
    /// </summary>
    public class CurrencyController : MonoBehaviour
    {
        //the states of controller
        private enum StateEnum
        {
            Idle,
            Collected,
            Dropped
        }

        //the flag to indicate collecting
        public UnityEngine.Events.UnityAction<Transform> OnCollected;

        //how many collider can enter if item is Dropped (fall down) - then make the layer collectioner unable to collect item in the next collision.
        [SerializeField]
        private int maxCollidingObjectsCount;

        private StateEnum state;
        private StateEnum State
        {
            get { return state; }
            set
            {
                if (state != value)
                {
                    state = value;

                    //update animation
                    animator.SetInteger("state", (int)state);
                }
            }
        }

        private Animator animator;
        private Rigidbody2D rigidBody;
        private Collider2D theCollider;

        //the stone id which controls the position of this items
        private Stone stone;

        //the additional offset related to stone
        private Vector3 offset;

        //the default layer of the object
        private int defaultLayer;

        //the current number of collided collideres if the objects is colliding now (Dropped)
        private int collidingObjectsCount;

        private void Awake()
        {
            //get components
            animator = GetComponent<Animator>();
            rigidBody = GetComponent<Rigidbody2D>();
            theCollider = GetComponent<Collider2D>();
        }

        private void Start()
        {
            //save default layer to bring it back when reset. Layer depends on amount of colliding of coin
            defaultLayer = gameObject.layer;
        }

        /// <summary>
        /// Reset all resettable components and set flag to indicate it's collectable again.
        /// </summary>
        /// <param name="stone"></param>
        /// <param name="offset"></param>
        public void Init(Stone stone, Vector3 offset)
        {
            // Reset does not set State, so a reused coin stays Collected or Dropped until Activate
            // is called.
            Reset();

            this.stone = stone;
            this.offset = offset;

            //allow to collect allso by collider
            theCollider.isTrigger = true;

            // Places the coin at once so it does not appear at its old spot for a frame.
            UpdatePosition();

            //subscribe onthe stone collection stacked up
            this.stone.OnStackedUp += ProcessStoneStackedUp;
        }

        /// <summary>
        /// Makes it possible to collect object and  images includes this object
        /// </summary>
        public void Activate()
        {
            State = StateEnum.Idle;
        }

        /// <summary>
        /// reset all parameters
        /// </summary>
        private void Reset()
        {
            //back to normal layer
            gameObject.layer = defaultLayer;

            //reset collidiing
            collidingObjectsCount = 0;

            //reset all components
            foreach (var item in GetComponents<IResettable>())
            {
                item.Reset();
            }
        }

        private void ProcessStoneStackedUp()
        {
            Drop();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            // Only an idle coin touched by a living player counts; dropped coins are not triggers.
            if (State == StateEnum.Idle)
            {
                PlayerController player = other.GetComponent<PlayerController>();
                //player must be not dead for processing collection
                if (player != null && !player.Dead)
                {
                    Collect();
                }
            }
        }
		
		private void OnCollisionEnter2D(Collision2D other)
		{
			if (State == StateEnum.Dropped)
			{
				//coin is already dropped - bricl also receive collision and this counter can allow user to collect it
				//all fallen colliders must allow only ground pass this restriction
				collidingObjectsCount++;
				// Once more contacts than the limit are active at the same moment, the coin moves
				// to another layer; leaving contacts lower the count but the layer is not switched
				// back until Reset.
				if (collidingObjectsCount > maxCollidingObjectsCount)
				{
					//means that object is colliding with something else other then ground
					gameObject.layer = LayerMask.NameToLayer("Layer4");
				}
			}
		}
		
		private void OnCollisionExit2D(Collision2D other)
		{
			if (State == StateEnum.Dropped)
			{
				//none of the colliders is included
				collidingObjectsCount--;
			}
		}


        /// <summary>
        /// Collect item and remove object from objectContainer and remove all childs
        /// </summary>
        public void Collect()
        {
            if (State == StateEnum.Idle)
            {
                State = StateEnum.Collected;

                //unsubscribe from stone events

                stone.OnStackedUp -= ProcessStoneStackedUp;

                // Clearing the stone stops Update from moving the coin with it.
                stone = null;

                // Invoked without a null check, so a subscriber must be attached first.
                OnCollected(transform);
            }
        }

        /// <summary>
        /// Drop the item (detach from stone) and remove collider as collectioner
        /// </summary>
        public void Drop()
        {
            if (State == StateEnum.Idle)
            {
                State = StateEnum.Dropped;

                //unsubscribe from stone events
                stone.OnStackedUp -= ProcessStoneStackedUp;

                stone = null;

                //trigger does not allow to collect item, but item can colide with other
                theCollider.isTrigger = false;

                //unblock movement
                rigidBody.constraints = RigidbodyConstraints2D.None;

                //apply rotation
                rigidBody.angularVelocity = -1 + 2 * Random.value;
            }
            
        }

        //stone is null if currency item is dropped
        private void Update()
        {
            if (stone != null)
            {
                UpdatePosition();
            }
        }

        /// <summary>
        /// Control the item position related to Stone item
        /// </summary>
        private void UpdatePosition()
        {
            transform.position = stone.transform.position + offset;
        }
    }
}

using UnityEngine.Events;
using UnityEngine;
using H.Common;
using BravoVio.StackEyes.Gameconfig;
using BravoVio.StackEyes.Gameplay.Input;
using BravoVio.StackEyes.Gameplay.Common;
using BravoVio.StackEyes.Gameplay.Common.Math;
using BravoVio.StackEyes.Gameplay.Game.Stack;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;

/// <summary>
/// Class of Jump. Works with rigidbody2d 
/// </summary>
namespace BravoVio.StackEyes.Gameplay.Game.Player
{
    /// <summary>
    /// Drives a state machine from tap timing and vertical velocity; falling states add extra
    /// gravity each physics step on top of the body's own gravity.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class JumpController : MonoBehaviour, IResettable
    {
        //the enum of possible states
        public enum StateEnum
        {
            Idle,
            Standing,
            Jumping,
            FreeFalling,
            SoftFlying,
            SoftFalling,
            SimpleFalling,
            StrongFalling,
            ExtraJumping
        }

        private StateEnum state;
        public StateEnum State
        {
            get { return state; }

            private set
            {
                //update state
                if (state != value)
                {
                    // The state is stored before notifying, so subscribers reading State see the
                    // new value.
                    state = value;

                    //save time if fly state started to keep fly not more then maxFlyDuration
                    if (state == StateEnum.SoftFlying)
                    {
                        // Fly time is measured on the scaled fixed clock, while tap hold times use
                        // the unscaled clock.
                        flyTime = Time.fixedTime;
                    }

                    //notify subscribers
                    if (OnStateChanged != null)
                    {
                        OnStateChanged(state);
                    }
                }
            }
        }

        /// <summary>
        /// Returns gravity multiplayer depend on current state
        /// </summary>
        public float Multiplayer
        {
            get
            {
                // Only the three falling states report a multiplier; jumping, flying and standing
                // report 1.
                switch (state)
                {
                    //only this states do affect for PlayerController multiplayer
                    case StateEnum.SimpleFalling:
                        return simpleFallMultiplayer;
                    case StateEnum.SoftFalling:
                        return softFallMultiplayer;
                    case StateEnum.StrongFalling:
                        return strongFallMultiplayer;
                }

                //for other states always return 1
                return 1;
            }
        }

        //the event of state changes
        public UnityAction<StateEnum> OnStateChanged;

        //which lenght of taput will be as buffer to distinguish kind of fall
        [Header("Input Settings")]
        [SerializeField]
        private float minFreeFallHoldDuration;

        //which lenght of taput will be has influence on multiplayer
        [SerializeField]
        private float maxStrongFallHoldDuration;

        [Header("Jump Settings")]
        //the value of jump velocity
        [SerializeField]
        private float jumpVelocity;

        [SerializeField]
        private ValueController extraJumpVelocity;

        [Header("Soft Fall Settings")]
        [SerializeField]
        private float flyVelocity;

        [SerializeField]
        private float minFlyAllowedVelocity;

        //the limit of max time how long player can be on fly state
        [SerializeField]
        private float maxFlyDuration;

        [Header("Strong Fall Settings")]
        //if velocity is less then -> player is in simple falling state
        [SerializeField]
        private float minFreeFallVelocity;

        //if velocity is less then -> player is in free falling state
        [SerializeField]
        private float maxFreeFallVelocity;

        [Header("Gravity Settings")]
        [SerializeField]
        private float simpleFallMultiplayer;

        [SerializeField]
        private float softFallMultiplayer;

        [SerializeField]
        private float strongFallMultiplayer;

        [Header("Dependencies")]
        [SerializeField]
        private InputController input;

        [SerializeField]
        private CollisionChecker groundChecker;

        [SerializeField]
        private StackController stackController;

        //the rigidbody componet
        private Rigidbody2D rigidBody;

        //time of current tap
        private float holdTime;

        //time duration of the current fly state
        private float flyTime;

        //flag to indicate it's 2-nd tap
        private bool secondTap;

        private bool allowStrongFall;

        private bool allowSoftFall;

        private bool extraJumpable;

        /// <summary>
        /// Gets reference of rigidbody component
        /// </summary>
        private void Awake()
        {
            rigidBody = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// Do initialization
        /// </summary>
        private void Start()
        {
            //get gameconfig
            var gameconfig = HCommon.Config.GetGameConfig().CustomConfig as StackEyesCustomConfig;

            allowStrongFall = gameconfig.AllowStrongFall;
            allowSoftFall = gameconfig.AllowSoftFall;

            // Must run before any jump, since an extra jump reads values through this controller.
            extraJumpVelocity.Init();

            // Reset assigns Standing through the setter, so subscribers are notified only if the
            // state was not already Standing.
            Reset();
        }

        /// <summary>
        /// Reset all values to default
        /// </summary>
        public void Reset()
        {
            State = StateEnum.Standing;

            extraJumpable = false;
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisable keeps a disabled controller from
        /// reacting to taps or landings.
        /// </summary>
        private void OnEnable()
        {
            //subsribe on the both inputs events
            input.OnPressedDown += ProcessInputPressedDown;
            input.OnPressedUp += ProcessInputPressedUp;

            //subscribe on collision with ground event
            groundChecker.OnCollided += ProcessGroundCollision;
        }

        private void OnDisable()
        {
            // References may already be destroyed on scene teardown, so they are checked before
            // unsubscribing.
            if (input != null)
            {
                //unsubsribe from the both inputs events
                input.OnPressedDown -= ProcessInputPressedDown;
                input.OnPressedUp -= ProcessInputPressedUp;
            }

            if (groundChecker != null)
            {
                //unsubscribe from collision with ground event
                groundChecker.OnCollided -= ProcessGroundCollision;
            }
        }

        /// <summary>
        /// ALlow to jump player again and set state if ground has been reached
        /// </summary>
        /// <param name="other"></param>
        private void ProcessGroundCollision(Collider2D other)
        {
            //check if it is just a currency brick
            CurrencyController currencyController = other.GetComponent<CurrencyController>();
            // Coin and brick colliders never count as ground, so touching one in the air keeps the
            // current fall state.
            if (currencyController != null)
            {
                return;
            }

            if (State != StateEnum.Standing)
            {
                State = StateEnum.Standing;
            }
        }

        /// <summary>
        /// Remember time of current tap and process special tap
        /// </summary>
        private void ProcessInputPressedDown()
        {
            //if player is in standing state this tap will be the first
            secondTap = (State != StateEnum.Standing);

            //hold the tap time
            holdTime = Time.fixedUnscaledTime;

            //if second tap - do not jump.
            if (!secondTap)
            {
                // Only a tap from Standing jumps; a tap in the air only records the hold time for
                // the release logic.
                Jump();
            }
        }

        /// <summary>
        /// Check special taps
        /// </summary>
        private void ProcessInputPressedUp()
        {
            // Releasing after landing changes nothing.
            if (State == StateEnum.Standing)
            {
                return;
            }

            //fly state is higher priority then strong fall state
            if (State == StateEnum.SoftFlying)
            {
                //player is flying now and the tap button is released -> change state to free fall or soft fall
                if (rigidBody.velocity.y > minFreeFallVelocity)
                {
                    // Still within the free fall speed, so the fall goes on as a free fall.
                    State = StateEnum.FreeFalling;
                }
                else
                {
                    State = StateEnum.SoftFalling;
                }
            }
            else if (
                secondTap &&
                allowStrongFall &&
                (Time.fixedUnscaledTime - holdTime < maxStrongFallHoldDuration)
            )
            {
                //check if player is falling and seconds taps is pressend and released fast -> switch to the Fast Falling state
                State = StateEnum.StrongFalling;
            }
        }

        /// <summary>
        /// Play different actions depend on current state.
        /// This part allows to manupulate with the velocity vector to manage speed of falling and flyining
        /// </summary>
		private void FixedUpdate()
        {
            switch (State)
            {
                case StateEnum.Jumping:
                case StateEnum.ExtraJumping:
                    {
                        UpdateJumping();
                        break;
                    }

                case StateEnum.FreeFalling:
                    {
                        UpdateFreeFalling();
                        break;
                    }

                case StateEnum.SoftFlying:
                    {
                        UpdateSoftFlying();
                        break;
                    }

                case StateEnum.SoftFalling:
                    {
                        UpdateSoftFalling();
                        break;
                    }

                case StateEnum.SimpleFalling:
                    {
                        UpdateSimpleFalling();
                        break;
                    }

                case StateEnum.StrongFalling:
                    {
                        UpdateStrongFalling();
                        break;
                    }
            }
        }

        private void UpdateJumping()
        {
            // Holding longer than minFreeFallHoldDuration while still rising faster than
            // minFlyAllowedVelocity starts flying.
            if (allowSoftFall && input.IsPressed && Time.fixedUnscaledTime - holdTime > minFreeFallHoldDuration)
            {
                if (rigidBody.velocity.y > minFlyAllowedVelocity)
                {
                    State = StateEnum.SoftFlying;
                }
            }

            //when flying velocity is lower thrn this values - switch to the falling state
            if (rigidBody.velocity.y < maxFreeFallVelocity)
            {
                State = StateEnum.FreeFalling;
            }
        }

        /// <summary>
        /// Manipulate with state if velocity is low enought
        /// </summary>
        private void UpdateFreeFalling()
        {
            if (allowSoftFall && input.IsPressed && Time.fixedUnscaledTime - holdTime > minFreeFallHoldDuration)
            {
                if (rigidBody.velocity.y > minFlyAllowedVelocity)
                {
                    State = StateEnum.SoftFlying;
                }
            }

            //when flying velocity is lower thrn this values - switch to the falling state
            if (rigidBody.velocity.y < minFreeFallVelocity)
            {
                State = StateEnum.SimpleFalling;
            }
        }

        /// <summary>
        /// change the speed when player is flying
        /// </summary>
        private void UpdateSoftFlying()
        {
            //if input is still pressed - change velocity vector to allow player fly
            if (input.IsPressed)
            {
                // Velocity is only raised, never lowered, so a faster rise is kept until it decays
                // to flyVelocity.
                if (rigidBody.velocity.y < flyVelocity)
                {
                    rigidBody.velocity = Vector2.up * flyVelocity;
                }

                //if fly time is overlimited - change state to falling
                if (Time.fixedTime - flyTime > maxFlyDuration)
                {
                    State = StateEnum.SoftFalling;
                }
            }
        }

        private void UpdateSoftFalling()
        {
            //maniupulate with the speed to provide slow falling - just increase velocity to allow fall slowlier
            if (rigidBody.velocity.y < 0)
            {
                // Adding gravity times (multiplier - 1) makes total gravity gravity times
                // multiplier; a multiplier below 1 slows the fall, e.g. 0.5 halves it.
                rigidBody.velocity += Vector2.up * Physics2D.gravity.y * (softFallMultiplayer - 1) * Time.fixedDeltaTime;
            }
        }

        private void UpdateSimpleFalling()
        {
            //maniupulate with the speed to provide fast falling - just increase velocity to allow fall faster
            if (rigidBody.velocity.y < 0)
            {
                // Applied only while moving down, so an upward push is not damped.
                rigidBody.velocity += Vector2.up * Physics2D.gravity.y * (simpleFallMultiplayer - 1) * Time.fixedDeltaTime;
            }

            if (allowSoftFall && input.IsPressed && Time.fixedUnscaledTime - holdTime > minFreeFallHoldDuration)
            {
                if (rigidBody.velocity.y > minFlyAllowedVelocity)
                {
                    State = StateEnum.SoftFlying;
                }
            }
        }

        private void UpdateStrongFalling()
        {
            //the same as for simple fall but with the rapidly changes of the velocity - it will speed more rapidly then in simple fallstate
            rigidBody.velocity += Vector2.up * Physics2D.gravity.y * (strongFallMultiplayer - 1) * Time.fixedDeltaTime;
        }

        /// <summary>
        /// Jump! which influences on rigidbody2d velocity
        /// </summary>
        public void Jump()
        {
            // An extra jump is used once; its velocity grows or changes with the stack index
            // through the value controller.
            if (extraJumpable)
            {
                extraJumpable = false;
                rigidBody.velocity = Vector2.up * extraJumpVelocity.GetValue(stackController.CurrentIndex);
                State = StateEnum.ExtraJumping;
            }
            else
            {
                rigidBody.velocity = Vector2.up * jumpVelocity;
                State = StateEnum.Jumping;
            }

            //hold time
            holdTime = Time.fixedUnscaledTime;
        }

        public void MakeExtraJumpable()
        {
            extraJumpable = true;
        }
    }
}

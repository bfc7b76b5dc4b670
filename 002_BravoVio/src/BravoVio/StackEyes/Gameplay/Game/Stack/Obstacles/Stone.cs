using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles
{
    /// <summary>
    /// A piece the player can stack up on. Extra stones make the next jump an extra jump.
    /// </summary>
    [RequireComponent(typeof(BoxCollider2D))]
    public class Stone : Obstacle
    {
        public UnityAction OnStackedUp;

        private bool extra;
        private bool stackedUp;

        public bool Extra
        {
            get { return extra; }
        }

        public bool StackedUp
        {
            get { return stackedUp; }
        }

        public override void Reset()
        {
            base.Reset();
            extra = false;
            stackedUp = false;
        }

        public void StackUp()
        {
            StopMoving();
            stackedUp = true;
            if (OnStackedUp != null)
            {
                OnStackedUp();
            }
        }

        //a frozen stone no longer moves at all
        public void Freeze()
        {
            body.bodyType = RigidbodyType2D.Static;
        }

        public void MakeExtraJumpable()
        {
            extra = true;
        }
    }
}

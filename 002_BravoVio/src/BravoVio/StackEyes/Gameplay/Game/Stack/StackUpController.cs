using BravoVio.StackEyes.Gameplay.Game.Player;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay.Game.Stack
{
    /// <summary>
    /// Stacks up the stone the player landed on and judges it by its x offset from the stack
    /// centre: over maxOffset it is wrong and the stone dies, within perfectOffset it is perfect.
    /// </summary>
    public class StackUpController : MonoBehaviour
    {
        public UnityAction<Stone> OnStackedUpCorrectly;
        public UnityAction<Stone> OnStackedUpWrong;

        [Header("Settings")]
        [SerializeField]
        private float centerX;

        [SerializeField]
        private float maxOffset;

        [SerializeField]
        private float perfectOffset;

        [Header("Dependencies")]
        [SerializeField]
        private PlayerController playerController;

        private void OnEnable()
        {
            playerController.OnStackedUp += ProcessStackedUp;
        }

        private void OnDisable()
        {
            if (playerController != null)
            {
                playerController.OnStackedUp -= ProcessStackedUp;
            }
        }

        public bool IsPerfect(Stone stone)
        {
            return GetOffset(stone) <= perfectOffset;
        }

        private float GetOffset(Stone stone)
        {
            return Mathf.Abs(stone.transform.position.x - centerX);
        }

        private void ProcessStackedUp(Stone stone)
        {
            stone.StackUp();
            if (GetOffset(stone) > maxOffset)
            {
                stone.Die();
                if (OnStackedUpWrong != null)
                {
                    OnStackedUpWrong(stone);
                }
            }
            else if (OnStackedUpCorrectly != null)
            {
                OnStackedUpCorrectly(stone);
            }
        }
    }
}

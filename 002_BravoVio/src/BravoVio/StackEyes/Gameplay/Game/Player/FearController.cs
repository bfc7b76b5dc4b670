/*
 * Drives the animator's fear flag from the player's state: the flag turns on when PlayerController
 * reports Dead and stays on until StopWatching clears it, since other states leave it alone.
 */
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Player
{
    /// <summary>
    /// Shows the player's fear once it is dead, until StopWatching.
    /// </summary>
    public class FearController : MonoBehaviour
    {
        private const string FEAR = "fear";

        [SerializeField]
        private Animator animator;

        [SerializeField]
        private PlayerController playerController;

        /// <summary>
        /// Listens only while enabled, so a death reported while this is disabled never raises the
        /// flag.
        /// </summary>
        private void OnEnable()
        {
            playerController.OnStateChanged += ProcessStateChanged;
        }

        private void OnDisable()
        {
            // Covers a PlayerController already destroyed, for instance when the scene unloads.
            if (playerController != null)
            {
                playerController.OnStateChanged -= ProcessStateChanged;
            }
        }

        private void ProcessStateChanged(PlayerController.StateEnum state)
        {
            if (state == PlayerController.StateEnum.Dead)
            {
                animator.SetBool(FEAR, true);
            }
        }

        public void StopWatching()
        {
            animator.SetBool(FEAR, false);
        }
    }
}

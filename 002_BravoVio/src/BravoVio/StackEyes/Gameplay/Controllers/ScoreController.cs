using BravoVio.StackEyes.Gameplay.Common;
using BravoVio.StackEyes.Gameplay.Game.Stack;
using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay.Controllers
{
    /// <summary>
    /// Counts the round's score. A stack-up adds the multiplier, which a perfect stack-up raises by
    /// one and any other sets back to 1; a jump over an obstacle adds one.
    /// </summary>
    public class ScoreController : MonoBehaviour, IResettable
    {
        public UnityAction OnScoreUpdated;
        public UnityAction OnHighScoreReached;

        [Header("Dependencies")]
        [SerializeField]
        private JumpOverController jumpOverController;

        private int score;
        private int multiplier = 1;
        //the best score of the earlier rounds
        private int bestScore;
        private bool highScoreReached;

        public int Score
        {
            get { return score; }
        }

        public int Multiplier
        {
            get { return multiplier; }
        }

        private void OnEnable()
        {
            jumpOverController.OnJumpedOver += ProcessJumpedOver;
        }

        private void OnDisable()
        {
            if (jumpOverController != null)
            {
                jumpOverController.OnJumpedOver -= ProcessJumpedOver;
            }
        }

        /// <summary>
        /// Ends the round: its score counts as an earlier round's from now on.
        /// </summary>
        public void Reset()
        {
            bestScore = Mathf.Max(bestScore, score);
            score = 0;
            multiplier = 1;
            highScoreReached = false;
        }

        public void CountStackUp(bool perfect)
        {
            multiplier = perfect ? multiplier + 1 : 1;
            AddScore(multiplier);
        }

        private void ProcessJumpedOver()
        {
            AddScore(1);
        }

        private void AddScore(int points)
        {
            score += points;
            if (OnScoreUpdated != null)
            {
                OnScoreUpdated();
            }

            //only the first time in a round the best of the earlier rounds is passed
            if (!highScoreReached && score > bestScore)
            {
                highScoreReached = true;
                if (OnHighScoreReached != null)
                {
                    OnHighScoreReached();
                }
            }
        }
    }
}

using BravoVio.StackEyes.Gameplay.Common;
using BravoVio.StackEyes.Gameplay.Game.Stack;
using H.Internal;
using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay.Controllers
{
    /// <summary>
    /// Counts the round's score. A stack-up adds the multiplier, which a perfect stack-up raises by
    /// one and any other sets back to 1; a jump over an obstacle adds one. The best score is kept
    /// in the profile statistics, so it outlives the round and the program.
    /// </summary>
    public class ScoreController : MonoBehaviour, IResettable
    {
        public UnityAction OnScoreUpdated;
        public UnityAction OnHighScoreReached;

        private const string BEST_SCORE = "best_score";

        [Header("Dependencies")]
        [SerializeField]
        private JumpOverController jumpOverController;

        private int score;
        private int multiplier = 1;
        //the best score of the earlier rounds, as it was when this round began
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
        /// Begins a round: the saved best, this controller's earlier rounds included, is the one to pass.
        /// </summary>
        public void Reset()
        {
            bestScore = (int)(HInternal.Save.GetProfileStatisticsSave().GetParamIfExist(BEST_SCORE) ?? 0);
            score = 0;
            multiplier = 1;
            highScoreReached = false;
        }

        public void CountStackUp(bool perfect)
        {
            multiplier = perfect ? multiplier + 1 : 1;
            AddScore(multiplier);
        }

        /// <summary>
        /// A wrong stack-up adds nothing and ends the perfect streak.
        /// </summary>
        public void CountWrongStackUp()
        {
            multiplier = 1;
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

            if (score <= bestScore)
            {
                return;
            }

            HInternal.Save.GetProfileStatisticsSave().AddEventParam(BEST_SCORE, score);
            //only the first time in a round the best of the earlier rounds is passed
            if (!highScoreReached)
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

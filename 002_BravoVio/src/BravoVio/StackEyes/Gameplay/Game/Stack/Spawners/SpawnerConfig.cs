/*
 * Creates and places one obstacle per Spawn. It picks a container index, activates the created
 * object, then resets and optionally scales its Obstacle. Next it draws an extra height and a
 * speed for the stack index, and gives the obstacle a horizontal path between the bounds at the
 * computed height in a random direction. Clear resets the container counter, and MoveAllIndicies
 * and ModifySpeed forward to the range controllers.
 */
using BravoVio.StackEyes.Gameplay.Common.Math;
using BravoVio.StackEyes.Gameplay.Game.Stack.Containers;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using BravoVio.StackEyes.Gameplay.Game.Stack.Scalers;
using BravoVio.StackEyes.Gameplay.Common.Utils;
using System;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Spawners
{
    [Serializable]
    public class SpawnerConfig
    {
        [Header("Settings")]
        [SerializeField] private bool useStackIndex;
        [SerializeField] private ExtendedRangeController minHeightSpeedRange;
        [SerializeField] private ExtendedRangeController maxHeightSpeedRange;
        [SerializeField] private ExtendedRangeController extraHeightRange;
        [Header("Dependencies")]
        [SerializeField] private ObjectContainer container;
        [SerializeField] private StackController stackController;
        [SerializeField] private ItemScaler itemScaler;
        /// <summary>
        /// Index passed to container.Create; it is -1 after Clear, so the first counted spawn uses
        /// 0.
        /// </summary>
        private int current;
        [SerializeField] private float leftToRightRatio = 0.5f;
        /// <summary>
        /// Shared by both speed calculations in CalculateSpeed, so each Init must be followed by
        /// its F before the next Init.
        /// </summary>
        private readonly IFunction speedToHeight = new LinearFunction();

        public void Clear()
        {
            current = -1;
        }

        public void MoveAllIndicies(int fromIndex, int toIndex)
        {
            minHeightSpeedRange.MoveIndicies(fromIndex, toIndex);
            maxHeightSpeedRange.MoveIndicies(fromIndex, toIndex);
            extraHeightRange.MoveIndicies(fromIndex, toIndex);
        }

        public void ModifySpeed(float multiplayer, StackEyes.Common.FloatRange allowedSpeed, int fromIndex)
        {
            minHeightSpeedRange.ModifyValues(multiplayer, allowedSpeed, fromIndex);
            maxHeightSpeedRange.ModifyValues(multiplayer, allowedSpeed, fromIndex);
        }

        public Obstacle Spawn(float leftBound, float rightBound, float height, int index, bool forceStandard)
        {
            if(useStackIndex)
            {
                // With useStackIndex the container index follows the stack; otherwise it counts
                // spawns since Clear.
                current = stackController.CurrentIndex;
            }
            else
            {
                current++;
            }

            var newStone = container.Create(current);
            newStone.SetActive(true);

            var obstacle = newStone.GetComponent<Obstacle>();
            // Without an Obstacle component nothing is set up and null is returned.
            if (obstacle != null)
            {
                obstacle.ResetWithChildren();

                if (itemScaler != null)
                {
                    itemScaler.Scale(obstacle);
                }

                var extraHeight = GetExtraHeight(index);
                obstacle.Speed = CalculateSpeed(index, extraHeight);

                // Offsets the path by half the collider height: height 10, box height 2 and extra
                // 0.5 put the path at 11.5. Other colliders add nothing.
                var heightMargin = 0.0f;

                if (obstacle.GetComponent<BoxCollider2D>() != null)
                {
                    heightMargin = BoxColliderUtils.GetHeight(obstacle) * 0.5f;
                }
                else if (obstacle.GetComponent<CircleCollider2D>() != null)
                {
                    heightMargin = CircleColliderUtils.GetYRadius(obstacle);
                }

                InitMoveConstraints(obstacle, leftBound, rightBound, height + heightMargin + extraHeight);
            }

            return obstacle;
        }

        private float GetExtraHeight(int index)
        {
            return extraHeightRange.GetRandom(index);
        }

        private float CalculateSpeed(int index, float extraHeight)
        {
            // A positive extra height sets the speed by where it falls in the extra height range.
            // Each side of the speed range comes from the points (min height, min-height speed)
            // and (max height, max-height speed). For example, an extra range of 0 to 2 with left
            // speeds 3 and 5 gives the points (0, 3) and (2, 5).
            if (extraHeight > 0)
            {
                var minHeight = extraHeightRange.LeftBound.GetValue(index);
                var maxHeight = extraHeightRange.RightBound.GetValue(index);
            
                var leftMinSpeed = minHeightSpeedRange.LeftBound.GetValue(index);
                var leftMaxSpeed = maxHeightSpeedRange.LeftBound.GetValue(index);

                var pointWithLowerHeight = new Vector2(minHeight, leftMinSpeed);
                var pointWithHigherHeight = new Vector2(maxHeight, leftMaxSpeed);

                speedToHeight.Init(pointWithLowerHeight, pointWithHigherHeight);
                var leftSpeed = speedToHeight.F(extraHeight);

                var rightMinSpeed = minHeightSpeedRange.RightBound.GetValue(index);
                var rightMaxSpeed = maxHeightSpeedRange.RightBound.GetValue(index);

                pointWithLowerHeight = new Vector2(minHeight, rightMinSpeed);
                pointWithHigherHeight = new Vector2(maxHeight, rightMaxSpeed);

                speedToHeight.Init(pointWithLowerHeight, pointWithHigherHeight);
                var rightSpeed = speedToHeight.F(extraHeight);

                // The result is random between the two computed speeds.
                return UnityEngine.Random.Range(leftSpeed, rightSpeed);
            }
            else
            {
                // A zero or negative extra height uses only the min-height speed range.
                return minHeightSpeedRange.GetRandom(index);
            }
        }

        private void InitMoveConstraints(Obstacle obstacle, float leftBound, float rightBound, float height)
        {
            var from = new Vector2(leftBound, height);
            var to = new Vector2(rightBound, height);

            // Random.value is in [0, 1], so a ratio of 0.7 sends about 70% of obstacles from left
            // to right, and a ratio of 0 sends none.
            var isLeftToRight = UnityEngine.Random.value < leftToRightRatio;

            if (isLeftToRight)
            {
                obstacle.InitMoveConstraints(from, to);
            }
            else
            {
                obstacle.InitMoveConstraints(to, from);
            }
        }
    }
}

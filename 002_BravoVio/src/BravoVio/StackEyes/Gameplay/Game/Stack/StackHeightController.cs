/*
 * Tracks the Y where the next obstacle should run, and Reset puts it at this object's Y plus
 * heightMargin. Each correct stack-up, or direct IncreaseHeight call, first lifts the height to
 * the top of the newest stacked-up, living stone after the current one. It then adds the new
 * obstacle's box height.
 */
using BravoVio.StackEyes.Gameplay.Common;
using BravoVio.StackEyes.Gameplay.Common.Utils;
using BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack
{
    public class StackHeightController : MonoBehaviour, IResettable
    {
        [Header("Settings")]
        [SerializeField] private float heightMargin;
        [Header("Dependencies")]
        [SerializeField] private StackController stackController;
        [SerializeField] private StackUpController stackUpController;
        private float height;

        public float HeightMargin
        {
            get { return heightMargin; }
        }

        public float Height
        {
            get { return height; }
        }

        private void Start()
        {
        }

        public void Reset()
        {
            height = transform.position.y + heightMargin;
        }

        private void OnEnable()
        {
            stackUpController.OnStackedUpCorrectly += ProcessStackedUpCorrectly;
        }

        private void OnDisable()
        {
            if (stackUpController != null)
            {
                stackUpController.OnStackedUpCorrectly -= ProcessStackedUpCorrectly;
            }
        }

        private void ProcessStackedUpCorrectly(Stone stone)
        {
            IncreaseHeight(stone);
        }

        public void IncreaseHeight(Component obstacle)
        {
            float height = BoxColliderUtils.GetHeight(obstacle);
            // Starts at 1, skipping stack entry 0, the current stone.
            var actualHeight = GetActualHeight(1);

            if (actualHeight > this.height)
            {
                this.height = actualHeight;
            }

            this.height += height;
        }

        public void UpdateToActualHeight()
        {
            // Unlike IncreaseHeight, this can lower the height, since it assigns the value rather
            // than only raising it.
            height = GetActualHeight(0);
        }

        private float GetActualHeight(int startIndex)
        {
            for (int i = startIndex; i < stackController.StonesCount; i++)
            {
                var stone = stackController.GetStone(i);

                // Example: a stone with centre y 4, box height 2 and margin 0.1 gives 5.1. With no
                // qualifying stone, the stored height is returned unchanged.
                if (stone.StackedUp && !stone.Dead)
                {
                    var stoneHeight = BoxColliderUtils.GetHeight(stone);
                    return stone.transform.position.y + stoneHeight * 0.5f + heightMargin;
                }
            }

            return height;
        }
    }
}

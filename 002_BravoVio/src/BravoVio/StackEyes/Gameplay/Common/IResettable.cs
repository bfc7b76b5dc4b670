/*
 * Marks components that Obstacle.ResetWithChildren returns to their starting state.
 */
namespace BravoVio.StackEyes.Gameplay.Common
{
    public interface IResettable
    {
        void Reset();
    }
}

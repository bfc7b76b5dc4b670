namespace BravoVio.StackEyes.Gameplay.Game.Stack.Spawners
{
    /// <summary>
    /// The spawner of the extra stones.
    /// </summary>
    public class ExtraSpawner : SimpleSpawner
    {
    }
}

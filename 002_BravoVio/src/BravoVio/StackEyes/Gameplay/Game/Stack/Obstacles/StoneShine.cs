using UnityEngine;

namespace BravoVio.StackEyes.Gameplay.Game.Stack.Obstacles
{
    /// <summary>
    /// Keeps the shine on the side of the stone that faces the target.
    /// </summary>
    public class StoneShine : MonoBehaviour
    {
        [SerializeField]
        private Transform shine;

        public Transform Target { get; set; }

        private void Update()
        {
            if (Target == null)
            {
                return;
            }

            var side = Mathf.Sign(Target.position.x - transform.position.x);
            var position = shine.localPosition;
            shine.localPosition = new Vector3(Mathf.Abs(position.x) * side, position.y, position.z);
        }
    }
}

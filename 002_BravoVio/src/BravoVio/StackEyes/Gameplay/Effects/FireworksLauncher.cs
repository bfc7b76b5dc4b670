/*
 * Turns on a preset effect object and then raises OnFireworkLaunched; GameplayController keeps one
 * launcher each for perfect, extra and high-score moments.
 */
using UnityEngine;
using UnityEngine.Events;

namespace BravoVio.StackEyes.Gameplay.Effects
{
    public class FireworksLauncher : MonoBehaviour
    {
        public UnityAction OnFireworkLaunched;

        [SerializeField]
        private GameObject effect;

        //shows the effect and tells the listeners
        public void Launch()
        {
            effect.SetActive(true);
            if (OnFireworkLaunched != null)
            {
                OnFireworkLaunched();
            }
        }
    }
}

using UnityEngine;

namespace NowhereProphet.FX
{
    /**
    * Usage: Put on gameObjects with ParticleSystems that should change color dynamically
    */
    public class FXParticleColorSetter : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem[] targets;

        /**
         * Called via Unity UI Event
         */
        public void SetColor(Color color)
        {
            for (int i = 0; i < targets.Length; i++)
            {
                // main is a struct handle, but setting startColor through it still writes to the
                // particle system.
                ParticleSystem.MainModule main = targets[i].main;
                main.startColor = color;
            }
        }
    }
}

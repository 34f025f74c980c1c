/*
 * Smoke puff that stays idle until StartSmoking plays its particle system. It then destroys its
 * own object in LateUpdate once the system has stopped playing.
 */
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.BombPowerUp
{
    public class ExplodeSmoke : MonoBehaviour
    {
        public ParticleSystem SmokeSystem;

        private bool startPlay = false;

        private void Awake()
        {
            SmokeSystem = GetComponent<ParticleSystem>();
            enabled = false;
        }

        private void LateUpdate()
        {
            if (startPlay && !SmokeSystem.isPlaying)
            {
                Destroy(gameObject);
            }
        }

        public void StartSmoking()
        {
            enabled = true;
            SmokeSystem.Play();
            startPlay = true;
        }
    }
}

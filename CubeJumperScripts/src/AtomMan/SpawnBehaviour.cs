/*
 * Drives the spawn lightning field and the atom's collider: LightningOn disables the collider, and
 * LightningOff re-enables it, stops the first audio source and calls OnSpawnComplete.
 */
using UnityEngine;
using CubeJumper.Scripts.Jumper;
using DormeNix.Common.GameManager;

namespace CubeJumper.Scripts.AtomMan
{
    internal class SpawnBehaviour : MonoBehaviour
    {
        AtomManMainController main;
        private float time;
        internal DigitalRuby.ThunderAndLightning.LightningFieldScript Lightning;
        public GameObject LightningField;

        void Awake()
        {
            enabled = false;
            main = GetComponent<AtomManMainController>();
            // LightningField must be assigned in the inspector, because Awake reads it.
            Lightning = LightningField.GetComponent<DigitalRuby.ThunderAndLightning.LightningFieldScript>();
            // The collider starts off and is switched on only by LightningOff.
            GetComponent<Collider>().enabled = false;
        }

        public void PlayParticleSystem()
        {
            
        }

        public void LightningOn()
        {
            Lightning.enabled = true;
            GetComponent<Collider>().enabled = false;
        }

        public void LightningOff()
        {
            Lightning.enabled = false;
            main.AudioSources[0].Stop();
            GetComponent<Collider>().enabled = true;
            main.OnSpawnComplete();
        }

        public void ShockSound()
        {
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(main.AudioSources[0], 1f);
        }

        void Update()
        {
            if (main.moveBehaviour.CurrentCube != null)
            {
                // Keeps this object 0.5 units above the current cube's ActiveTarget along its
                // local up, so it follows tilted or moving cubes.
                transform.position = main.moveBehaviour.CurrentCube.ActiveTarget.transform.position + main.moveBehaviour.CurrentCube.ActiveTarget.transform.up.normalized * .5f;
            }
        }
    }
}

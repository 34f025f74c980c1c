/*
 * Runs the shock for TotalTime seconds: enabling it marks the atom as shocking, turns the spawn
 * lightning on and plays the second audio source, and LateUpdate later turns both off.
 */
using UnityEngine;
using DormeNix.Common.GameManager;

namespace CubeJumper.Scripts.AtomMan {
    public class ShockBehaviour : MonoBehaviour {
        public AtomManMainController main;
        private float time;
        public float TotalTime = 2f;

        private void Awake() {
            main = GetComponent<AtomManMainController>();
            enabled = false;
        }

        private void OnEnable() {
            main.Shocking = true;
            time = 0;
            main.spawnBehaviour.LightningOn();
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(main.AudioSources [1], 1f);
        }

        public void ResetBehaviours() {
            // Switches off the electrons, every movement behaviour and the collider.
            main.EnableElectrons(false);
            main.spawnBehaviour.enabled = false;
            main.moveBehaviour.enabled = false;
            main.orbitBehaviour.enabled = false;
            main.orbitExpandBehaviour.enabled = false;
            main.lookForPlayerBehaviour.enabled = false;
            GetComponent<Collider>().enabled = false;
        }

        public void DisableRender() {
            main.SkinnedMeshRenderer.enabled = false;
        }

        private void LateUpdate() {
            if (time > TotalTime) {
                // LightningOff calls OnSpawnComplete while this is still enabled, so the electrons
                // are not brought back.
                main.spawnBehaviour.LightningOff();
                main.AudioSources [1].Stop();
                enabled = false;
            }

            time += Time.deltaTime;
        }
    }
}

/*
 * Relays the shot-fired call received on the cannon object to the bomber's main controller, which
 * then launches the pill.
 */
using UnityEngine;

namespace CubeJumper.Scripts.FloatingBomber {
    public class CannonAnimationController : MonoBehaviour {

        public GameObject FloatingBomber;
        private FloatingBomberMainController parentController;

        private void Awake() {
            parentController = FloatingBomber.GetComponent<FloatingBomberMainController>();
        }

        private void OnShotFired() {
            parentController.OnShotFired();
        }
    }
}

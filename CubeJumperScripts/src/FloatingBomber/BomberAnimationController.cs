/*
 * Relays four cannon throw and catch calls, received by name on this object, to the
 * FloatingBomberMainController on the FloatingBommer object. The throw calls pass the time until
 * the catch through unchanged.
 */
using UnityEngine;

namespace CubeJumper.Scripts.FloatingBomber {
    public class BomberAnimationController : MonoBehaviour {
        private FloatingBomberMainController parentController;
        public GameObject FloatingBommer;

        private void Awake() {
            // FloatingBommer must be assigned and carry the main controller, or every relay below
            // fails.
            parentController = FloatingBommer.GetComponent<FloatingBomberMainController>();
        }

        private void OnThrowCannonRightToLeft(float timeUntilCatch) {
            parentController.OnThrowCannonRightToLeft(timeUntilCatch);
        }

        private void OnCatchCannonRightToLeft() {
            parentController.OnCatchCannonRightToLeft();
        }       

        private void OnThrowCannonLeftToRight(float timeUntilCatch) {
            parentController.OnThrowCannonLeftToRight(timeUntilCatch);
        }

        private void OnCatchCannonLeftToRight() {
            parentController.OnCatchCannonLeftToRight();
        }
    }
}

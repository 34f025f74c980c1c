/*
 * Turns the rascal to face main.Target on the horizontal plane over about 0.1 seconds. It starts
 * afresh each time it is enabled, then disables itself and calls OnTurnToTargetComplete.
 */
using UnityEngine;

namespace CubeJumper.Scripts.Rascal
{
    internal class TurnToTargetBehaviour : MonoBehaviour
    {
        private RascalMainController main;
        private Quaternion lookAtRotation;
        private float totalTime;
        private float time;

        private void Awake()
        {
            enabled = false;
            main = GetComponent<RascalMainController>();
            totalTime = .1f;
        }

        void OnEnable()
        {
            time = 0f;
            // The target's height is replaced with the rascal's own, so only the yaw changes.
            var lookDirection = (new Vector3(main.Target.x, transform.position.y, main.Target.z) - transform.position);
            lookAtRotation = Quaternion.LookRotation(lookDirection, Vector3.up);
        }

        void Update()
        {
            if (time < totalTime)
            {
                time += Time.deltaTime;
                var pct = Mathf.Clamp01(time / totalTime);
                // Each frame slerps from the current rotation by a growing fraction, so the turn
                // eases in and lands on the target when pct reaches 1.
                transform.rotation = Quaternion.Slerp(transform.rotation, lookAtRotation, pct);
            }
            else
            {
                enabled = false;
                main.OnTurnToTargetComplete();
            }
        }
    }
}

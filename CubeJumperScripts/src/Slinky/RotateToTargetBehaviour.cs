/*
 * Turns the slinky to face LookAtTarget, which must be set before the component is enabled.
 * OnEnable works out a single turn angle from the head's rotation, then records each part's up
 * axis and start rotation. Update turns every part about its own axis by that angle over staggered
 * time windows, and rotates the hands with one chosen part. In a never-ending level, Update stalls
 * while the controller says an event horizon should start on the current cube. When RotateTime has
 * passed, it disables itself and calls OnRotateToTargetComplete.
 */
using System.Linq;
using DormeNix.Common;
using DormeNix.Common.GameManager;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using UnityEngine;

namespace CubeJumper.Scripts.Slinky
{
    class RotateToTargetBehaviour : MonoBehaviour
    {
        private SlinkyMainController main;
        private SlinkyBodyPart[] parts;
        private GameObject hands;
        private float[] timeOffsets;
        private float turnAngle;
        private float singlePartTime;
        private float time;
        private Quaternion handsStartRotation;

        internal Vector3 LookAtTarget;

        // Use this for initialization
        private void Awake()
        {
            main = GetComponent<SlinkyMainController>();
        }

        private void OnEnable()
        {
            time = 0;
            parts = main.GetBodyParts();
            hands = main.GetHands();
            handsStartRotation = hands.transform.rotation;
            // Each part turns for 70 percent of RotateTime. CalculateTimeOffsets uses this span to
            // stagger the start times.
            singlePartTime = main.RotateTime * 0.7f;
            timeOffsets = main.CalculateTimeOffsets(singlePartTime, main.RotateTime);
            Transform head = parts.FirstOrDefault(p => p.Type == SlinkyPartType.Head).Transform;

            Vector3 lookAtTarget = LookAtTarget;
            if (!main.IsUpRight)
            {
                float dist = Vector3.Distance(LookAtTarget, head.position);
                // Upside down, the aim point is pushed through and past the head. LerpUnclamped
                // with t = dist*2 gives head + (2*dist - 1) * (head - target). For example, dist 3
                // places it 5 times the head-to-target vector beyond the head, on the side away
                // from the target.
                lookAtTarget = Vector3.LerpUnclamped(LookAtTarget, head.position, dist*2);
            }
            Quaternion endRotation = main.GetLookAtRotation(lookAtTarget);

            // Quaternion.Angle never returns a negative value, so the sign of the turn is only
            // chosen in the 90-degree case. The angle is rounded so the 0 and 90 tests match whole
            // degrees.
            turnAngle = Mathf.Round(Quaternion.Angle(head.rotation, endRotation));

            if (turnAngle == 0f)
            {
                // Already facing the target gives a half turn of 180 degrees instead of no
                // movement.
                turnAngle = 180f;
            }
            else if (turnAngle == 90f)
            {
                // Tries a +90 degree turn on the head, checks whether the head's forward then
                // points toward the target on the horizontal plane, and restores the head's
                // rotation. Upright, a negative dot means the turn went the wrong way; upside
                // down, a positive dot does. In either case the turn becomes -90.
                Quaternion startRotation = head.rotation;
                head.rotation = Quaternion.AngleAxis(turnAngle, head.up)*startRotation;

                Vector3 lookAtFlat = new Vector3(LookAtTarget.x, head.position.y, LookAtTarget.z);
                Vector3 dir = lookAtFlat - head.position;
                dir = dir.normalized;

                float dot = Vector3.Dot(head.forward, dir);

                if ((main.IsUpRight && dot < 0f) ||
                    (!main.IsUpRight && dot > 0))
                {
                    turnAngle = -90f;
                }

                head.rotation = startRotation;
            }

            for (int i = 0; i < parts.Length; i++)
            {
                // Axes and start rotations are captured before any part moves, so each frame
                // rotates from the same base and does not build on the last frame.
                parts[i].RotationAxis = parts[i].Transform.up;
                parts[i].StartRotation = parts[i].Transform.rotation;
            }
        }


        private void Update()
        {
            // Returning before time advances freezes the rotation for as long as the check holds.
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding && main.CheckIfEventHorizonOnCurrentCubeShouldBeStarted())
            {
                return;
            }
            if (time < main.RotateTime)
            {
                time += Time.deltaTime;
                for (int i = 0; i < parts.Length; i++)
                {
                    if (timeOffsets[i] > time)
                        continue;

                    float t = Mathf.Clamp01((time - timeOffsets[i])/singlePartTime);

                    parts[i].Transform.rotation = Quaternion.AngleAxis(turnAngle*t, parts[i].RotationAxis)*parts[i].StartRotation;

                    // The hands follow part 5 when upright and part 0 when upside down. They use
                    // that part's axis and angle, applied to their own starting rotation.
                    if ((main.IsUpRight && i == 5) || (!main.IsUpRight && i == 0))
                    {
                        hands.gameObject.transform.rotation = Quaternion.AngleAxis(turnAngle * t, parts[i].RotationAxis) * handsStartRotation; 
                    }
                }
            }
            else
            {
                enabled = false;

                main.OnRotateToTargetComplete();
            }
            
        }
    }
}

/*
 * Plays one hop of the slinky. OnEnable records every body part's current position. Update then
 * moves each part along a trajectory from that point back to itself, starting the parts at
 * staggered times, and carries the hands with one chosen part. Once HopTime has passed, it
 * disables itself and calls OnHopComplete on the controller. Re-enabling restarts the hop from
 * time zero.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using DormeNix.Common.Behaviours;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;

namespace CubeJumper.Scripts.Slinky
{
    class HopBehaviour : MonoBehaviour
    {
        private SlinkyMainController main;

        private float time;
        private float singlePartTime;
        private float[] timeOffsets;
        private SlinkyBodyPart[] parts;
        private GameObject hands;
        private Vector3[] targets;
        // Use this for initialization

        private void Awake()
        {
            main = GetComponent<SlinkyMainController>();
        }

        private void OnEnable()
        {
            parts = main.GetBodyParts();
            hands = main.GetHands();
            time = 0;
            // Each part moves for 90 percent of HopTime. CalculateTimeOffsets uses that span and
            // HopTime to give each part its start time.
            singlePartTime = main.HopTime*0.9f;
            timeOffsets = main.CalculateTimeOffsets(singlePartTime, main.HopTime);
            targets = new Vector3[parts.Length];

            for (int i = 0; i < parts.Length; i++)
            {
                targets[i] = parts[i].Transform.position;
            }
        }

        // Update is called once per frame
        private void Update()
        {
            if (time < main.HopTime)
            {
                time += Time.deltaTime;
                for (int i = 0; i < parts.Length; i++)
                {
                    if(timeOffsets[i] > time)
                        continue;
                    var p = Vector3.zero;

                    // Local progress for this part. Example: offset 0.05, time 0.5, singlePartTime
                    // 0.9 gives t = 0.5. Clamp01 holds it at 1 once the part's span is over.
                    float t = Mathf.Clamp01((time - timeOffsets[i])/singlePartTime);

                    // The start and end points are the same, so each part leaves its recorded
                    // position and lands back on it.
                    Vector3 force = TrajectoryCalculation.GetForce(targets[i], targets[i], 1);
                    TrajectoryCalculation.GetPoint(force, targets[i], t, ref p);

                    parts[i].Transform.position = p;

                    // Upright, the hands follow the part at index 5. Upside down, they follow the
                    // Empty part, raised 0.2 on y.
                    if ((main.IsUpRight && i == 5) ||
                        (!main.IsUpRight && parts[i].Type == SlinkyPartType.Empty))
                    {
                        if (!main.IsUpRight)
                        {
                            p.y = p.y + 0.2f;
                        }
                        hands.gameObject.transform.position = p;
                    }
                }
            }
            else
            {
                enabled = false;

                main.OnHopComplete();
            }
        }
    }
}

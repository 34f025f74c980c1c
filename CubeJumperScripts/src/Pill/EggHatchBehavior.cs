/*
 * Plays a squash-and-stretch hatch animation on a rascal-spawn pill after it lands, then hands
 * control back to RascalSpawnPillMainController. The component stays off until that controller
 * enables it on landing, and OnEnable resets the pass count and timing and plays the landing
 * sound. Each Update advances one of three scale phases: tall, then fat, then back to normal.
 * After three full passes it turns itself off and calls OnEggHatchComplete. If the never-ending
 * cube it sits on is ripped away first, it stops, lowers RascalCount and starts the event-horizon
 * behaviour instead.
 */
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Rascal;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Pill
{
    internal class EggHatchBehavior : MonoBehaviour
    {
        private enum State
        {
            GrowTall,
            ShrinkFat,
            ReturnToNormal
        }

        /// <summary>
        /// Three passes of the tall, fat, normal cycle make up one hatch.
        /// </summary>
        private const int passTarget = 3;

        private RascalSpawnPillMainController main;

        private Vector3 tallScale;
        private Vector3 fatScale;
        private Vector3 normalScale;

        /// <summary>
        /// Each phase interpolates from this scale. It is re-read from the transform at every phase
        /// change, so each phase starts where the previous one ended.
        /// </summary>
        private Vector3 startScale;

        private float time;
        private float totalTime;

        private State state;
        private int passIndex;

        private void Awake()
        {
            // Off until the controller enables it, so Update does not run before a landing.
            enabled = false;
            main = GetComponent<RascalSpawnPillMainController>();

            tallScale = new Vector3(0.85f, 1.15f, 0.85f);
            fatScale = new Vector3(1.15f, 0.85f, 1.15f);
            normalScale = new Vector3(1.0f, 1.0f, 1.0f);
            startScale = transform.localScale;
        }

        private void OnEnable()
        {
            time = 0.0f;
            passIndex = 0;
            // Phase length for the first pass; it drops by 0.04 after every pass, giving 0.15,
            // 0.11 and 0.07 seconds. The three passes therefore take about 0.45 + 0.33 + 0.21 =
            // 0.99 seconds.
            totalTime = 0.15f;
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(main.AudioSources[0]);
        }

        private void Update()
        {
            if ((main.NeverEndingSpawnCube != null && main.NeverEndingSpawnCube.HasBeenRippedAway) ||
                (main.NeverEndingSpawnCube != null && main.NeverEndingSpawnCube.gameObject == null))
            {
                // This path never reaches OnEggHatchComplete, so the rascal count raised for this
                // pill is lowered here instead.
                GameManagerController<CubeJumperGameManager>.Instance.RascalCount--;
                main.ActivateEventHorizonBehaviour();
                enabled = false;
                return;
            }

            if (passIndex < passTarget)
            {
                switch (state)
                {
                    case State.GrowTall:
                        // A phase switches on the first frame after time reaches totalTime, so
                        // each phase lasts about one frame longer than totalTime.
                        if (time < totalTime)
                        {
                            time += Time.deltaTime;
                            float pct = Mathf.Clamp01(time / totalTime);
                            transform.localScale = Vector3.Lerp(startScale, tallScale, pct);
                        }
                        else
                        {
                            state = State.ShrinkFat;
                            time = 0.0f;
                            startScale = transform.localScale;
                        }
                        break;
                    case State.ShrinkFat:
                        if (time < totalTime)
                        {
                            time += Time.deltaTime;
                            float pct = Mathf.Clamp01(time / totalTime);
                            transform.localScale = Vector3.Lerp(startScale, fatScale, pct);
                        }
                        else
                        {
                            state = State.ReturnToNormal;
                            time = 0.0f;
                            startScale = transform.localScale;
                        }
                        break;
                    case State.ReturnToNormal:
                        if (time < totalTime)
                        {
                            time += Time.deltaTime;
                            float pct = Mathf.Clamp01(time / totalTime);
                            transform.localScale = Vector3.Lerp(startScale, normalScale, pct);
                        }
                        else
                        {
                            state = State.GrowTall;
                            time = 0.0f;
                            totalTime -= 0.04f;
                            passIndex++;
                            startScale = transform.localScale;
                        }
                        break;
                }
            }
            else
            {
                enabled = false;
                main.OnEggHatchComplete();
            }
        }
    }
}

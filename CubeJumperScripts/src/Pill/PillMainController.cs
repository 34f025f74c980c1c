/*
 * Drives a pill from the cannon shot down the cube stack. Launch shrinks it to cannon scale,
 * derives the flight time from distance and starts a jump to the target cube. A landing on a
 * scoring cube, by collision or trigger, starts the flatten; if the cube's group is still moving,
 * the pill waits for the group to stop and then jumps on. After each flatten, ChooseNextTarget
 * picks a free lower neighbour. Special cubes get a physics impulse that drops the pill off and
 * destroys it three seconds later; other cubes get another scripted jump.
 */
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Level;
using CubeJumper.Scripts.LevelXml;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Trajectory;
using System.Collections;
using UnityEngine;

namespace CubeJumper.Scripts.Pill
{
    public class PillMainController : MonoBehaviour
    {
        internal const float FlattenedScaleTarget = 0.6f;

        internal AudioSource[] AudioSources;
        internal Rigidbody Rigidbody;
        internal float FlightTime;
        internal ForceMode ForceType;
        internal Vector3 CannonShotScale;
        internal float FlattenTime;

        private FlattenOnImpactBehaviour flattenBehaviour;
        private JumpBehaviour jumpBehaviour;
        private EventHorizonBehaviour eventHorizonBehaviour;
        private WaitForSecondsRealtime waitTimeForNextDecision;
        private Transform transformSource;

        /// <summary>
        /// Launch speed in units per second; a target 6 units away gives a FlightTime of 2 seconds.
        /// </summary>
        private const float launchSpeed = 3f;

        /// <summary>
        /// Backed by a helper object rather than a plain vector, so once it is parented to the
        /// target cube in Launch, the origin moves with the cube.
        /// </summary>
        public Vector3 ShotSource
        {
            get
            {                
                return transformSource.position;
            }
            set
            {
                transformSource.position = value;
            }
        }

        protected virtual void Awake()
        {
            AudioSources = GetComponents<AudioSource>();
            Rigidbody = GetComponent<Rigidbody>();
            flattenBehaviour = GetComponent<FlattenOnImpactBehaviour>();
            jumpBehaviour = GetComponent<JumpBehaviour>();
            eventHorizonBehaviour = GetComponent<EventHorizonBehaviour>();

            CannonShotScale = new Vector3(0.3f, 0.3f, 0.3f);
            waitTimeForNextDecision = new WaitForSecondsRealtime(0.1f);
            transformSource = new GameObject().transform;
        }

        public void Launch(Vector3 shotSource, ScoringCube target, FloatingBomberSetup parameters)
        {
            // With no target, the pill is removed at once, and OnDestroy still lowers PillCount.
            if (target == null)
            {
                Destroy(gameObject);
                return;
            }
            FlattenTime = 0.40f;
            // FlightTime, the cannon scale and ShotSource are all set before StartMove, because
            // the jump reads them to build its arc and to decide whether to grow.
            ShotSource = shotSource;
            transformSource.parent = target == null ? null : target.transform;
            var distance = Vector3.Distance(shotSource, target.ActiveTarget.transform.position);
            FlightTime = distance / launchSpeed;
            transform.localScale = CannonShotScale;
            jumpBehaviour.StartMove(null, target);
            // Parenting to the group makes the pill ride along while the group moves or rotates.
            transform.parent = target.Group.transform;
        }

        protected virtual void OnCollisionEnter(Collision collisionObject)
        {
            if (collisionObject != null &&
                collisionObject.collider != null &&
                collisionObject.collider.gameObject.CompareTag(CubeToken.ScoringCubeTagName))
            {
                var scoringCube = collisionObject.collider.gameObject.GetComponent<ScoringCube>();
                // A landing on a moving group skips the flatten; the coroutine waits for the group
                // to stop and then jumps on.
                if (!scoringCube.Group.IsMoving)
                {
                    if (scoringCube.JumperCubeType == BaseCube.CubeType.NeverEnding)
                    {
                        var neverEndingScoringCube = scoringCube as NeverEndingScoringCube;

                        // On a shaking never-ending cube, contacts during a running flatten are
                        // ignored, so the flatten is not restarted.
                        if (neverEndingScoringCube.IsShaking && flattenBehaviour.enabled)
                        {
                            return;
                        }
                    }

                    GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(AudioSources[0]);
                    StartFlattenBehaviour();
                }
                else
                {
                    StartCoroutine(WaitForCubeGroupToStopMoving());
                }
            }
        }

        protected virtual void OnTriggerEnter(Collider collisionObject)
        {
            if (collisionObject != null && collisionObject.gameObject != null &&
                collisionObject.gameObject.CompareTag(CubeToken.ScoringCubeTagName))
            {
                var scoringCube = collisionObject.gameObject.GetComponent<ScoringCube>();
                // Triggers from any cube other than the current jump target are ignored; with no
                // target set, any scoring cube counts.
                if (jumpBehaviour.TargetCube != null && jumpBehaviour.TargetCube.gameObject != collisionObject.gameObject)
                {
                    return;
                }
                // Snaps onto the cube's landing point before the flatten or the wait.
                transform.position = scoringCube.ActiveTarget.transform.position;
                if (!scoringCube.Group.IsMoving)
                {
                    if (scoringCube.JumperCubeType == BaseCube.CubeType.NeverEnding)
                    {
                        var neverEndingScoringCube = scoringCube as NeverEndingScoringCube;

                        if (neverEndingScoringCube.IsShaking && flattenBehaviour.enabled)
                        {
                            return;
                        }
                    }

                    GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(AudioSources[0]);
                    StartFlattenBehaviour();
                }
                else
                {
                    StartCoroutine(WaitForCubeGroupToStopMoving());
                }                
            }
        }

        private void StartFlattenBehaviour()
        {
            // Jumps after the first one last one second, whatever the launch distance was.
            FlightTime = 1.0f;
            // Clears leftover physics velocity so the flatten starts at rest.
            Rigidbody.velocity = Vector3.zero;

            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
            {
                if (jumpBehaviour.StartCube == null)
                {
                    // if the pill was launched then it has no start cube
                    ActivateEventHorizonBehaviour();
                }
                else
                {
                    // The cast gives null when the start cube is not a never-ending cube, which
                    // also turns the rip-away check off.
                    flattenBehaviour.NeverEndingCube = jumpBehaviour.StartCube as NeverEndingScoringCube;
                }
            }
            else
            {
                flattenBehaviour.NeverEndingCube = null;
            }

            flattenBehaviour.StartBehaviour();
        }

        internal void ActivateEventHorizonBehaviour()
        {
            // Repeat calls, and pills without this component, do nothing, so several paths can
            // request it.
            if (eventHorizonBehaviour == null ||
                eventHorizonBehaviour.enabled == true)
            {
                return;
            }

            eventHorizonBehaviour.enabled = true;
        }

        private void StartJump(BaseCube targetCube)
        {
            var findStartPoint = false;
            // Push buttons, traveling platforms, spring boards and void cubes get a physics
            // impulse instead of a scripted jump. Only the first three also aim short of the
            // target.
            switch (targetCube.JumperCubeType)
            {
                case BaseCube.CubeType.PushButton:
                case BaseCube.CubeType.TravelingPlatform:
                case BaseCube.CubeType.SpringBoard:
                    {
                        findStartPoint = true;
                        ForceType = ForceMode.Impulse;
                    }
                    break;
                case BaseCube.CubeType.Void:
                    {
                        ForceType = ForceMode.Impulse;
                    }
                    break;
                default:
                    {
                        ForceType = ForceMode.Force;
                    }
                    break;
            }

            if (ForceType == ForceMode.Impulse)
            {
                TurnOffIsKinematic();
                // Unparented so the group no longer carries the pill while it falls.
                transform.parent = null;
                var targetPoint = targetCube.ActiveTarget.transform.position;

                if (findStartPoint)
                {
                    // The aim point is 1 unit from the start cube toward the target at start
                    // height, then 0.8 lower. For example, start (0,2,0) and target (3,1,0) give
                    // (3,2,0), then (1,2,0), then (1,1.2,0).
                    var target = new Vector3(targetCube.ActiveTarget.transform.position.x, jumpBehaviour.StartCube.ActiveTarget.transform.position.y, targetCube.ActiveTarget.transform.position.z);
                    targetPoint = Vector3.MoveTowards(jumpBehaviour.StartCube.ActiveTarget.transform.position, target, 1.0f);
                    targetPoint.y -= 0.8f;
                }

                // Force for a one-second arc from the current position to the aim point.
                var force = TrajectoryCalculation.GetForce(transform.position, targetPoint, 1.0f);

                Rigidbody.AddForce(force, ForceMode.Impulse);

                StartCoroutine(RemoveOccupancyAfterFall());

                // Removed three seconds after the impulse, two seconds after its occupancy is
                // cleared.
                Destroy(gameObject, 3.0f);
            }
            else
            {
                jumpBehaviour.StartMove(jumpBehaviour.StartCube, targetCube);
            }            
        }

        private IEnumerator RemoveOccupancyAfterFall()
        {
            // This wait uses scaled time, so a timeScale of 0 holds it back, unlike the realtime
            // wait used for retries.
            yield return new WaitForSeconds(1.0f);
            // After the fall, the Pill flag on the start cube is cleared.
            jumpBehaviour.StartCube.Occupant &= ~(int)Constants.CubeOccupantType.Pill;
            // A pill falling from a never-ending cube is also handed to the event-horizon
            // behaviour.
            if (jumpBehaviour.StartCube.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                ActivateEventHorizonBehaviour();
            }
        }

        private void OnDestroy()
        {
            // Lowers the count for every destroyed pill, including those removed in Launch or
            // after a fall.
            GameManagerController<CubeJumperGameManager>.Instance.PillCount--;
            // The shot origin helper goes with the pill, unless its cube took it already.
            if (transformSource != null)
            {
                Destroy(transformSource.gameObject);
            }
        }

        internal void TurnOnIsKinematic()
        {
            Rigidbody.isKinematic = true;
            Rigidbody.useGravity = false;
        }

        internal void TurnOffIsKinematic()
        {
            // Gives the body back to physics and gravity, as for falls and ripped-away cubes.
            Rigidbody.isKinematic = false;
            Rigidbody.useGravity = true;
        }

        internal void ChooseNextTarget()
        {
            // Only the two cubes below the current start cube are candidates, and each must pass
            // JumpBehaviour's occupancy check.
            var canGoToBottomLeft = jumpBehaviour.CheckIfMoveCanBeMade(jumpBehaviour.StartCube.BottomLeft);
            var canGoToBottomRight = jumpBehaviour.CheckIfMoveCanBeMade(jumpBehaviour.StartCube.BottomRight);

            if (canGoToBottomLeft && canGoToBottomRight)
            {
                // Random.Range with ints excludes the maximum, so this is an even pick between 0
                // and 1.
                var target = UnityEngine.Random.Range(0, 2) == 0 ? jumpBehaviour.StartCube.BottomLeft : jumpBehaviour.StartCube.BottomRight;
                StartJump(target);
            }
            else if (canGoToBottomLeft)
            {
                StartJump(jumpBehaviour.StartCube.BottomLeft);
            }
            else if (canGoToBottomRight)
            {
                StartJump(jumpBehaviour.StartCube.BottomRight);
            }
            else
            {
                // For some reason the cubes have not updated their state (cube groups are most likely rotating)
                // so lets wait a moment and re-evaluate
                StartCoroutine(WaitAndTryChooseNextTarget());
            }
        }

        private IEnumerator WaitAndTryChooseNextTarget()
        {
            // Reuses the cached 0.1-second realtime wait; the retries go on until a neighbour is
            // free.
            yield return waitTimeForNextDecision;

            ChooseNextTarget();
        }

        /// <summary>
        /// No flatten runs on this path; the pill jumps on as soon as the group stops.
        /// </summary>
        private IEnumerator WaitForCubeGroupToStopMoving()
        {
            // Waits on the cube landed on: a pill just shot from the cannon has no start cube yet.
            yield return new WaitWhile(() =>
            {
                return jumpBehaviour.TargetCube.Group.IsMoving;
            });

            // As after a flatten, the next jump lasts 1 second.
            FlightTime = 1.0f;
            ChooseNextTarget();
        }
    }
}

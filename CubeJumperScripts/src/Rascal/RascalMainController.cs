/*
 * Coordinates one rascal enemy on a cube group through sibling behaviours on the same object:
 * turning, jumping, exploding and the event horizon. OnStartIdle picks a neighbouring cube, or a
 * void to jump into, and enables TurnToTargetBehaviour. When the turn ends, OnTurnToTargetComplete
 * launches a suicide jump, while OnIdleComplete starts a JumpBehaviour move and advances
 * CurrentCubeIndex. Occupancy bits on the cubes are shared with JumpBehaviour and keep other
 * occupants off cubes in use. Being crushed runs FaceJumperToGetCrushed, then ExplodeAndDestroy,
 * and ExplodeBehaviour calls OnExplodeAndDestroyComplete. OnDestroy decrements the game manager's
 * RascalCount.
 */
using System;
using System.Collections.Generic;
using CubeJumper.Scripts.Blackhole;
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Jumper;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;
using System.Linq;

namespace CubeJumper.Scripts.Rascal
{
    public class RascalMainController : MonoBehaviour
    {
        internal Rigidbody RigidBody;
        internal Animator AnimationController;
        internal AudioSource[] AudioSources;
        internal Vector3 Target;
        /// <summary>
        /// -1 means no move has been chosen.
        /// </summary>
        internal int NextCubeIndex;
        internal CubeGroup Group;
        private int currentCubeIndex;
        private bool isCommittingSuicide;
        private bool imAboutToGetMyAssSmashed;
        private Vector3 suicideTarget;
        private BoxCollider boxCollider;
        private TurnToTargetBehaviour turnToTargetBehaviour;
        private JumpBehaviour jumpBehaviour;
        private ExplodeBehaviour explodeBehaviour;
        private EventHorizonBehaviour eventHorizonBehaviour;
        private List<BaseCube> path;
        private JumperMainController jumper;
        private BaseCube[] possibleMoves;
        /// <summary>
        /// The slot order used to shuffle the four neighbours, rotated on every idle.
        /// </summary>
        private int[] seededMoves;
        /// <summary>
        /// Set only in never-ending levels, so Update can notice the rascal's cube being ripped
        /// away.
        /// </summary>
        private NeverEndingScoringCube neverEndingCube;

        internal int CurrentCubeIndex
        {
            get { return currentCubeIndex; }
            set
            {
                currentCubeIndex = value;

                // The setter indexes Group, so Group must be assigned before the index is set, as
                // SetCubeGroupAndCurrentCube does.
                if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
                {
                    neverEndingCube = Group[currentCubeIndex] as NeverEndingScoringCube;
                }
            }
        }

        private void Awake()
        {
            RigidBody = GetComponent<Rigidbody>();
            AnimationController = GetComponent<Animator>();
            AnimationController.speed = 1.5f;
            AudioSources = GetComponents<AudioSource>();
            boxCollider = GetComponent<BoxCollider>();
            turnToTargetBehaviour = GetComponent<TurnToTargetBehaviour>();
            jumpBehaviour = GetComponent<JumpBehaviour>();
            explodeBehaviour = GetComponent<ExplodeBehaviour>();
            eventHorizonBehaviour = GetComponent<EventHorizonBehaviour>();
            // Reused by every GetPath call through ref, with room for 32 cubes.
            path = new List<BaseCube>(32);
            possibleMoves = new BaseCube[4];
            seededMoves = new int[4];
            seededMoves[0] = 0;
            seededMoves[1] = 1;
            seededMoves[2] = 2;
            seededMoves[3] = 3;
            jumper = GameObject.Find(JumperTokens.GameObjectName).GetComponent<JumperMainController>();
        }

        private void Start()
        {
            AnimationController.Play(RascalToken.JumpAnimationName);
        }

        private void Update()
        {
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelType == LevelType.NeverEnding)
            {
                // Covers a rascal standing still on a cube that is ripped away. JumpBehaviour
                // handles the same case during a jump. The event horizon is started only once, and
                // any turn in progress is cancelled.
                if (!jumpBehaviour.enabled && neverEndingCube != null && neverEndingCube.HasBeenRippedAway)
                {
                    if (!eventHorizonBehaviour.enabled)
                    {
                        turnToTargetBehaviour.enabled = false;
                        ActivateEventHorizonBehaviour();
                    }
                }
            }
        }

        public void ActivateEventHorizonBehaviour()
        {
            if (eventHorizonBehaviour.enabled)
                return;
            eventHorizonBehaviour.enabled = true;
        }

        public void SetCubeGroupAndCurrentCube(CubeGroup group, BaseCube currentCube)
        {
            Group = group;
            var index = FindGroupIndex(currentCube);
            // FindGroupIndex matches by CubeIndex; a cube that is not in the group destroys the
            // rascal at once.
            if (index > -1)
            {
                CurrentCubeIndex = index;
                Group[CurrentCubeIndex].Occupant |= (int)CubeOccupantType.Rascal;
                // Parented to its cube so it moves along with the group.
                transform.parent = Group[currentCubeIndex].gameObject.transform;
            }
            else
            {
                enabled = false;
                Destroy(gameObject);
            }
        }

        public void FaceJumperToGetCrushed(Vector3 target)
        {
            TurnOnIsKinematic();
            // The collider is flattened into a slab 0.05 high, matching the crushed pose.
            boxCollider.center = new Vector3(0, 0.01f, 0);
            boxCollider.size = new Vector3(0.81f, 0.05f, 0.713f);
            imAboutToGetMyAssSmashed = true;
            Target = target;
            turnToTargetBehaviour.enabled = true;
            AnimationController.Play(RascalToken.ImAboutToGetCrushedAnimationName);
        }

        public void ExplodeAndDestroy()
        {
            // Uses the cube of the jump in progress if there is one, otherwise the cube it stands
            // on.
            var startCube = jumpBehaviour.StartCube;
            if (startCube == null)
            {
                startCube = Group[CurrentCubeIndex];
            }

            if (startCube != null)
            {
                // The value 16 and both jump bits are cleared from the start cube and the target
                // cube; ClearOccupant leaves any bit that is not set alone.
                ClearOccupant(startCube, 16);
                ClearOccupant(startCube, (int)CubeOccupantType.RascalStart);
                ClearOccupant(startCube, (int)CubeOccupantType.RascalEnd);
            }

            if (jumpBehaviour.TargetCube != null)
            {
                ClearOccupant(jumpBehaviour.TargetCube, 16);
                ClearOccupant(jumpBehaviour.TargetCube, (int)CubeOccupantType.RascalStart);
                ClearOccupant(jumpBehaviour.TargetCube, (int)CubeOccupantType.RascalEnd);
            }

            explodeBehaviour.StartBehaviour();
            boxCollider.enabled = false;
        }

        /// <summary>
        /// Clears the bits by XOR only when every bit in occupancy is set. For example, Occupant 5
        /// with occupancy 4 becomes 1, while occupancy 2 leaves 5 unchanged.
        /// </summary>
        private void ClearOccupant(BaseCube cube, int occupancy)
        {
            if ((cube.Occupant & occupancy) == occupancy)
            {
                cube.Occupant ^= occupancy;
            }
        }

        private void OnDestroy()
        {
            // Runs on every destruction path, including the early one in
            // SetCubeGroupAndCurrentCube; a level clean-up has already set the count to 0.
            if (GameManagerController<CubeJumperGameManager>.Instance.RascalCount > 0)
                GameManagerController<CubeJumperGameManager>.Instance.RascalCount--;
        }

        internal void OnExplodeAndDestroyComplete()
        {
            // The level is told about the stomp before the object is destroyed.
            GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.OnStompRascal();
            enabled = false;
            Destroy(gameObject);
        }

        private void OnStartIdle()
        {
            if (CurrentCubeIndex < 0 || CurrentCubeIndex >= Group.Count)
            {
                return;
            }

            // No new move while falling into a void, being crushed, turning or jumping.
            if (isCommittingSuicide || imAboutToGetMyAssSmashed || turnToTargetBehaviour.enabled || jumpBehaviour.enabled || Group == null)
                return;

            NextCubeIndex = -1;
            // Adding 1 mod 4 to every slot keeps the array a rotation. From 0,1,2,3 the first call
            // gives 1,2,3,0: TopLeft lands in slot 1, TopRight in slot 2, BottomRight in slot 3
            // and BottomLeft in slot 0.
            for (var i = 0; i < seededMoves.Length; i++)
            {
                seededMoves[i]++;
                if (seededMoves[i] >= seededMoves.Length)
                {
                    seededMoves[i] = 0;
                }
            }

            possibleMoves[seededMoves[0]] = Group[CurrentCubeIndex].TopLeft;
            possibleMoves[seededMoves[1]] = Group[CurrentCubeIndex].TopRight;
            possibleMoves[seededMoves[2]] = Group[CurrentCubeIndex].BottomRight;
            possibleMoves[seededMoves[3]] = Group[CurrentCubeIndex].BottomLeft;

            // First pass: the last free scoring or never-ending neighbour, in slot order, becomes
            // the choice.
            for (var i = 0; i < possibleMoves.Length; i++)
            {
                if (possibleMoves[i].Occupant <= 0)
                {
                    if (possibleMoves[i].JumperCubeType == BaseCube.CubeType.ScoringCube || possibleMoves[i].JumperCubeType == BaseCube.CubeType.NeverEnding)
                    {
                        NextCubeIndex = FindGroupIndex(possibleMoves[i]);
                    }
                }
            }

            // Second pass: a free neighbour the jumper cannot jump to replaces that choice. If
            // every free neighbour is reachable by the jumper, the first-pass pick stays.
            for (var i = 0; i < possibleMoves.Length; i++)
            {
                if (possibleMoves[i].Occupant <= 0)
                {
                    if (possibleMoves[i].JumperCubeType == BaseCube.CubeType.ScoringCube || possibleMoves[i].JumperCubeType == BaseCube.CubeType.NeverEnding)
                    {
                        if (!CheckIfJumperCanJumpToTarget(possibleMoves[i]))
                        {
                            NextCubeIndex = FindGroupIndex(possibleMoves[i]);
                        }
                    }
                }
            }

            // Fallback, used only when no neighbour is free and of a usable type.
            if (NextCubeIndex == -1)
            {
                var incompleteCubeEncountered = false;
                for (var i = 0; i < Group.Count; i++)
                {
                    // Looks for any cube that has progress and whose occupancy is not exactly 1.
                    // Finding none lets the rascal leap into a void neighbour; with several voids,
                    // the last one in slot order wins.
                    if (Group[i].Occupant != 1 && Group[i].StepsCompleted > 0)
                    {
                        incompleteCubeEncountered = true;
                        break;
                    }
                }

                if (!incompleteCubeEncountered)
                {
                    for (int i = 0; i < possibleMoves.Length; i++)
                    {
                        if (possibleMoves[i].JumperCubeType == BaseCube.CubeType.Void)
                        {
                            isCommittingSuicide = true;
                            suicideTarget = possibleMoves[i].ActiveTarget.transform.position;
                        }
                    }
                }

                if (!isCommittingSuicide)
                {
                    // Otherwise it heads for the first empty cube with progress, taking only the
                    // first step of the path. That step must be free and out of the jumper's
                    // reach.
                    var potentialCubeToComplete = Group.Cubes.FirstOrDefault(c => c.Occupant == 0 && c.StepsCompleted > 0);

                    if (potentialCubeToComplete != null)
                    {
                        Group.GetPath(Group[CurrentCubeIndex], potentialCubeToComplete, ref path);
                        if (path.Count > 1 && path[1] != null && path[1].Occupant == 0 && !CheckIfJumperCanJumpToTarget(path[1]))
                        {
                            var nextTarget = Group.Cubes.FirstOrDefault(c => c.CubeIndex == path[1].CubeIndex);
                            NextCubeIndex = Group.Cubes.IndexOf(nextTarget);
                        }
                    }
                    else
                    {
                        // With no such cube, it paths toward the first empty cube that has a void
                        // neighbour, under the same first-step rules.
                        var cubeBesideVoid = Group.Cubes.FirstOrDefault
                            (
                                c =>
                                    c.Occupant == 0 &&
                                    (c.BottomLeft.JumperCubeType == BaseCube.CubeType.Void ||
                                    c.BottomRight.JumperCubeType == BaseCube.CubeType.Void ||
                                    c.TopLeft.JumperCubeType == BaseCube.CubeType.Void ||
                                    c.TopRight.JumperCubeType == BaseCube.CubeType.Void)
                            );

                        // With no such cube either, the rascal stays where it is.
                        if (cubeBesideVoid != null)
                        {
                            Group.GetPath(Group[CurrentCubeIndex], cubeBesideVoid, ref path);
                            if (path.Count > 1 && path[1] != null && path[1].Occupant == 0 && !CheckIfJumperCanJumpToTarget(path[1]))
                            {
                                NextCubeIndex = FindGroupIndex(path[1]);
                            }
                        }
                    }
                }
            }

            // Only the turn starts here. The jump itself follows in OnIdleComplete, or the void
            // leap in OnTurnToTargetComplete.
            if (NextCubeIndex > -1 || isCommittingSuicide)
            {
                if (isCommittingSuicide)
                {
                    Target = suicideTarget;
                }
                else
                {
                    Target = Group[NextCubeIndex].ActiveTarget.transform.position;
                }

                turnToTargetBehaviour.enabled = true;
            }
        }

        private int FindGroupIndex(BaseCube cube)
        {
            var target = Group.Cubes.FirstOrDefault(c => c.CubeIndex == cube.CubeIndex);
            if (target != null)
            {
                return Group.Cubes.IndexOf(target);
            }

            return -1;
        }

        private void OnIdleComplete()
        {
            // Every blocking state is rechecked, because the turn or another occupant may have
            // changed things since OnStartIdle.
            if (!isCommittingSuicide && !imAboutToGetMyAssSmashed && NextCubeIndex > -1 && !jumpBehaviour.enabled && !turnToTargetBehaviour.enabled
                && Group != null && CurrentCubeIndex > -1 && CurrentCubeIndex < Group.Count)
            {
                if (jumpBehaviour.CheckIfMoveCanBeMade(Group[NextCubeIndex]))
                {
                    jumpBehaviour.StartMove(Group[CurrentCubeIndex], Group[NextCubeIndex]);
                    // The index moves to the target as the jump starts, so during the jump it
                    // already points at the destination.
                    CurrentCubeIndex = NextCubeIndex;
                }
            }
        }

        /// <summary>
        /// True when the cube is one of the jumper's current possible moves, compared by reference.
        /// </summary>
        private bool CheckIfJumperCanJumpToTarget(BaseCube cube)
        {
            if (jumper != null)
            {
                for (int i = 0; i < jumper.PossibleMoves.Length; i++)
                {
                    if (cube == jumper.PossibleMoves[i])
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal void OnTurnToTargetComplete()
        {
            if (isCommittingSuicide)
            {
                // The whole occupancy of the current cube is reset to 0, not just the rascal's
                // bits.
                Group[CurrentCubeIndex].Occupant = 0;
                var force = TrajectoryCalculation.GetForce(transform.position, Target, 1.2f);
                // A 1.2 second arc toward the void. AddForce has no effect on a kinematic body, so
                // this relies on physics being on at this point.
                RigidBody.AddForce(force, ForceMode.Impulse);
            }
        }

        /// <summary>
        /// Used during scripted motion, the jump and the crushed pose, so gravity and collisions do
        /// not move the body.
        /// </summary>
        internal void TurnOnIsKinematic()
        {
            RigidBody.isKinematic = true;
            RigidBody.useGravity = false;
        }

        internal void TurnOffIsKinematic()
        {
            RigidBody.isKinematic = false;
            RigidBody.useGravity = true;
        }
    }
}

/*
 * Plays a four-state spawn animation on a scoring cube. The cube spins two full turns while rising
 * 4.5 units over 0.7 seconds. A state with no duration then spawns a slinky, the cube spins two
 * more turns in place for a second, and it spins back down over 0.3 seconds. OnStartBehaviour
 * marks the cube as holding a slinky and places two anchor objects under the group for the rest
 * and top poses. OnComplete clears the occupant, restores the rest rotation and destroys the
 * anchors and the temporary platform. Nothing happens once the level is complete.
 */
using CubeJumper.Scripts.Constants;
namespace CubeJumper.Scripts.Cube
{
    using CubeJumper.Scripts.Slinky;
    using DormeNix.Common.Behaviours;
    using DormeNix.Common.GameManager;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Controls the spawning of slinky
    /// </summary>
    internal class SpawnSlinkyBehavior : StateTimedBehaviour<ScoringCube>
    {
        GameObject normalAnchor;
        GameObject targetAnchor;
        GameObject temporaryPlatform;

        /// <summary>
        /// Reset to null on each spawn and filled only when a landing target was found.
        /// </summary>
        internal SlinkyMainController MainSlinkyController;

        protected override StateFunction[] CreateStateFunctions()
        {
            StateFunction[] stateFunctions = new StateFunction[4];

            stateFunctions[0] = new StateFunction() { Function = OnTravelUpUpdate, TotalTime = 0.7f };
            // Its TotalTime of 0 places the spawn step between rising and levitating with no time
            // of its own.
            stateFunctions[1] = new StateFunction() { Function = OnCreateSlinkyInstanceUpdate, TotalTime = 0.0f };
            stateFunctions[2] = new StateFunction()
            {
                Function = OnLevitateUpdate,
                TotalTime = 1f
            };

            stateFunctions[3] = new StateFunction()
            {
                Function = OnTravelDownUpdate,
                TotalTime = 0.3f
            };

            return stateFunctions;
        }

        void OnTravelUpUpdate(float progress)
        {
            // The rotation is set absolutely rather than relative to the start; at progress 0.5
            // the cube has turned 360 degrees about the anchor's right axis.
            transform.rotation = Quaternion.AngleAxis(progress * 720f, normalAnchor.transform.right);
            transform.position = Vector3.Lerp(normalAnchor.transform.position, targetAnchor.transform.position, progress);
        }

        protected override void OnStartBehaviour()
        {
            // don't ever do any of this stuff if the level is complete
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel != null && GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.LevelComplete)
            {
                this.enabled = false;
                return;
            }

            // Assigns the occupant rather than OR-ing it, which replaces any existing flags.
            mainController.Occupant = (int)Constants.CubeOccupantType.Slinky;

            normalAnchor = new GameObject(CubeToken.SlinkySpawnNormalAnchor);
            normalAnchor.transform.position = transform.position;
            normalAnchor.transform.rotation = transform.rotation;
            // Parenting the anchors to the group keeps them in place if the group moves.
            normalAnchor.transform.parent = mainController.Group.transform;

            Vector3 topPosition = transform.position;
            topPosition.y += 4.5f;

            targetAnchor = new GameObject(CubeToken.SlinkySpawnTargetAnchor);
            targetAnchor.transform.position = topPosition;
            targetAnchor.transform.rotation = transform.rotation;
            targetAnchor.transform.parent = mainController.Group.transform;

        }


        void OnCreateSlinkyInstanceUpdate(float progress)
        {
            // A void cube placed 2 units below the cube's rest position serves as the slinky's
            // starting platform, and OnComplete destroys it.
            var prefab = Resources.Load(CubeToken.VoidCubeResourceName) as GameObject;
            temporaryPlatform = Instantiate(prefab);
            Vector3 temporaryPosition = normalAnchor.transform.position;
            temporaryPlatform.transform.position = new Vector3(temporaryPosition.x, temporaryPosition.y - 2f, temporaryPosition.z);
            VoidCube voidCube = temporaryPlatform.GetComponent<VoidCube>();

            List<BaseCube> potentialTargets = new List<BaseCube>();
            // Only the two bottom neighbours that are scoring or NeverEnding cubes qualify as
            // landing targets.
            if (mainController.BottomLeft.JumperCubeType == BaseCube.CubeType.ScoringCube ||
                mainController.BottomLeft.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                potentialTargets.Add(mainController.BottomLeft);
            }

            if (mainController.BottomRight.JumperCubeType == BaseCube.CubeType.ScoringCube ||
                mainController.BottomRight.JumperCubeType == BaseCube.CubeType.NeverEnding)
            {
                potentialTargets.Add(mainController.BottomRight);
            }

            MainSlinkyController = null;

            // If there are no candidates, no slinky is spawned and the animation continues without
            // one.
            if (potentialTargets.Count == 0)
                return;

            // The integer Random.Range excludes its upper bound, so any candidate may be picked.
            var target = potentialTargets[Random.Range(0, potentialTargets.Count)];
            if (target == null)
            {
                Destroy(gameObject);
            }


            // With no current level, the slinky is created directly from its prefab with fixed
            // timings and the chosen target.
            if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel == null)
            {
                var slinkyPrefab = Resources.Load(SlinkyToken.HeadPrefabPath) as GameObject;
                var slinkyInstance = Instantiate(slinkyPrefab);
                MainSlinkyController = slinkyInstance.GetComponent<SlinkyMainController>();

                MainSlinkyController.SlinkTime = 4f;
                MainSlinkyController.RotateTime = 2f;
                MainSlinkyController.HopTime = 1f;

                MainSlinkyController.CreateSlinky(voidCube, target, true);
            }
            else
            {
                // The level route draws its own random candidate instead of reusing target.
                GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.SpawnSlinky(voidCube, potentialTargets[Random.Range(0, potentialTargets.Count)]);
                MainSlinkyController = GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.SlinkyInstance;
            }
        }

        void OnLevitateUpdate(float progress)
        {
            // Only spins; the position stays at the top anchor.
            transform.rotation = Quaternion.AngleAxis(progress * 720f, normalAnchor.transform.right);
        }

        void OnTravelDownUpdate(float progress)
        {
            transform.rotation = Quaternion.AngleAxis(progress * 720f, normalAnchor.transform.right);
            transform.position = Vector3.Lerp(targetAnchor.transform.position, normalAnchor.transform.position, progress);
        }

        protected override void OnComplete()
        {
            mainController.Occupant = (int)Constants.CubeOccupantType.None;

            // Restores the rest rotation, because the last spin state leaves an absolute rotation
            // rather than one relative to the start.
            transform.rotation = normalAnchor.transform.rotation;
            Destroy(normalAnchor);
            Destroy(targetAnchor);
            Destroy(temporaryPlatform);
        }
    }
}

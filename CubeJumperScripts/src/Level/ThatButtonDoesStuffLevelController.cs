/*
 * Runs a level where a button turns a wheel and the goal is to reach three distinct cube groups.
 * Pressing the button platform starts the wheel rotation and the camera pan in the same call. Each
 * springboard release records the active group's name if it is new. The first group change records
 * the starting group. Every new entry updates the HUD, and the third one ends the level after a
 * 1.7 second delay. Rascals are not allowed and SpawnFloatingBomber does nothing.
 */
using System.Collections;
using System.Collections.Generic;
using CubeJumper.Scripts.CameraEffects;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Level.ThatButtonDoesStuff;
using CubeJumper.Scripts.States;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Level
{
    public class ThatButtonDoesStuffLevelController : LevelController
    {
        /// <summary>
        /// Makes sure OnCubeGroupChanged records only the first group it sees.
        /// </summary>
        private bool hasFoundFirstGroup;
        private RotateWheelBehaviour rotateWheelBehaviour;
        private CameraPanRotatingWheelBehaviour cameraPanRotatingWheelBehaviour;
        /// <summary>
        /// Names of the groups reached; its count is the level's progress and goal.
        /// </summary>
        private List<string> groupsReached;

        /// <summary>
        /// Index into WheelGroups of the group the springboard currently targets;
        /// RotateWheelBehaviour advances and wraps it.
        /// </summary>
        internal int CurrentConnectedGroupIndex;
        /// <summary>
        /// Every AudioSource on this object; entry 0 is played when the wheel starts turning.
        /// </summary>
        internal AudioSource[] AudioSources;
        
        public SpringboardPlatformController SpringBoard;
        public PushButtonPlatformController PushButtonPlatform;
        public Transform RotationWheel;
        public Transform CameraTransform;
        public CubeGroup[] WheelGroups;
        public CubeGroup StationaryCubeGroup;
        public Transform[] RotateWheelCameraPanTargets;
        public PointToTarget PointToTargetCameraEffect;

        public override bool IsRascalAllowed
        {
            get { return false; }
        }

        protected override void Awake()
        {
            base.Awake();
            groupsReached = new List<string>();
            // Both behaviours must sit on the same GameObject as this controller, or these lookups
            // find nothing.
            rotateWheelBehaviour = GetComponent<RotateWheelBehaviour>();
            cameraPanRotatingWheelBehaviour = GetComponent<CameraPanRotatingWheelBehaviour>();
            AudioSources = GetComponents<AudioSource>();
            CurrentConnectedGroupIndex = 0;
        }

        private void Start()
        {
            hasFoundFirstGroup = false;
            // Done in Start rather than Awake, so the platforms' own Awake has run before their
            // actions are set.
            PushButtonPlatform.SetPressedAction(RotateWheel);
            SpringBoard.ReleasedJumperAction = (() =>
            {
                // Requires an active group, and skips names already in the list, so landing on a
                // group twice counts once.
                if(gameManager.ActiveGroup != null && !groupsReached.Contains(gameManager.ActiveGroup.name))
                {
                    groupsReached.Add(gameManager.ActiveGroup.name);
                    UpdateLevelProgress();
                }
            });
        }

        private void RotateWheel()
        {
            rotateWheelBehaviour.StartBehaviour();
            cameraPanRotatingWheelBehaviour.StartBehaviour();
        }

        public override bool CheckIfGoalIsComplete()
        {
            // Counts distinct names; for example, the starting group plus two groups reached by
            // springboard makes three.
            return groupsReached.Count >= 3;
        }

        public override void UpdateLevelProgress()
        {
            var progress = string.Format(UITokens.ThatButtonDoesStuffProgressFormat, groupsReached.Count);
            GameManagerController<CubeJumperGameManager>.Instance.LevelHud.UpdateProgress(progress);

            // The isLevelComplete flag stops a second completion coroutine if progress is updated
            // again after the goal is met.
            if (CheckIfGoalIsComplete() && !isLevelComplete)
            {
                isLevelComplete = true;
                StartCoroutine(WaitToCompleteLevel());
            }
        }

        private IEnumerator WaitToCompleteLevel()
        {
            // Waits 1.7 seconds before switching the game to CompleteLevelState.
            yield return new WaitForSeconds(1.7f);
            GameManagerController<CubeJumperGameManager>.Instance.SetMonoState<CompleteLevelState>();
        }

        public override void OnCubeGroupChanged()
        {
            if (!hasFoundFirstGroup)
            {
                hasFoundFirstGroup = true;
                groupsReached.Add(gameManager.ActiveGroup.name);
                UpdateLevelProgress();
            }
        }

        public override void SpawnFloatingBomber()
        {
            
        }
    }
}

/*
 * Blends the never-ending vortex level from SourceTheme to TargetTheme over a timed run.
 * TimedBehaviour drives TimedUpdate with a fraction pct, and each call sets the backdrop colour,
 * every cube's side and top colours, and the HUD instruction colours to the values lerped at pct.
 * When the run ends, OnComplete tells the controller. Both themes must be assigned before the
 * behaviour starts.
 */
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Theme;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.Level.NeverEndingVortex
{
    internal class LerpThemeBehaviour : TimedBehaviour<NeverEndingVortexLevelController>
    {
        /// <summary>
        /// A two-slot buffer reused on every update for the HUD's step 0 and step 1 top colours, so
        /// no new array is made per frame.
        /// </summary>
        private Color[] topColors;

        internal GenericTheme TargetTheme;
        internal GenericTheme SourceTheme;

        protected override void Awake()
        {
            base.Awake();
            topColors = new Color[2];
        }

        protected override void OnComplete()
        {
            mainController.OnThemeLerpingComplete();
        }

        protected override void OnStartBehaviour()
        {
            
        }

        protected override void TimedUpdate(float pct)
        {
            mainController.ChangeBackdropColor(Color.Lerp(SourceTheme.GetBackgroundColor(), TargetTheme.GetBackgroundColor(), pct));

            for (var g = 0; g < mainController.Groups.Length; g++)
            {
                var cubeGroup = mainController.Groups[g];
                for (var c = 0; c < cubeGroup.Count; c++)
                {
                    // The as-cast gives null for any cube that is not a NeverEndingScoringCube,
                    // and the next line would then throw, so every cube in the groups must be of
                    // that type.
                    var cube = cubeGroup[c] as NeverEndingScoringCube;

                    cube.SideColor = Color.Lerp(SourceTheme.GetCubeSideColor(), TargetTheme.GetCubeSideColor(), pct);
                    cube.UpdateSideColor();
                    GameManagerController<CubeJumperGameManager>.Instance.LevelHud.UpdateCubeInstructionSideColor(cube.SideColor);

                    // Each cube follows its own StepsCompleted colour, so cubes at different steps
                    // each blend between their own pair of colours.
                    cube.TopColor = Color.Lerp(SourceTheme.GetCubeCompletedColor(cube.StepsCompleted),
                        TargetTheme.GetCubeCompletedColor(cube.StepsCompleted), pct);
                    cube.UpdateTopColor();

                    topColors[0] = Color.Lerp(SourceTheme.GetCubeCompletedColor(0),
                        TargetTheme.GetCubeCompletedColor(0), pct);

                    topColors[1] = Color.Lerp(SourceTheme.GetCubeCompletedColor(1),
                        TargetTheme.GetCubeCompletedColor(1), pct);
                    GameManagerController<CubeJumperGameManager>.Instance.LevelHud.UpdateCubeInstructionTopColors(topColors);

                }
            }
        }
    }
}

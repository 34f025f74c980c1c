/*
 * Bobs the bomber vertically between the bounds the main controller computes, one leg per run,
 * flipping between up and down as each leg completes. A leg that starts partway through the range
 * gets a proportionally shorter time, so the bob speed stays the same. The bob pauses while the
 * active group moves, since the main controller then places the bomber itself.
 */
using CubeJumper.Scripts.Constants;
using CubeJumper.Scripts.Cube;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using System.Linq;
using UnityEngine;

namespace CubeJumper.Scripts.FloatingBomber {

    internal class IdleOsicilationBehaviour : TimedBehaviour<FloatingBomberMainController> {
        internal OsicilationDirection Direction;
        public float StandardTime;
        private Vector3 source;
        private Vector3 target;
        private CubeGroup currentGroup;

        /// <summary>
        /// Stays disabled until the main controller starts it. A full leg lasts half the idle clip,
        /// so one leg up and one down together last the whole clip.
        /// </summary>
        protected override void Awake() {
            enabled = false;
            base.Awake();
            var idleClip = mainController.BomberAnimation.runtimeAnimatorController.animationClips.FirstOrDefault(clip => clip.name == FloatingBomberToken.IdleLeftAnimationName);
            StandardTime = idleClip.length * 0.5f;
        }

        protected override void OnComplete() {            
            Direction = Direction == OsicilationDirection.Up ? OsicilationDirection.Down : OsicilationDirection.Up;          
        }

        protected override void OnStartBehaviour() {            
            if (Direction == OsicilationDirection.Up) {
                target = mainController.OsicilationMax;
                // Example: with bounds 4.9 to 5.1, a StandardTime of 1 s and the bomber at 5.05
                // going up, 0.05 of the 0.2 range remains, so the leg takes 0.25 s.
                if (transform.position.y > mainController.OsicilationMin.y) {
                    source = transform.position;
                    var totalDistance = mainController.OsicilationMax.y - mainController.OsicilationMin.y;
                    var pct = (mainController.OsicilationMax.y - source.y) / totalDistance;
                    TotalTime = StandardTime * pct;
                }
                else {
                    // At or below the lower bound, the leg starts exactly from it and runs its
                    // full length.
                    source = mainController.OsicilationMin;
                    TotalTime = StandardTime;
                }
            }
            else {
                target = mainController.OsicilationMin;
                if (transform.position.y < mainController.OsicilationMax.y) {
                    source = transform.position;
                    var totalDistance = mainController.OsicilationMax.y - mainController.OsicilationMin.y;
                    var pct = (source.y - mainController.OsicilationMin.y) / totalDistance;
                    TotalTime = StandardTime * pct;
                }
                else {
                    source = mainController.OsicilationMax;
                    TotalTime = StandardTime;
                }
            }

            currentGroup = GameManagerController<CubeJumperGameManager>.Instance.ActiveGroup;
        }

        protected override void TimedUpdate(float pct) {
            if (currentGroup != null && currentGroup.IsMoving) {
                return;
            }
            transform.position = Vector3.Lerp(source, target, pct);
        }
    }
}

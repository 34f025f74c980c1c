using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Curves;
using UnityEngine;

namespace CubeJumper.Scripts.FloatingBomber
{
    /// <summary>
    /// Handles the spawning of the floating bomber.  Creates a bezier curve
    /// that the floating bomber will follow from its starting point to the 
    /// first stopping point on the stopping platform.
    /// </summary>
    class SpawnBehaviour : TimedBehaviour<FloatingBomberMainController>
    {
        /// <summary>
        /// The bezier curve that the floating bomber will be following.
        /// </summary>
        private Vector3[] curve;
        /// <summary>
        /// The initial rotation of the floating bomber when the spawning happens.
        /// </summary>
        private Quaternion startRotation;
        /// <summary>
        /// The destination rotation of the floating bomber when the spawn happens.
        /// </summary>
        private Quaternion endRotation;
        /// <summary>
        /// Initializes the curve of this behaviour.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            curve = new Vector3[4];
        }
        /// <inheritdoc />
        /// <summary>
        /// Is the function that will be called when this function is activated.
        /// </summary>
        protected override void OnStartBehaviour()
        {
            // select a random place to stop for this round
            mainController.CurrentStoppingPointIndex = Random.Range(
                    0,
                    GameManagerController<CubeJumperGameManager>
                    .Instance
                    .ActiveGroup
                    .BomberPositions
                    .Length);
            var endTransform = GameManagerController<CubeJumperGameManager>
                                 .Instance
                                 .ActiveGroup
                                 .BomberPositions[mainController.CurrentStoppingPointIndex].transform;
            curve[0] = mainController.SpawnPoint;
            // 5 units below the spawn point, which stays where it is for the next spawn.
            curve[1] = mainController.SpawnPoint + Vector3.up * -5;
            // Control points 5 units above the stop make the bomber drop in from above and settle
            // vertically onto it.
            curve[2] = endTransform.position + (Vector3.up * 5);
            curve[3] = endTransform.position;
            
            startRotation = transform.rotation;
            endRotation = endTransform.rotation;
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[1], 1f);
        }

        protected override void TimedUpdate(float progress)
        {
            // Keeps the cannon in the normal hand pose for the whole spawn flight.
            mainController.Cannon.transform.position = mainController.HandsNormalTransform.position;
            mainController.Cannon.transform.rotation = mainController.HandsNormalTransform.rotation;

            transform.position = Curve.Bezier(curve, progress);
            transform.rotation = Quaternion.Lerp(startRotation, endRotation, progress);
        }

        /// <summary>
        /// The method that is being called when this state of the floating bomber is complete.
        /// </summary>
        protected override void OnComplete()
        {
            mainController.OnMoveToNewPositionComplete();
        }

    }
}

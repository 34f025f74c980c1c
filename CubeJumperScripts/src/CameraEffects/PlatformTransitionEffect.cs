using DormeNix.Common.Behaviours.Movement;
using DormeNix.Common.GameManager;
using CubeJumper.Scripts.Cube;
using UnityEngine;

namespace CubeJumper.Scripts.CameraEffects
{
   /// <summary>
   /// Creates a camera effect that pulls the camera away from a platform to look at the next platform
   /// the jumper will attempt to jump to
   /// </summary>
   public class PlatformTransitionEffect : SmoothTimedBehaviour<CubeJumperCameraController>
   {
      PlayPauseHandlingBehaviour playPauseHandlingBehaviour;

      /// <summary>
      /// The camera start rotation
      /// </summary>
      protected Quaternion startRotation;

      /// <summary>
      /// The camera end rotation
      /// </summary>
      protected Quaternion endRotation;

      /// <summary>
      /// The target cube the camera is trying to point to
      /// </summary>
      public BaseCube TargetCube;

      /// <summary>
      /// The source cube (where the camera originated from)
      /// </summary>
      public BaseCube SourceCube;

      /// <summary>
      /// The speed at which the camera is moving
      /// </summary>
      public float Speed;

      /// <summary>
      /// The camera curve, 0 is where the camera is at when the behaviour starts
      /// 1 and 2 are control points
      /// 3 is where the camera is going during this effect
      /// </summary>
      protected Vector3[] curve;

      protected override void Awake()
      {
         base.Awake();

         playPauseHandlingBehaviour = GetComponent<PlayPauseHandlingBehaviour>();
         curve = new Vector3[4];
      }

      /// <summary>
      /// Sets up the camera curve and the rotations
      /// </summary>
      protected override void OnStartBehaviour()
      {
         startRotation = transform.rotation;
         // Only the height difference is kept, so the camera arrives at the same height above the
         // target that it had above the source.
         var heightOffset = transform.position - SourceCube.transform.position;

         curve[0] = transform.position;
         // The camera ends 3 units in front of the target along its group's forward direction.
         curve[3] = TargetCube.transform.position + TargetCube.Group.transform.forward * 3;
         curve[3].y += heightOffset.y;
         var direction = TargetCube.transform.position - curve[3];
         endRotation = Quaternion.LookRotation(direction, Vector3.up);

         // The control points are pushed 1.5 times past the camera and the end point, away from
         // each cube, so the path bows outward.
         curve[1] = Vector3.LerpUnclamped(SourceCube.transform.position, transform.position, 1.5f);
         curve[2] = Vector3.LerpUnclamped(TargetCube.transform.position, curve[3], 1.5f);
      }

      /// <summary>
      /// Updates the camera curve and rotation
      /// </summary>
      /// <param name="pct"></param>
      protected override void TimedUpdate(float pct)
      {
         // Scaled time is used while paused, otherwise unscaled, so the transition keeps moving
         // while the game is paused.
         UnScaledTime = !playPauseHandlingBehaviour.IsPaused;

         transform.rotation = Quaternion.Slerp(startRotation, endRotation, pct);
         transform.position = DormeNix.Common.Math.Curves.Curve.Bezier(curve, pct);
      }

      /// <summary>
      /// Called when the pan effect is over, set a new smooth point to the target
      /// at the end of the transision
      /// </summary>
      protected override void OnComplete()
      {
         // Hands control over to continuous target pointing once the transition has finished.
         mainController.PointToTarget(TargetCube.gameObject);
      }
   }
}

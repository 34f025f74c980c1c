using DormeNix.Common.GameManager;
using CubeJumper.Scripts.Cube;

namespace CubeJumper.Scripts.CameraEffects
{
   /// <summary>
   /// A platform transition for never ending platforms (different timings and rotations)
   /// </summary>
   public class NeverEndingPlatformTransitionEffect : PlatformTransitionEffect
   {
      /// <summary>
      /// Called when the behaviour starts, sets up the never ending camera curve and other platform curves
      /// </summary>
      protected override void OnStartBehaviour()
      {
         // SourceCube.Group must be a NeverEndingCubeGroup, or never is null and the next line
         // throws.
         NeverEndingCubeGroup never = SourceCube.Group as NeverEndingCubeGroup;
         startRotation = transform.rotation;
         endRotation = never.TravelingPlatformCameraCurve[2].rotation;

         // The camera path runs from the current position through three authored points and ends
         // on the rotation of the last one.
         curve[0] = transform.position;
         curve[1] = never.TravelingPlatformCameraCurve[0].position;
         curve[2] = never.TravelingPlatformCameraCurve[1].position;
         curve[3] = never.TravelingPlatformCameraCurve[2].position;
      }

      /// <summary>
      /// The empty override replaces the base behaviour, so the camera does not start pointing at a
      /// target afterwards.
      /// </summary>
      protected override void OnComplete()
      {
      }
   }
}

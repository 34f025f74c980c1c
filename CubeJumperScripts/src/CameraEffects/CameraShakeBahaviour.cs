using DormeNix.Common.Behaviours;
using UnityEngine;

namespace CubeJumper.Scripts.CameraEffects
{
   /// <summary>
   /// Camera effect to shake the camera
   /// </summary>
   public class CameraShakeBahaviour : TimedBehaviour<CubeJumperCameraController>
   {
      public Vector3 origin;
      public float Magnitude;
      bool isRunning;

      /// <summary>
      /// Called when the shake is complete
      /// </summary>
      protected override void OnComplete()
      {
         isRunning = false;
      }

      /// <summary>
      /// Shakes the camera around a zero point
      /// </summary>
      /// <param name="pct"></param>
      protected override void TimedUpdate(float pct)
      {
         // The shake fades in a straight line from full Magnitude down to zero by the end.
         Vector3 shake = Random.onUnitSphere * Magnitude * (1.0f - pct);
         transform.position = origin + shake;
      }

      /// <summary>
      /// Starts the shake from whatever the cameras current position is
      /// </summary>
      protected override void OnStartBehaviour()
      {
         // Keeps the first origin when the shake is restarted mid-run, so shakes cannot drift.
         if (!isRunning)
         {
            origin = transform.position;
            isRunning = true;
         }
      }
   }
}

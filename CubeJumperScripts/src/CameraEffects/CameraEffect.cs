using DormeNix.Common.Behaviours;

namespace CubeJumper.Scripts.CameraEffects
{
   /// <summary>
   /// Camera effect without any behaviour of its own
   /// </summary>
   public class CameraEffect : TimedBehaviour<CubeJumperCameraController>
   {
      /// <summary>
      /// Called when the effect is complete
      /// </summary>
      protected override void OnComplete()
      {
      }

      /// <summary>
      /// Called when this effect is started
      /// </summary>
      protected override void OnStartBehaviour()
      {
      }

      /// <summary>
      /// Called on a timed update
      /// </summary>
      /// <param name="pct"></param>
      protected override void TimedUpdate(float pct)
      {
      }
   }
}

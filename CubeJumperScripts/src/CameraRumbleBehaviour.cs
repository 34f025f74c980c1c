using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using CubeJumper.Scripts;
using CubeJumper.Scripts.Jumper;
using UnityEngine;

/// <summary>
/// Camera effect -- gives the camera a rumble
/// </summary>
public class CameraRumbleBehaviour : StateTimedBehaviour<CubeJumperCameraController>
{
   /// <summary>
   /// How much the camera will shake
   /// </summary>
   public float Magnitude { get; set; }

   /// <summary>
   /// The amount of time the camera will shake for
   /// </summary>
   public float Time { get; set; }

   /// <summary>
   /// The jumper
   /// </summary>
   JumperMainController jumper;

   /// <summary>
   /// Creates the functions for this controller
   /// </summary>
   /// <returns></returns>
   protected override StateFunction[] CreateStateFunctions()
   {
      // Time must be set before the state functions are created; 75% of it goes to building the
      // rumble and 25% to easing it off.
      var functions = new StateFunction[2]
      {
         new StateFunction { TotalTime = Time * 0.75f, Function = OnRumbleIncrease },
         new StateFunction { TotalTime = Time * 0.25f, Function = OnRumbleDecrease }
      };

      return functions;
   }

   /// <summary>
   /// Creates a large shake
   /// </summary>
   /// <param name="progress"></param>
   void OnRumbleIncrease(float progress)
   {
      // Magnitude appears twice, so the peak shake is Magnitude squared. A magnitude of 2 peaks at
      // 4.
      var mag = Magnitude * Mathf.Lerp(0, Magnitude, progress);
      look(mag);
   }

   /// <summary>
   /// Creates a small shake
   /// </summary>
   /// <param name="progress"></param>
   void OnRumbleDecrease(float progress)
   {
      var mag = Magnitude * Mathf.Lerp(Magnitude, 0, progress);
      look(mag);
   }

   /// <summary>
   /// Creates the shake by rotating the camera after moving it into a random place
   /// </summary>
   void look(float mag)
   {
      var shake = Random.onUnitSphere * mag;
      // Aims at a point 25 units ahead, pushed off by the shake, which sets the angle of the
      // jitter.
      var direction = transform.forward * 25.0f + shake + transform.position;
      transform.LookAt(direction);
   }

   /// <summary>
   /// Called when the rumble is complete
   /// </summary>
   protected override void OnComplete() {}

   /// <summary>
   /// Starts the effect by gathering the jumper
   /// </summary>
   protected override void OnStartBehaviour()
   {
      jumper = GameManagerController<CubeJumperGameManager>.Instance.Jumper;
   }
}

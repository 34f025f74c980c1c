using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.CameraEffects
{
   /// <summary>
   /// Camera behaviour for celebrating a win on a level
   /// </summary>
   public class CameraCelebrateBehaviour : StateTimedBehaviour<CubeJumperCameraController>
   {
      /// <summary>
      /// Creates the state functions for this class
      /// </summary>
      /// <returns></returns>
      protected override StateFunction[] CreateStateFunctions()
      {
         // The three states take 1.5 + 1.0 + 1.5 = 4 seconds in total: pan in, hold, then pan back
         // out.
         var functions = new StateFunction[3]
         {
            new StateFunction(){TotalTime = 1.5f, Function = OnPanInUpdate},
            new StateFunction(){TotalTime = 1.0f, Function = OnIdleUpdate},
            new StateFunction(){TotalTime = 1.5f, Function = OnPanOutUpdate},
         };

         return functions;
      }

      Vector3 zoomInPosition;

      Vector3 zoomOutPosition;

      /// <summary>
      /// Called when the behaviour start, initializes the different
      /// zoom positions for each state function
      /// </summary>
      protected override void OnStartBehaviour()
      {
         // The camera zooms in to the point halfway between itself and the jumper, then returns to
         // where it started.
         zoomInPosition = Vector3.Lerp(transform.position, GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform.position, 0.5f);
         zoomOutPosition = transform.position;
      }

         /// <summary>
         /// Called when the state function update is called and the function
         /// being run is the Pan In function
         /// </summary>
         /// <param name="progress"></param>
         void OnPanInUpdate(float progress)
         {
            transform.position = Vector3.Lerp(zoomOutPosition, zoomInPosition, progress);
         }

         /// <summary>
         /// Called when the state function update is called and the function
         /// being run is the Idle function
         /// </summary>
         /// <param name="progress"></param>
         void OnIdleUpdate(float progress)
         {
         }

         /// <summary>
         /// Called when the state function update is called and the function
         /// being run is the Pan Out function
         /// </summary>
         /// <param name="progress"></param>
         void OnPanOutUpdate(float progress)
         {
            transform.position = Vector3.Lerp(zoomInPosition, zoomOutPosition, progress);
         }

         /// <summary>
         /// Called when the behaviour is completed
         /// </summary>
         protected override void OnComplete()
         {
         }
   }
}

using System;
using DormeNix.Common;
using DormeNix.Common.Behaviours.Movement;
using DormeNix.Common.GameManager;
using CubeJumper.Scripts.LevelXml;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.CameraEffects
{
   /// <summary>
   /// Pans over a level
   /// </summary>
   public class PanLevel : SmoothTimedBehaviour<CubeJumperCameraController>
   {
      /// <summary>
      /// The level xml file
      /// </summary>
      public LevelXml.Level LevelXML;
      /// <summary>
      /// The game object of the jumper
      /// </summary>
      GameObject jumper;

      /// <summary>
      /// Starting rotation
      /// </summary>
      Quaternion startRotation;

      /// <summary>
      /// End rotation
      /// </summary>
      Quaternion endRotation;

      /// <summary>
      /// The jumpers rigidbody
      /// </summary>
      Rigidbody jumperBody;

      /// <summary>
      /// The action of a pan
      /// </summary>
      public Action OnCompleteAction;

      /// <summary>
      /// Updates the camera with a lerp between end and start rotation
      /// </summary>
      /// <param name="pct"></param>
      protected override void TimedUpdate(float pct)
      {
         // Moves the camera controller instance, not this object's own transform.
         DormeNix.Common.CameraManager.CameraController<CubeJumperCameraController>.Instance.transform.rotation = Quaternion.Lerp(startRotation, endRotation, pct);
         // CameraPanPath needs at least four points.
         DormeNix.Common.CameraManager.CameraController<CubeJumperCameraController>.Instance.transform.position =
             DormeNix.Common.Math.Curves.Curve.Bezier(LevelXML.CameraPanPath[0], LevelXML.CameraPanPath[1], LevelXML.CameraPanPath[2], LevelXML.CameraPanPath[3], pct);
      }

      protected override void OnComplete()
      {
         // OnCompleteAction must be assigned before the pan ends, or this call throws.
         OnCompleteAction();
      }

      /// <summary>
      /// Sets up the level pan camera curve, and the pan rotations
      /// </summary>
      protected override void OnStartBehaviour()
      {
         // Parks the jumper 200 units up, with no physics, so it stays out of view during the pan.
         jumper = GameObject.Find(JumperTokens.GameObjectName);
         jumperBody = jumper.GetComponent<Rigidbody>();
         jumperBody.isKinematic = true;
         jumperBody.useGravity = false;

         jumper.transform.position = new Vector3(0, 200, 0);

         GameManagerController<CubeJumperGameManager>.Instance.LevelHud.ShowCameraPanTitle(LevelXML.CameraPanTitle, LevelXML.SubTitle);

         startRotation = Quaternion.Euler(LevelXML.CameraPanStartRotation);
         endRotation = Quaternion.Euler(LevelXML.CameraPanEndRotation);

         totalDeltaTime = 0;
         // The pan always takes 4 seconds and restarts from zero.
         TotalTime = 4;
      }
   }
}

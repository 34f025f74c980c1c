using DormeNix.Common;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.CameraEffects
{
   /// <summary>
   /// Makes the camera point to the target cube (the jumpers next jump)
   /// </summary>
   public class PointToTarget : MonoBehaviour
   {
      PlayPauseHandlingBehaviour playPauseHandlingBehaviour;

      /// <summary>
      /// The distance between the camera and the target
      /// </summary>
      public float Distance;

      /// <summary>
      /// The height offset
      /// </summary>
      float heightOffset;

      /// <summary>
      /// The destination the camera is moving to
      /// </summary>
      Quaternion destination;

      /// <summary>
      /// The position the camera is trying to point to
      /// </summary>
      Vector3 targetPosition;

      /// <summary>
      /// The game objects reference to where the camera should be pointing
      /// to get the lighting positon
      /// </summary>
      GameObject lighting;

      void Awake()
      {
         playPauseHandlingBehaviour = GetComponent<PlayPauseHandlingBehaviour>();
      }

      /// <summary>
      /// Sets up some object references
      /// </summary>
      void Start()
      {
         // This value is computed once in Start, so a later change to the camera height or level
         // position is not picked up.
         heightOffset = DormeNix.Common.CameraManager.CameraController<CubeJumperCameraController>.Instance.height - GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.transform.position.y;
         lighting = DormeNix.Common.CameraManager.CameraController<CubeJumperCameraController>.Instance.Lighting;
      }

      /// <summary>
      /// Called every update, after update -- for something like a camera
      /// direct look
      /// </summary>
      void LateUpdate()
      {
         // While paused, deltaTime is scaled; otherwise it is unscaled, so following does not
         // depend on the game's time scale.
         float deltaTime = playPauseHandlingBehaviour.IsPaused ? Time.deltaTime : Time.unscaledDeltaTime;

         // Returns when there is no jumper, when it has no target and is not spawning, or when it
         // is spawning with no cube yet (a level's first spawn).
         if (GameManagerController<CubeJumperGameManager>.Instance.Jumper == null || (GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetTargetCube() == null && !GameManagerController<CubeJumperGameManager>.Instance.Jumper.IsSpawning)
             || (GameManagerController<CubeJumperGameManager>.Instance.Jumper.IsSpawning && GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetCurrentCube() == null))
         {
            return;
         }
         GameObject cube = null;

         if (GameManagerController<CubeJumperGameManager>.Instance.Jumper.IsSpawning)
         {
            cube = GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetCurrentCube().gameObject;
         }
         else
         {
            cube = GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetTargetCube().gameObject;
         }

         if (!GameManagerController<CubeJumperGameManager>.Instance.Jumper.TargetIsPlatform)
         {
            // Sits diagonally at front-left of the cube, Distance units out and raised by
            // heightOffset.
            targetPosition = (cube.transform.forward - cube.transform.right).normalized * Distance;
            targetPosition.y += heightOffset;
            var finalPosition = cube.transform.position + targetPosition;
            transform.position = Vector3.Lerp(transform.position, finalPosition, 1.0f * deltaTime);
         }
         else
         {
            // For platform targets the last computed offset is reused at 1.5 times its size, so
            // this branch depends on the one above having run earlier.
            transform.position = Vector3.Lerp(transform.position, cube.transform.position + targetPosition * 1.5f, 2.0f * deltaTime);
         }

         destination = Quaternion.LookRotation(GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform.position - transform.position);
         // Always turns to face the jumper itself, not the cube.
         transform.rotation = Quaternion.Lerp(transform.rotation, destination, 2.0f * deltaTime);
      }
   }
}

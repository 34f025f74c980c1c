/*
 * Turns taps and clicks into jumps. The screen is split into four quadrants around the jumper's
 * on-screen position, and the quadrant touched picks that diagonal neighbour of the jumper's
 * current cube. A touch on the pause button is ignored, and so is a target cube that is flipping.
 * Platform-like targets get a longer jump value and turn off CanBeKilled.
 */
using DormeNix.Common.CameraManager;
using DormeNix.Common.GameManager;

using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.Jumper;

using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.States
{
  public class MainGameState : BaseJumperState
  {
    Rect[] screenMap;

    Rect ignoreInputRectangle;

    /// <summary>
    /// Values 0 to 3 match the screenMap indices, so a quadrant index casts straight to a
    /// direction.
    /// </summary>
    enum TouchDirection
    {
      None = -1,
      TopLeft = 0,
      TopRight = 1,
      BottomLeft = 2,
      BottomRight = 3
    }

    Camera mainCamera;

    public override void EnterState()
    {
      base.EnterState();

      this.mainCamera = CameraController<CubeJumperCameraController>.Instance.GetComponent<Camera>();

      screenMap = new Rect[4];

      // The ignored area comes from the pause button's anchors as screen fractions, so it matches
      // the button only when its offsets are zero and its parent spans the screen.
      RectTransform pauseButtonRect = GameObject.Find(UITokens.PauseButton).GetComponent<RectTransform>();

      float width = (pauseButtonRect.anchorMax.x - pauseButtonRect.anchorMin.x) * Screen.width;
      float height = (pauseButtonRect.anchorMax.y - pauseButtonRect.anchorMin.y) * Screen.height;

      ignoreInputRectangle = new Rect(new Vector2(pauseButtonRect.anchorMin.x * Screen.width, pauseButtonRect.anchorMin.y * Screen.height), new Vector2(width, height));

      GameManagerController<CubeJumperGameManager>.Instance.Jumper.dead = false;
    }

    public override void LateUpdate()
    {
      // Input is read only when the jumper stands still, may jump, is not falling and is alive.
      if (!this.controller.IsJumping && this.controller.CanJump && !this.controller.IsFalling && !this.controller.dead)
      {
        TouchDirection touchDirection = TouchDirection.None;

        // A held touch counts on every frame, while the mouse counts only on the frame its button
        // goes down.
        if (Input.touchCount > 0 || Input.mousePresent && Input.GetMouseButtonDown(0))
        {
          // Recomputed on each input because the jumper moves on screen.
          CalculateScreenMap();

          Vector2 position = Vector2.zero;

          if (Input.touchCount > 0)
          {
            position = Input.GetTouch(0).position;
          }
          else
          {
            position = Input.mousePosition;
          }

          for (int s = 0; s < screenMap.Length; ++s)
          {
            if (screenMap[s].Contains(position))
            {
              // The pause button sits in the bottom-right quadrant; a press on it ends the loop
              // with no direction.
              if (s == 3 && ignoreInputRectangle.Contains(position))
              {
                continue;
              }

              touchDirection = (TouchDirection)s;
              break;
            }
          }
        }

        BaseCube nextCube = null;
        switch (touchDirection)
        {
        case TouchDirection.BottomLeft:
          nextCube = this.controller.GetCurrentCube().BottomLeft;
          break;

        case TouchDirection.BottomRight:
          nextCube = this.controller.GetCurrentCube().BottomRight;
          break;

        case TouchDirection.TopLeft:
          nextCube = this.controller.GetCurrentCube().TopLeft;
          break;

        case TouchDirection.TopRight:
          nextCube = this.controller.GetCurrentCube().TopRight;
          break;
        }

        if (nextCube != null)
        {
          if ((nextCube.Occupant & (int)CubeOccupantType.Flipping) != (int)CubeOccupantType.Flipping)
          {
            switch (nextCube.JumperCubeType)
            {
            case BaseCube.CubeType.PushButton:
            // These targets pass 1.2 instead of 0 and make the jumper unkillable during the jump.
            case BaseCube.CubeType.TravelingPlatform:
            case BaseCube.CubeType.SpringBoard:
              controller.CanBeKilled = false;
              controller.TargetIsPlatform = true;
              controller.OnInputForJumpComplete(nextCube, 1.2f);
              break;

            case BaseCube.CubeType.Void:
              controller.TargetIsPlatform = false;
              controller.OnInputForJumpComplete(nextCube, 0);
              break;

            default:
              CameraController<CubeJumperCameraController>.Instance.PointToTarget(nextCube.gameObject, 0);
              controller.TargetIsPlatform = false;
              controller.OnInputForJumpComplete(nextCube, 0);
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Splits the screen at the jumper's rounded screen position. For example, on a 1080 by 1920
    /// screen with the jumper at (540.4, 800), the top-left quadrant starts at (0, 800) and is 540
    /// by 1120, and the bottom-right starts at (540, 0) and is 540 by 800.
    /// </summary>
    void CalculateScreenMap()
    {
      Vector3 jumpScreen = this.mainCamera.WorldToScreenPoint(this.controller.transform.position);

      float horzSplit = Mathf.Round(jumpScreen.x);
      float horzSplit2 = Screen.width - horzSplit;

      float vertSplit = Mathf.Round(jumpScreen.y);
      float vertSplit2 = Screen.height - vertSplit;

      this.screenMap[0] = new Rect(new Vector2(0, vertSplit), new Vector2(horzSplit, vertSplit2)); // Top Left
      this.screenMap[1] = new Rect(new Vector2(horzSplit, vertSplit), new Vector2(horzSplit2, vertSplit2)); // Top Right
      this.screenMap[2] = new Rect(Vector2.zero, new Vector2(horzSplit, vertSplit)); // Bottom Left
      this.screenMap[3] = new Rect(new Vector2(horzSplit, 0), new Vector2(horzSplit2, vertSplit)); // Bottom Right
    }
  }
}

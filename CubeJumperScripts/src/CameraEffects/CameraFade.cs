/*
 * Fades a plane in front of the camera and drives global shader values centred on the jumper's
 * current cube, while a second camera copies the main camera's pose. Awake caches the plane's
 * renderer and property block, then hides the plane and the second camera. OnStartBehaviour moves
 * the jumper and its cube to layer 13, places both objects and turns the global shader values on.
 * TimedUpdate raises the plane's alpha with progress and narrows the shader max. OnComplete turns
 * the global values off, hides both objects and resets the layers.
 */
using CubeJumper.Scripts.Constants;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.CameraEffects {
   public class CameraFade : TimedBehaviour<CubeJumperCameraController> {
      public GameObject FadePlane;
      public Camera DeathFadeCamera;
      public float FadePlaneAlpha;
      FadePlaneController fpController;
      public Color FadeToColor;

      MeshRenderer planeRender;
      float alpha;
      MaterialPropertyBlock fadePlaneProperties;

      protected override void Awake () {
         base.Awake();
         // Reads the renderer's current property values into the block once, so each later
         // SetPropertyBlock writes them back along with the new alpha.
         planeRender = FadePlane.GetComponent<MeshRenderer>();
         fadePlaneProperties = new MaterialPropertyBlock();
         planeRender.GetPropertyBlock(fadePlaneProperties);
         FadePlane.SetActive(false);
         DeathFadeCamera.gameObject.SetActive(false);
      }

      /// <summary>
      /// Sets the layer on this transform, then recurses depth-first so every descendant gets the
      /// same layer.
      /// </summary>
      public void setPlayerToLayer(Transform trans, int layer) {
         trans.gameObject.layer = layer;
         foreach (Transform child in trans) setPlayerToLayer(child, layer);
      }

      protected override void OnStartBehaviour () {
         fadePlaneProperties.SetFloat(CameraToken.ShaderAlphaProperty, 0);
         planeRender.SetPropertyBlock(fadePlaneProperties);

         var cube = GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetCurrentCube();
         setPlayerToLayer(cube.transform, 13);
         setPlayerToLayer(GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform, 13);
         FadePlane.gameObject.SetActive(true);
         // The direction must be taken before the plane moves: the plane ends one unit from the
         // camera, along the line to where it was, with its up axis facing back at the camera.
         var direction = (transform.position - FadePlane.transform.position).normalized;
         FadePlane.gameObject.transform.up = -transform.forward;
         FadePlane.transform.position = transform.position - direction;
         DeathFadeCamera.gameObject.SetActive(true);

         DeathFadeCamera.gameObject.transform.forward = transform.forward;
         DeathFadeCamera.transform.position = transform.position;

         // A w of 1 marks a point; the min of 1.5 and max of 50 start the range that TimedUpdate
         // narrows.
         Vector4 position = new Vector4(cube.transform.position.x, cube.transform.position.y, cube.transform.position.z, 1);
         Shader.SetGlobalVector(CameraToken.ShaderPositionProperty, position);
         Shader.SetGlobalFloat(CameraToken.ShaderMinProperty, 1.5f);
         Shader.SetGlobalFloat(CameraToken.ShaderMaxProperty, 50);
         Shader.SetGlobalInt(CameraToken.ShaderUseGlobalProperty, 1);
      }

      /// <summary>
      /// For example, at pct 0.5 the alpha is 0.5 and the shader max is Lerp(50, 6, 0.5) = 28.
      /// </summary>
      protected override void TimedUpdate (float pct) {
         fadePlaneProperties.SetFloat(CameraToken.ShaderAlphaProperty, pct);
         planeRender.SetPropertyBlock(fadePlaneProperties);
         Shader.SetGlobalFloat(CameraToken.ShaderMaxProperty, Mathf.Lerp(50, 6, pct));
      }

      protected override void OnComplete () {
         Shader.SetGlobalInt(CameraToken.ShaderUseGlobalProperty, 0);
         FadePlane.gameObject.SetActive(false);
         DeathFadeCamera.gameObject.SetActive(false);

         // Puts the cube back on layer 9 and the jumper on the Jumper layer. This assumes those were
         // their layers before the fade.
         setPlayerToLayer(GameManagerController<CubeJumperGameManager>.Instance.Jumper.GetCurrentCube().transform, 9);
         setPlayerToLayer(GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform, (int)Layer.Jumper);
      }
   }
}

/*
 * Drives the camera through a timed two-state sequence, run in late update, when the cog level
 * rotates. It first pans for one second along a cubic Bezier and then holds for three seconds at
 * the target, looking at the jumper throughout. The pan starts from a temporary anchor object that
 * is parented to the control cube group, so the anchor's position follows that group while it
 * moves. Automatic camera aiming is switched off at the start and restored, with the anchor
 * destroyed, on completion.
 */
namespace CubeJumper.Scripts.Level.CogLevel
{
	using CubeJumper.Scripts.CameraEffects;
	using CubeJumper.Scripts.Cube;
	using CubeJumper.Scripts.Jumper;
	using DormeNix.Common.Behaviours;
	using DormeNix.Common.CameraManager;
	using DormeNix.Common.GameManager;
	using DormeNix.Common.Math.Curves;
	using UnityEngine;

	public class CameraPanOutBehaviour : StateTimedBehaviour<CogLevelController>
	{
        [SerializeField]
        private CubeGroup controlCubeGroup;

        [SerializeField]
		private Transform panOutTarget;

		[SerializeField]
		private Transform[] panOutHandles;

		/// <summary>
		/// Created in OnStartBehaviour and destroyed in OnComplete, so it only exists while the
		/// sequence runs.
		/// </summary>
		private GameObject panOutSource;

		protected override StateFunction[] CreateStateFunctions()
		{
			// States run in array order: the one-second pan, then a three-second hold at the
			// target.
			return new StateFunction[]
			{
				new StateFunction() 
				{
					Function = this.OnPanOutUpdate,
					FunctionType = StateFunctionType.LateUpdate,
					TotalTime = 1f
				},
				new StateFunction()
				{
					Function = this.OnIdleUpdate,
					FunctionType = StateFunctionType.LateUpdate,
					TotalTime = 3f
				}
			};
		}

		protected override void OnStartBehaviour()
		{
			// Stops the camera's own aiming component so it does not override the position and
			// LookAt set each frame here.
			CameraController<CubeJumperCameraController>.Instance.GetComponent<PointToTarget>().enabled = false;
            this.panOutSource = new GameObject();
            this.panOutSource.name = "CamerPanOutSource";
            // Parenting to the control group makes the curve's start point move with that group,
            // so the Bezier is rebuilt from its current position every frame.
            this.panOutSource.transform.parent = this.controlCubeGroup.transform;
			this.panOutSource.transform.position = CameraController<CubeJumperCameraController>.Instance.transform.position;
		}

		private void OnPanOutUpdate(float progress)
		{
			// SmoothStep applied twice gives a stronger ease-in and ease-out, for example progress
			// 0.25 becomes 0.156 and then about 0.066.
			float new_progress = Mathf.SmoothStep(0, 1f, progress);
			new_progress = Mathf.SmoothStep(0, 1f, new_progress);
			Vector3[] curve = new Vector3[4];

			// The start point and both handles are read every frame, so any movement of these
			// transforms during the pan bends the path live.
			curve[0] = this.panOutSource.transform.position;
			curve[1] = this.panOutHandles[0].position;
			curve[2] = this.panOutHandles[1].position;
			curve[3] = this.panOutTarget.position;

			Vector3 point = Curve.Bezier(curve, new_progress);
			
			CameraController<CubeJumperCameraController>.Instance.transform.position = point;
			CameraController<CubeJumperCameraController>.Instance.transform.LookAt(GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform);
		}

		private void OnIdleUpdate(float progress)
		{
			// Pins the camera to the pan target for the whole hold, in case the target or the
			// jumper moves.
			CameraController<CubeJumperCameraController>.Instance.transform.position = this.panOutTarget.position;
			CameraController<CubeJumperCameraController>.Instance.transform.LookAt(GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform);
		}

		protected override void OnComplete()
		{
			Destroy(this.panOutSource);
			CameraController<CubeJumperCameraController>.Instance.GetComponent<PointToTarget>().enabled = true;
		}
	}
}

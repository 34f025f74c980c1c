/*
 * Turns the cog level's three cube groups half a turn about their own up axes, alternating
 * direction from group to group, while moving the springboard platform along a Bezier through four
 * stored points. OnStartBehaviour captures the original rotations and builds the curve, in forward
 * or reversed order depending on the controller's facing flag, and then flips that flag.
 * TimedUpdate rebuilds each rotation from the captured start, so no error accumulates. OnComplete
 * reads the flipped flag to rewire cube neighbours and springboard targets, then unlocks the
 * groups and releases the jumper.
 */
namespace CubeJumper.Scripts.Level.CogLevel
{
	using CubeJumper.Scripts.Cube;
	using DormeNix.Common;
	using DormeNix.Common.Behaviours;
	using DormeNix.Common.Behaviours.Movement;
	using DormeNix.Common.GameManager;
	using DormeNix.Common.Math.Curves;
	using UnityEngine;

	public class RotateGroupsBehaviour : SmoothTimedBehaviour<CogLevelController>
	{
		private int clockWiseDirection;
		/// <summary>
		/// Order is right-hand, control, left-hand; index 1 is the control group, which the slinky
		/// is attached to and which the springboard always targets.
		/// </summary>
		private CubeGroup[] groups;
		private float[] targetAngles;
		private Quaternion[] originalRotations;
		private Vector3[] rotationAxis;
		/// <summary>
		/// Index permutation into the controller's four springboard points; reversed when the level
		/// is not in its original facing, so the platform travels back the way it came.
		/// </summary>
		private int[] curveOrder;
		/// <summary>
		/// Allocated once in Awake and refilled on every start.
		/// </summary>
		private Vector3[] platformCurve;

		protected override void Awake()
		{
			base.Awake();

			this.platformCurve = new Vector3[4];
		}

		protected override void OnStartBehaviour()
		{
			this.groups = new CubeGroup[]
				{
					this.mainController.RightHandGroup.GetComponent<CubeGroup>(),
					this.mainController.ControlGroup.GetComponent<CubeGroup>(),
					this.mainController.LeftHandGroup.GetComponent<CubeGroup>(),
				};

			this.targetAngles = new float[this.groups.Length];
			this.originalRotations = new Quaternion[this.groups.Length];
			this.rotationAxis = new Vector3[this.groups.Length];
			// Starts at 1 and is negated after each group, giving directions 1, -1, 1.
			this.clockWiseDirection = 1;

			for (int i = 0; i < this.groups.Length; i++)
			{
				this.groups[i].IsMoving = true;
				this.originalRotations[i] = this.groups[i].transform.rotation;
				this.rotationAxis[i] = this.groups[i].transform.up;

				// A group at exactly 45 degrees of yaw turns +180 times the direction and any
				// other yaw turns -180 times it, so a group at 45 with direction 1 gets 180, and
				// the next group, not at 45 with direction -1, also gets 180.
				if (this.groups[i].transform.rotation.eulerAngles.y == 45.0f)
				{
					this.targetAngles[i] = 180 * this.clockWiseDirection;
				}
				else
				{
					this.targetAngles[i] = -180 * this.clockWiseDirection;
				}

				this.clockWiseDirection *= -1;
			}

			this.curveOrder = this.mainController.IsOriginalFacing ? new int[] { 0, 1, 2, 3 } : new int[] { 3, 2, 1, 0 };
			this.platformCurve[0] = this.mainController.SpringboardPlatformCoordinates[this.curveOrder[0]];
			this.platformCurve[1] = this.mainController.SpringboardPlatformCoordinates[this.curveOrder[1]];
			this.platformCurve[2] = this.mainController.SpringboardPlatformCoordinates[this.curveOrder[2]];
			this.platformCurve[3] = this.mainController.SpringboardPlatformCoordinates[this.curveOrder[3]];
			// Flipped after the curve is built, so OnComplete sees the facing the level is turning
			// into.
			this.mainController.IsOriginalFacing = !this.mainController.IsOriginalFacing;
			
			GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(this.mainController.AudioSources[0], 1f);

			if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.SlinkyInstance != null)
			{
				// Parents the slinky to the control group for the duration of the turn; OnComplete
				// clears it.
				GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.SlinkyInstance.SetParentTransform(this.groups[1].transform);
			}
		}

		protected override void TimedUpdate(float pct)
		{
			for (int i = 0; i < this.groups.Length; i++)
			{
				// The rotation is computed from the stored original each frame rather than applied
				// incrementally, so at pct 1 every group sits exactly its target angle from where
				// it started.
				this.groups[i].transform.rotation = Quaternion.AngleAxis(this.targetAngles[i] * pct, this.rotationAxis[i]) * this.originalRotations[i];
			}

			this.mainController.SpringboardPlatform.transform.position = Curve.Bezier(this.platformCurve, pct);
		}

		protected override void OnComplete()
		{
			// True here means the level has just turned back to its original facing: group 2 cube
			// 13 gets a void neighbour, group 0 cube 21 connects to the springboard, and the
			// springboard targets group 0 cube 21 and group 1 cube 3. The else branch mirrors this
			// for groups 0 and 2.
			if (this.mainController.IsOriginalFacing)
			{
				this.groups[2][13].BottomLeft = this.groups[2].VoidCubes[10];
				this.groups[0][21].TopRight = this.mainController.SpringboardPlatform;
				this.mainController.SpringboardPlatform.TargetCubes.Clear();
				this.mainController.SpringboardPlatform.TargetCubes.Add(this.groups[0][21]);
				this.mainController.SpringboardPlatform.TargetCubes.Add(this.groups[1][3]);
			}
			else
			{
				this.groups[0][21].TopRight = this.groups[0].VoidCubes[17];
				this.groups[2][13].BottomLeft = this.mainController.SpringboardPlatform;
				this.mainController.SpringboardPlatform.TargetCubes.Clear();
				this.mainController.SpringboardPlatform.TargetCubes.Add(this.groups[2][13]);
				this.mainController.SpringboardPlatform.TargetCubes.Add(this.groups[1][3]);
			}

			this.mainController.AudioSources[0].Stop();
			// The jumper is released only after the neighbour links and springboard targets are
			// rewired.
			this.mainController.PushButtonController.ReleaseJumper();

			foreach (var group in this.groups)
			{
				group.IsMoving = false;
			}

			if (GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.SlinkyInstance != null)
			{
				GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.SlinkyInstance.ClearParentTransform();
			}
		}
	}
}

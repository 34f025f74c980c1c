/*
 * Turns the horizontal wheel about its up axis. It also moves the two groups vertically, between
 * the heights of the connecting and abandoned anchors, while the base class swaps their rotations.
 * On completion it tells the level controller to rebuild paths.
 */
namespace CubeJumper.Scripts.Level.DoubleSwitch
{
	using DormeNix.Common.Behaviours;
	using DormeNix.Common.CameraManager;
	using DormeNix.Common.GameManager;
	using UnityEngine;

	public class HorizontalWheelRotationBehaviour : WheelRotationBehaviour {
		protected override void Awake()
		{
			base.Awake();

			this.rotationAxis = this.transform.up;
		}

		protected override void TimedUpdate(float progress)
		{
			base.TimedUpdate(progress);
			// Heights are lerped linearly by progress, opposite to each other: the connecting
			// group goes from the connecting anchor's height to the abandoned anchor's height, and
			// the abandoned group goes the other way.
			this.AdjustHeight(this.connectingIndex, progress, this.connectingPosition.position.y, this.abandonedPosition.position.y);
			this.AdjustHeight(this.abandonedIndex, progress, this.abandonedPosition.position.y, this.connectingPosition.position.y);
		}

		protected override void OnComplete()
		{
			base.OnComplete();
			// Runs after base.OnComplete has swapped the indices, so the controller reads the
			// newly connecting group.
			this.mainController.OnHorizontalWheelRotateComplete();
        }

        private void AdjustHeight(int groupIndex, float progress, float sourceHeight, float targetHeight)
		{
			Vector3 position = this.groupTransforms[groupIndex].position;
			position.y = Mathf.Lerp(sourceHeight, targetHeight, progress);
			this.groupTransforms[groupIndex].position = position;
		}
	}
}

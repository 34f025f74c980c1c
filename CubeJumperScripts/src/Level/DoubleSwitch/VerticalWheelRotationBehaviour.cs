/*
 * Turns the vertical wheel about its forward axis and notifies the level controller once the base
 * rotation completes.
 */
namespace CubeJumper.Scripts.Level.DoubleSwitch
{
	using UnityEngine;

	public class VerticalWheelRotationBehaviour : WheelRotationBehaviour {
		protected override void Awake()
		{
			base.Awake();
			this.rotationAxis = this.transform.forward;
		}

		protected override void OnComplete()
		{
			base.OnComplete();
			this.mainController.OnVerticalWheelRotateComplete();
        }
	}
}

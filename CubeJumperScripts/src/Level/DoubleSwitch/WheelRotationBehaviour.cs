/*
 * Shared base for the double-switch wheels. Over a timed run it spins a wheel by 180 degrees,
 * swaps the rotations of two cube groups between two anchor transforms, and pulls the camera back
 * 25 units away from the jumper. OnComplete swaps which group index counts as connecting,
 * re-enables camera aiming and releases the jumper. Subclasses set the rotation axis in Awake and
 * call the base OnComplete before notifying the controller, so the controller sees the swapped
 * indices.
 */
namespace CubeJumper.Scripts.Level.DoubleSwitch
{
	using CubeJumper.Scripts.CameraEffects;
    using CubeJumper.Scripts.Cube;
    using CubeJumper.Scripts.LevelXml;
    using DormeNix.Common.Behaviours;
	using DormeNix.Common.Behaviours.Movement;
	using DormeNix.Common.CameraManager;
	using DormeNix.Common.GameManager;
	using UnityEngine;

	public abstract class WheelRotationBehaviour : SmoothTimedBehaviour<DoubleSwitchLevelController>
	{
		[SerializeField]
		protected Transform connectingPosition;

		[SerializeField]
		protected Transform abandonedPosition;

		[SerializeField]
		protected Transform wheel;

		[SerializeField]
		protected PushButtonPlatformController pushButtonPlatform;

		[SerializeField]
		protected Transform[] groupTransforms;
        
        /// <summary>
        /// Either 0 or 1, with abandonedIndex always holding the other value; they are swapped on
        /// every completion.
        /// </summary>
        protected int connectingIndex;
		protected int abandonedIndex;
		protected Vector3 rotationAxis;

		private AudioSource[] audioSources;
		private float wheelAngle;
		/// <summary>
		/// Cumulative degrees already applied this run; reset in OnStartBehaviour so each run adds
		/// exactly 180 degrees.
		/// </summary>
		private float lastWheelAngle;
		private float wheelAngleTarget;

        private Vector3 startCameraPosition;
        private Vector3 endCameraPosition;
        private Quaternion startRotation;
        private Quaternion endRotation;

        internal int ConnectingIndex
        {
            get { return this.connectingIndex; }
        }

        internal int AbandonedIndex
        {
            get { return this.abandonedIndex; }
        }

		protected override void Awake()
		{
			base.Awake();
			this.audioSources = this.GetComponents<AudioSource>();
			this.wheelAngleTarget = 180f;
			this.connectingIndex = 0;
			this.abandonedIndex = 1;
		}

		protected override void OnComplete()
		{
			// Swaps the indices, so the group that was just rotated into the connecting role is
			// reported through ConnectingIndex.
			if (this.connectingIndex == 0)
			{
				this.connectingIndex = 1;
				this.abandonedIndex = 0;
			}
			else
			{
				this.connectingIndex = 0;
				this.abandonedIndex = 1;
			}
            
			GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(this.audioSources[0], 1f);

            CameraController<CubeJumperCameraController>.Instance.GetComponent<PointToTarget>().enabled = true;

			this.pushButtonPlatform.ReleaseJumper();
		}

		protected override void OnStartBehaviour()
		{
			this.wheelAngle = 0f;
			this.lastWheelAngle = 0f;
            GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(this.audioSources[0], 1f);
			GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(this.audioSources[1], 1f);

            // Camera PAN OUT
            CameraController<CubeJumperCameraController>.Instance.GetComponent<PointToTarget>().enabled = false;
            // The end point lies 25 units farther out along the line from the jumper through the
            // camera, so the camera backs straight away from the jumper.
            this.endCameraPosition = CameraController<CubeJumperCameraController>.Instance.transform.position + (CameraController<CubeJumperCameraController>.Instance.transform.position - GameManagerController<CubeJumperGameManager>.Instance.Jumper.transform.position).normalized * 25f;
            this.startCameraPosition = CameraController<CubeJumperCameraController>.Instance.transform.position;
            // The camera is moved to the end point only to read that position for the look
            // rotation, then restored, so the run begins from the original pose.
            CameraController<CubeJumperCameraController>.Instance.transform.position = this.endCameraPosition;
            // The end rotation aims from the end point at the connecting anchor.
            this.endRotation = Quaternion.LookRotation(this.connectingPosition.position - CameraController<CubeJumperCameraController>.Instance.transform.position);
            this.startRotation = CameraController<CubeJumperCameraController>.Instance.transform.rotation;
            CameraController<CubeJumperCameraController>.Instance.transform.position = this.startCameraPosition;
        }

		protected override void TimedUpdate(float progress)
		{
			this.CalculateWheelAngle(progress);
			// The connecting group goes from the connecting anchor's rotation to the abandoned
			// one's, and the abandoned group goes the other way, so the groups trade orientations.
			this.groupTransforms[this.connectingIndex].rotation = Quaternion.Lerp(this.connectingPosition.rotation, this.abandonedPosition.rotation, progress);
			this.groupTransforms[this.abandonedIndex].rotation = Quaternion.Lerp(this.abandonedPosition.rotation, this.connectingPosition.rotation, progress);
            this.moveCamera(progress);
		}

        private void moveCamera(float progress)
        {
            float smooth_progress = Mathf.SmoothStep(0f, 1f, progress);
            // Position moves linearly with progress while rotation uses the eased value.
            CameraController<CubeJumperCameraController>.Instance.transform.position = Vector3.Lerp(this.startCameraPosition, this.endCameraPosition, progress);
            CameraController<CubeJumperCameraController>.Instance.transform.rotation = Quaternion.Lerp(this.startRotation, this.endRotation, smooth_progress);
        }

        protected void CalculateWheelAngle(float progress)
		{
			// Applies only the change since the last frame, because Rotate is relative. For
			// example, progress 0.25 gives 45 degrees, and then progress 0.5 gives 90 minus 45,
			// another 45 degrees.
			this.wheelAngle = progress * this.wheelAngleTarget;
			this.wheelAngle -= this.lastWheelAngle;
			this.wheel.Rotate(this.rotationAxis, this.wheelAngle);
			this.lastWheelAngle += this.wheelAngle;
		}
	}
}

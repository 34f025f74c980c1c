/*
 * Plays the jumper's electrocution death. On start it costs a life, fires the lightning and smoke,
 * makes the body kinematic and picks a point 1.25 above and 0.25 in front of the current cube's
 * target. The state functions are listed in this order: a 1.5 second jittering ascent to that
 * point, a zero-length step that remeasures the distance, a 0.5 second jittering descent to the
 * cube given to SetTargetCube, and 2.5 seconds in which the death animation is started once.
 * OnComplete leaves the jumper on that cube, hands it back to physics and reports the death.
 */
using DigitalRuby.ThunderAndLightning;
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Jumper
{
	class DeathByElectricBehaviour : StateTimedBehaviour<JumperMainController>
	{
		public float LightningTime = 2.4f;
		public LightningMeshSurfaceScript Lightning;
		public ParticleSystem ElectricSmoke;
		private int ElectricutedId;
		private Vector3 ascensionTarget;
		/// <summary>
		/// Radius of the random jitter at progress 0; ElectricuteUpdate shrinks it linearly to zero
		/// at progress 1.
		/// </summary>
		private float sphereSize = .06f;
		private float distanceToMove;
		private Vector3 originalPosition;
		private bool hasStartedDying;
		private Vector3 targetPosition;

		/// <summary>
		/// targetPosition, where the descent ends and where OnComplete leaves the jumper, is only
		/// set here, so this must be called before the descent state runs.
		/// </summary>
		public void SetTargetCube(Cube.BaseCube targetCube)
		{
			targetPosition = targetCube.ActiveTarget.transform.position;
		}

		protected override void Awake()
		{
			base.Awake();
			Lightning = GetComponent<LightningMeshSurfaceScript>();
			ElectricSmoke = GetComponent<ParticleSystem>();
			ElectricutedId = Animator.StringToHash(JumperTokens.ElectricutedAnimationName);
		}

		protected override void OnStartBehaviour()
		{
			GameManagerController<CubeJumperGameManager>.Instance.Lives--;
			Lightning.Trigger(LightningTime);
			ElectricSmoke.Play();
			mainController.AnimationController.Play(ElectricutedId);
			mainController.TurnOnIsKinematic();
			// For a cube target at (0,0,0) facing +z, the ascent point becomes (0, 1.25, 0.25).
			ascensionTarget = mainController.GetCurrentCube().ActiveTarget.transform.position;
			ascensionTarget.y += 1.25f;
			ascensionTarget += mainController.GetCurrentCube().ActiveTarget.transform.forward * .25f;
			// Measured from the starting position, so at progress 1 MoveTowards covers the whole
			// way to the ascent point.
			distanceToMove = Vector3.Distance(transform.position, ascensionTarget);
			originalPosition = transform.position;
			mainController.AnimationController.Play(JumperTokens.ElectricutedAnimationName, -1);
			// Reset on each start so the death animation is started once per run.
			hasStartedDying = false;
		}

		protected override StateFunction[] CreateStateFunctions()
		{
			return new[]
			{
				new StateFunction()
				{
					Function = OnElectricutedAscendUpdate,
					TotalTime = 1.5f
				},
				new StateFunction()
				{
					Function = OnRecalculateDistance,
					TotalTime = 0f
				},
				new StateFunction()
				{
					Function = OnElectricutedDescendUpdate,
					TotalTime = .5f
				},
				new StateFunction()
				{
					Function = OnDeathAnimationUpdate,
					TotalTime = 2.5f
				}
			};
		}

		private void OnElectricutedAscendUpdate(float progress)
		{
			ElectricuteUpdate(originalPosition, ascensionTarget, progress);
		}

		/// <summary>
		/// A zero-length state between ascent and descent, so the descent distance is measured from
		/// wherever the ascent actually left the jumper.
		/// </summary>
		private void OnRecalculateDistance(float progress)
		{
			distanceToMove = Vector3.Distance(transform.position, targetPosition);
		}

		private void OnElectricutedDescendUpdate(float progress)
		{
			ElectricuteUpdate(ascensionTarget, targetPosition, progress);
		}

		private void OnDeathAnimationUpdate(float progress)
		{
			// Only the first update of this state starts the death animation.
			if (hasStartedDying)
				return;

			mainController.AnimationController.Play(JumperTokens.DeathAnimationName);
			hasStartedDying = true;
		}

		/// <summary>
		/// Each frame rebuilds the position from source, moving distanceToMove times progress
		/// toward target, then adds a random offset within a shrinking sphere; at progress 0.5 the
		/// offset is at most 0.03, so jitter never builds up across frames.
		/// </summary>
		private void ElectricuteUpdate(Vector3 source, Vector3 target, float progress)
		{
			var offset = sphereSize - progress * sphereSize;
			transform.position = Vector3.MoveTowards(source, target, distanceToMove * progress);
			var randomPosition = Random.insideUnitSphere;
			randomPosition.x = transform.position.x + randomPosition.x * offset;
			randomPosition.y = transform.position.y + randomPosition.y * offset;
			randomPosition.z = transform.position.z + randomPosition.z * offset;
			transform.position = randomPosition;
		}

		protected override void OnComplete()
		{
			// Leaves the jumper on the target cube, where the descent ended, before physics resumes.
			transform.position = targetPosition;
			mainController.TurnOffIsKinematic();
			mainController.OnDeathComplete();
		}
	}
}

/*
 * Plays the death from falling to the floor: physics is frozen, the jumper is dropped 5 units, a
 * life is lost and the level cleaned up, and a shattered jumper is spawned 1 unit above where it
 * stood and exploded. The state then waits before destroying the shattered object and reporting
 * the death.
 */
using DormeNix.Common.Behaviours;
using DormeNix.Common.GameManager;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.Jumper
{
	class FallToFloorDeathBeahviour : TimedBehaviour<JumperMainController>
	{
		GameObject shatteredJumper;

		protected override void OnStartBehaviour()
		{
			mainController.TurnOnIsKinematic();
			var currentPosition = transform.position;
			transform.position = new Vector3(transform.position.x, transform.position.y - 5, transform.position.z);
			var jumperExplosion = Resources.Load(JumperTokens.DestructableJumperName) as GameObject;
			shatteredJumper = GameObject.Instantiate<GameObject>(jumperExplosion);
			shatteredJumper.transform.position = new Vector3(currentPosition.x, currentPosition.y + 1, currentPosition.z);
			GameManagerController<CubeJumperGameManager>.Instance.Lives--;
			GameManagerController<CubeJumperGameManager>.Instance.CurrentLevel.CleanUpLevel();
			var destructableScript = shatteredJumper.GetComponent<Blackhole.DestructableItem>();
			// The wait comes from the spawned object, so this state lasts exactly as long as its
			// cleanup delay.
			TotalTime = destructableScript.CleanupWaitTime;
			destructableScript.Explode();
			GameManagerController<CubeJumperGameManager>.Instance.PlayAudio(mainController.AudioSources[3], 1f);
		}

		protected override void TimedUpdate(float pct)
		{
		}

		protected override void OnComplete()
		{
			GameObject.Destroy(shatteredJumper);
			mainController.OnDeathComplete();
		}
	}
}

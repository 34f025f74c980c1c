/*
 * Bomb effect: once activated, it hides the pickup mesh and runs a coroutine over every enemy
 * registered in EnemyExplodeBehavior's static list. The coroutine explodes them one per frame with
 * a sound, then destroys them all and empties the list. It may then unlock an achievement, and it
 * reports completion through OnComplete.
 */
using System.Collections;
using System.Collections.Generic;
using CubeJumper.Scripts.Constants;
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.BombPowerUp
{
	public class BombPowerUpMainController : BasePowerUpBehaviour
	{
		private AudioSource[] AudioSources;

		private MeshRenderer mr;
		
		private CubeJumperGameManager game;
		
		private void Awake()
		{
			AudioSources = GetComponents<AudioSource>();
			mr = GetComponent<MeshRenderer>();

			game = CubeJumperGameManager.Instance;
		}
		
		protected override void ActivatePowerUp()
		{
			StartCoroutine(ExplodeAll());

			mr.enabled = false;
		}
		
		private IEnumerator ExplodeAll()
		{
			int explodeCount = 0;
			
			// With no list yet, the coroutine ends at once without calling OnComplete.
			if(EnemyExplodeBehavior.EnemyExplodeComponents == null)
				yield break; // this is a stale bomb powerup / there isn't a reference to the enemies on screen so  let's just end here.
			
			// Count is read on each pass, so enemies that register during the per-frame yields are
			// exploded too. Destroyed entries read as null and are skipped.
			for (int i = 0; i < EnemyExplodeBehavior.EnemyExplodeComponents.Count; ++i)
			{
				var exploder = EnemyExplodeBehavior.EnemyExplodeComponents[i];

				if (exploder == null)
					continue;

				exploder.Explode();

				CubeJumperGameManager.Instance.PlayAudio(AudioSources[0], 1f);
				
				explodeCount++;
				
				yield return new WaitForEndOfFrame();
			}

			for (int i = 0; i < EnemyExplodeBehavior.EnemyExplodeComponents.Count; ++i)
			{
				var exploder = EnemyExplodeBehavior.EnemyExplodeComponents[i];

				if (exploder == null)
					continue;
				
				Destroy(exploder.gameObject);
			}
			
			EnemyExplodeBehavior.EnemyExplodeComponents.Clear();

			// Four or more explosions unlock the achievement, once and only for a signed-in
			// player.
			if (explodeCount >= 4 && game.AchievementsService.IsSignedIn && !game.AchievementsService.CheckIfAchievementIsUnlocked(AchievementToken.WellThatWasMessy))
			{
				game.AchievementsService.UnlockAchievement(AchievementToken.WellThatWasMessy);
			}
			
			OnComplete();
		}
	}
}

/*
 * Fires roman candles from a landed firework at every cube of a group. Launch makes one candle per
 * cube in a random colour from the FireworkMainController's prefabs and registers it for level
 * clean-up. It then starts a coroutine with a random 0 to 3 second delay. After the delay, the
 * coroutine checks that the cube is still a valid target, starts the launcher's fire and animation
 * if the fire isn't already playing, and shoots the candle from one unit above the launcher.
 */
using System.Collections;
using CubeJumper.Scripts.Cube;
using DormeNix.Common.GameManager;
using DormeNix.Common.Math.Trajectory;
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.FireWorks.RomanCandle
{
	public class RomanCandleLaunchController : MonoBehaviour
	{
		public ParticleSystem fire;

		public FireworkMainController mainController;
	
		protected void Awake()
		{
			mainController = GetComponent<FireworkMainController>();
			fire = GetComponent<ParticleSystem>();
		
			// Hands the launcher to the current level's clean-up list, as Launch does for each
			// candle.
			CubeJumperGameManager.Instance.CurrentLevel.AddCleanUpObject(gameObject);
		}
		
		public void Launch(CubeGroup currentGroup)
		{
			//Start shooting at a random time.
			for (int i = 0; i < currentGroup.Count; i++)
			{
				RomanCandleMainController rc = null;
				
				switch (Random.Range(0, 4))
				{
					case 0:
						rc = Instantiate(mainController.RomanCandleRed).GetComponent<RomanCandleMainController>();
						break;
				
					case 1:
						rc = Instantiate(mainController.RomanCandleBlue).GetComponent<RomanCandleMainController>();
						break;	
					case 2:
						rc = Instantiate(mainController.RomanCandleWhite).GetComponent<RomanCandleMainController>();
						break;
					case 3:
						rc = Instantiate(mainController.RomanCandleGreen).GetComponent<RomanCandleMainController>();
						break;	
				}
				
				CubeJumperGameManager.Instance.CurrentLevel.AddCleanUpObject(rc.gameObject);
				
				StartCoroutine(launch(rc, currentGroup[i], Random.Range(0f, 3f)));
			}
		}

		private IEnumerator launch(RomanCandleMainController rc, BaseCube cube, float time)
		{
			yield return new WaitForSeconds(time); //add some random for good measure
		
			//here we need to make sure that targets haven't been removed since launching.
			bool canShoot = true;
		
			// No candle is shot at a cube that was destroyed, lost its target, or, for a
			// NeverEnding cube, was ripped away; that candle stays where it was made.
			if (cube == null || cube.ActiveTarget == null)
			{
				canShoot = false;
			}
			else if(cube.JumperCubeType == BaseCube.CubeType.NeverEnding)
			{
				NeverEndingScoringCube nSC = (NeverEndingScoringCube)cube;
			
				if(nSC.HasBeenRippedAway)
				{
					canShoot = false;
				}
			}

			if (canShoot)
			{
				if (!fire.isPlaying)
				{
					fire.Play();

					mainController.AnimationController.Play(0, 0);
				}
				
				rc.transform.position = transform.position + Vector3.up;
				rc.flightController.Shoot(TrajectoryCalculation.GetForce(rc.transform.position, cube.ActiveTarget.transform.position, Random.Range(1.75f, 4f))); //add some randomness                                                                                   
			}
		}
	}
}

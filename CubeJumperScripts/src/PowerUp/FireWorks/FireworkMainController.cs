/*
 * Landed firework box. On its first contact with a layer 9 object, it waits 0.5 to 1.25 seconds
 * and asks the RomanCandleLaunchController to fire at currentGroup. It then schedules its own
 * destruction MaxTime seconds later, and its four candle prefabs are read by that launcher.
 */
using System.Collections;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.PowerUp.FireWorks.RomanCandle;
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.FireWorks
{
	public class FireworkMainController : MonoBehaviour
	{
		public GameObject RomanCandleRed;
		
		public GameObject RomanCandleWhite;
		
		public GameObject RomanCandleBlue;
		
		public GameObject RomanCandleGreen;

		public float MaxTime = 20f;
		public RomanCandleLaunchController RomanLauncher;

		public BaseCube CurrentCube;

		public CubeGroup currentGroup;

		public Animator AnimationController;


		/// <summary>
		/// Guards against repeat contacts starting more launches.
		/// </summary>
		private bool launched = false;
		
		private void Awake()
		{
			RomanLauncher = GetComponent<RomanCandleLaunchController>();
			AnimationController = GetComponent<Animator>();
		}

		private IEnumerator StartLaunch()
		{
			yield return new WaitForSeconds(Random.Range(.5f, 1.25f));
			
			RomanLauncher.Launch(currentGroup);
			
			Destroy(gameObject, MaxTime);
		}
		
		private void OnCollisionEnter(Collision collision)
		{
			if (collision.gameObject.layer == 9 && !launched)
			{
				launched = true;
				
				StartCoroutine(StartLaunch());
			}
		}
	}
}

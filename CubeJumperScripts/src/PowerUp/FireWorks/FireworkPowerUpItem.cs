/*
 * Firework pickup. When collected, it plays its particles, hides its mesh and picks a random cube
 * with no occupant in the active group. It marks that cube as holding a power up and drops the
 * Fireworks prefab three units above the cube's target, wiring in the cube and group. The item
 * destroys itself one second later whether or not a cube was found.
 */
using System.Collections.Generic;
using CubeJumper.Scripts.Cube;
using CubeJumper.Scripts.PowerUp.FireWorks.RomanCandle;
using DormeNix.Common.GameManager;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CubeJumper.Scripts.PowerUp.FireWorks
{
	public class FireworkPowerUpItem : BasePowerUpItem
	{
		public GameObject Fireworks;
		public ParticleSystem FireworkParticles;
		private FireworkMainController mainController;
	
		private List<BaseCube> cubes = new List<BaseCube>();	
	
		protected override void Awake()
		{
			base.Awake();
			mainController = GetComponent<FireworkMainController>();
		}

		protected override void Trigger()
		{
			FireworkParticles.Play();
			meshRender.enabled = false;
			
			CubeGroup cg = CubeJumperGameManager.Instance.ActiveGroup;
			
			for (int i = 0; i < cg.Count; ++i)
			{
				if (cg[i].Occupant == (int)Constants.CubeOccupantType.None)
				{
					cubes.Add(cg[i]);
				}
			}

			if (cubes.Count > 0)
			{
				BaseCube randCube = cubes[Random.Range(0, cubes.Count)];

				// A cube without an ActiveTarget gets no fireworks, though the item is still
				// removed.
				if (randCube != null && randCube.ActiveTarget!=null)
				{
					randCube.Occupant = (int)Constants.CubeOccupantType.PowerUp;
					
					FireworkMainController fmc = Instantiate(Fireworks).GetComponent<FireworkMainController>();
					
					fmc.transform.position = randCube.ActiveTarget.transform.position + Vector3.up * 3;
					fmc.CurrentCube = randCube;
					fmc.currentGroup = cg;
				}
			}
			
			Destroy(gameObject, 1f);
		}
	}
}

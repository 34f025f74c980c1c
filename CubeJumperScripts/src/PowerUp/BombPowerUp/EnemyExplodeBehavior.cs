/*
 * Lets an enemy burst into pieces and smoke. In Awake, each enemy registers itself in a static
 * list that the bomb walks, and it prebuilds hidden piece objects as children plus one smoke
 * object. Explode records the kill in the level and total scores, hides and disables the enemy,
 * then launches each piece and starts the smoke; the pieces and smoke later remove themselves.
 * Reset shows the enemy again and stows the pieces.
 */
using System.Collections.Generic;
using UnityEngine;
using CubeJumper.Scripts.Constants;

namespace CubeJumper.Scripts.PowerUp.BombPowerUp
{
	public class EnemyExplodeBehavior : MonoBehaviour
	{
		/// <summary>
		/// Enemy object can use this to store reference to them.
		/// </summary>
		public static List<EnemyExplodeBehavior> EnemyExplodeComponents;

		private SkinnedMeshRenderer skinnedmeshrenderer;

		private MeshRenderer meshrenderer;

		public BoxCollider boxCollider;

		public Rigidbody rigidBody;
		
		private List<ExplodePieceController> pieces;

		/// <summary>
		/// Set in the inspector; each entry adds count pieces using its material. Example: entries
		/// with counts 3 and 5 give 8 pieces.
		/// </summary>
		public List<ExplodeMaterialInfo> partInfo;
		
		public ExplodeSmoke SmokeSystem;

		public Animator mainAnimation;
		
		/// <summary>
		/// Kills are counted in the scores only when this is above zero.
		/// </summary>
		public int ExplodePoint;

		public ExplodeEnemyType EnemyType;
		
		public enum ExplodeEnemyType
		{
			Pill,
			Rascal,
			FloatingBomber,
			Slinky,
			Electron
		}
		
		private void Awake()
		{
			mainAnimation = GetComponent<Animator>();
			
			if (EnemyExplodeComponents == null)
			{
				EnemyExplodeComponents = new List<EnemyExplodeBehavior>();
			}
		
			pieces = new List<ExplodePieceController>();
			
			skinnedmeshrenderer = GetComponent<SkinnedMeshRenderer>();
			meshrenderer = GetComponent<MeshRenderer>();
			boxCollider = GetComponent<BoxCollider>();
			rigidBody = GetComponent<Rigidbody>();
			
			GameObject go = Resources.Load(PowerUpToken.ExplodeParticleName) as GameObject;
			
			var orig = Resources.Load(PowerUpToken.ExplodeSmokeName) as GameObject;
			
			GameObject obj = Instantiate(orig);
			
			SmokeSystem = obj.GetComponent<ExplodeSmoke>();
			
			// Pieces are made up front as hidden children, so Explode only has to move and show
			// them.
			for (int i = 0; i < partInfo.Count; ++i)
			{
				ExplodeMaterialInfo ei = partInfo[i];
				for (int j = 0; j < ei.count; ++j)
				{
					GameObject newObj = Instantiate(go);
					ExplodePieceController epc = newObj.GetComponent<ExplodePieceController>();

					epc.transform.parent = transform;
					epc.meshrenderer.material = ei.material;
				
					epc.gameObject.SetActive(false);
					pieces.Add(epc);
				}
			}
			
			EnemyExplodeComponents.Add(this);
		}
		
		public void Explode()
		{
			/////////
			/// Super Gross "fix" to freaking scoring system.
			/////////////
			var score = CubeJumperGameManager.Instance.CurrentLevel.LevelScore;
			var total = CubeJumperGameManager.Instance.TotalScore;
			
			// Each enemy type raises its own counter in both the level score and the running
			// total.
			if (ExplodePoint > 0)
			{
				switch (EnemyType)
				{
					case ExplodeEnemyType.Rascal:
						score.RascalExplodeCount++;
						total.RascalExplodeCount++;
						break;
					case ExplodeEnemyType.Slinky:
						score.SlinkyExplodeCount++;
						total.SlinkyExplodeCount++;
						break;
					case ExplodeEnemyType.Electron:
						score.ElectronExplodeCount++;
						total.ElectronExplodeCount++;
						break;
					case ExplodeEnemyType.FloatingBomber:
						score.BomberExplodeCount++;
						total.BomberExplodeCount++;
						break;
					case ExplodeEnemyType.Pill:
						score.PillExplodeCount++;
						total.PillExplodeCount++;
						break;
				}
			}

			// The Animator is destroyed rather than disabled, and Reset leaves it gone.
			if (mainAnimation != null)
			{
				Destroy(mainAnimation);
			}
			
			if (skinnedmeshrenderer != null)
			{
				skinnedmeshrenderer.enabled = false;
			}

			if (meshrenderer != null)
			{
				meshrenderer.enabled = false;
			}

			if ( boxCollider != null)
			{
				boxCollider.enabled = false;
			}

			if (rigidBody != null)
			{
				rigidBody.detectCollisions = false;
			}

			float timeToDeath = 0f;
			float newTime = 0f;
			
			// Each piece appears within one unit of the enemy, with its own life of 2 to 4
			// seconds.
			for (int i = 0; i < pieces.Count; ++i)
			{
				pieces[i].transform.position = transform.position + Random.insideUnitSphere;
				pieces[i].gameObject.SetActive(true);
				newTime = Random.Range(2f, 4f);
				
				if (newTime > timeToDeath)
				{
					timeToDeath = newTime;
				}
				
				pieces[i].Explode(newTime);
			}
			
			
			// The smoke was instantiated on its own in Awake, so it is moved here to the enemy's
			// current position.
			SmokeSystem.gameObject.transform.position = transform.position;
			SmokeSystem.StartSmoking();
		}
		
		public void Reset()
		{
			// Hides and stops the pieces, then turns back on the renderers, collider and collision
			// detection that Explode switched off.
			for (int i = 0; i < pieces.Count; ++i)
			{
				pieces[i].gameObject.SetActive(false);
				pieces[i].rb.velocity = Vector3.zero;
			}

			if (skinnedmeshrenderer != null)
			{
				skinnedmeshrenderer.enabled = true;
			}

			if (meshrenderer != null)
			{
				meshrenderer.enabled = true;
			}

			if (boxCollider != null)
			{
				boxCollider.enabled = true;
			}
            
			if (rigidBody != null)
			{
				rigidBody.detectCollisions = true;
			}
		}
	}
}

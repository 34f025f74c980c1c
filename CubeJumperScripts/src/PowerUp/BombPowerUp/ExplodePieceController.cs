/*
 * One explosion fragment. It stays disabled until Explode detaches it from its enemy, kicks it
 * upward at a random angle, shakes the camera and starts a lifetime. LateUpdate counts that
 * lifetime down and then destroys the fragment.
 */
using DormeNix.Common;
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.BombPowerUp
{
	public class ExplodePieceController : MonoBehaviour
	{
		public SkinnedMeshRenderer meshrenderer;

		public float AliveTime;

		public float totalDeltaTime;

		public Rigidbody rb;

		public Material material;

		public EnemyExplodeBehavior parent;

		private void Awake()
		{
			rb = GetComponent<Rigidbody>();
			meshrenderer = GetComponent<SkinnedMeshRenderer>();
			
			// Keeps LateUpdate from counting life before Explode runs.
			enabled = false;
		}

		private void Start()
		{
        	
		}

		private void Update()
		{
        	
		}

		private void LateUpdate()
		{
			if (totalDeltaTime > AliveTime)
			{
				Destroy(gameObject);
				return;
			}

			totalDeltaTime += Time.deltaTime;
		}

		public void Explode(float time)
		{
			AliveTime = time;

			// Unparenting lets the piece survive when the bomb destroys the enemy object.
			transform.parent = null;
			// The y part is at least 2, so the burst always heads upward.
			var dir = new Vector3(Random.Range(-15, 15), Random.Range(2, 15), Random.Range(-15, 15)).normalized;
			var force = Random.Range(1, 10);
			enabled = true;
            totalDeltaTime = 0f;
			rb.AddForce(dir * force, ForceMode.VelocityChange);
            
			DormeNix.Common.CameraManager.CameraController<CubeJumperCameraController>.Instance.ShakeCamera(1f, 0.25f);
		}
	}
}

/*
 * Flight of one roman candle. Shoot sets its velocity and plays the trail and launch sound, and
 * Update looks one unit ahead along its motion. The first hit plays the burst and its sound and
 * destroys the candle a second later.
 */
using DormeNix.Common.GameManager;
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.FireWorks.RomanCandle
{
	public class RomanCandleFlightBehaviour : MonoBehaviour
	{
		private Rigidbody rigidBody;

		private RaycastHit rh = new RaycastHit();

		private bool isExploded = false;
		
		public ParticleSystem explode;

		public ParticleSystem Trail;

		public AudioSource[] AudioSources;
		
		public void Shoot(Vector3 force)
		{
			enabled = true;
			
			Trail.Play();
			
			explode.Stop();
			explode.Clear();
			rigidBody.velocity = Vector3.zero;
			rigidBody.AddForce(force, ForceMode.VelocityChange); //changing the velocity directly.
			
			CubeJumperGameManager.Instance.PlayAudio(AudioSources[0], 1f);
		}


		private void Awake()
		{
			rigidBody = GetComponent<Rigidbody>();
			// Sounds follow component order: index 0 plays at launch and index 1 at the burst.
			AudioSources = GetComponents<AudioSource>();
		}

		private void Update()
		{
			// A zero velocity normalizes to a zero vector, which the 0.5 test skips; while moving,
			// the length is 1.
			var norm = rigidBody.velocity.normalized;
			
			//Basic ray cast because there are no cubes in the way.
			if (norm.magnitude > 0.5f)
			{
				// The last argument is a layer mask: the cubes' layer 9.
				Physics.Raycast(transform.position, norm, out rh, 1, 1 << 9);

				// The hit distance must lie strictly between 0 and 1, and isExploded keeps the
				// burst to one.
				if (rh.distance > 0.0f && rh.distance < 1f && !isExploded)
				{
					isExploded = true;
					Explode();
				}
			}
		}
		
		public void Explode()
		{
			CubeJumperGameManager.Instance.PlayAudio(AudioSources[1], 1f);
			
			explode.Play();
			
			Destroy(gameObject, 1f);
		}
			
	}
}

/*
 * Fragment that sticks where it lands: hitting a layer 9 object makes its body kinematic and
 * zeroes its velocity.
 */
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.FireWorks
{
	public class FireworkPiece : MonoBehaviour
	{
		public Rigidbody rb;
		public ParticleSystem particleHit;
		public TrailRenderer tr;

		private void Awake()
		{
			rb = GetComponent<Rigidbody>();
			particleHit = GetComponent<ParticleSystem>();
			tr = GetComponent<TrailRenderer>();
		}

		private void OnCollisionEnter(Collision collisionObject)
		{
			if (collisionObject.gameObject.layer == 9)
			{
				rb.isKinematic = true;
				
				rb.velocity = Vector3.zero;
			}
		}
	}
}

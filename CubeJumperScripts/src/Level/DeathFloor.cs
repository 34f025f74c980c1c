/*
 * Acts as the level floor: a jumper that touches it dies by a regular fall, and flying or bomb
 * cubes that touch it are destroyed. Collisions from any other layer are ignored.
 */
namespace CubeJumper.Scripts.Level
{
	using CubeJumper.Scripts.Constants;
	using CubeJumper.Scripts.Jumper;
	using UnityEngine;

	public class DeathFloor : MonoBehaviour
	{
		private void OnCollisionEnter(Collision collisionObject)
		{
			if (collisionObject != null && collisionObject.collider != null)
			{
				switch (collisionObject.collider.gameObject.layer)
				{
					case (int)Layer.Jumper:
						JumperMainController jumper = collisionObject.gameObject.GetComponent<JumperMainController>();
						jumper.RunDeathType(JumperDeathType.RegularFall);

						// keeps Jumper from being overkilled
						Vector3 pos = collisionObject.gameObject.transform.position;
						// Placing the jumper 5 units below the floor takes it out of contact, so
						// OnCollisionEnter does not fire for it again.
						collisionObject.gameObject.transform.position = new Vector3(pos.x, this.transform.position.y - 5.0f, pos.z);

						break;
					case (int)Layer.FlyingCube:
					case (int)Layer.BombCube:
						Destroy(collisionObject.collider.gameObject);
						break;
				}
			}
		}
	}
}

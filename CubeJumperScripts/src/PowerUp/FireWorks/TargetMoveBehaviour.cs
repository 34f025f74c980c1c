/*
 * Jitters an object around where it started: every moveTimeDelay seconds, it jumps to a random
 * point within drift of that start. Offsets are taken from the start, not the last spot, so with
 * drift 0.5 it always stays within half a unit.
 */
using UnityEngine;

namespace CubeJumper.Scripts.PowerUp.FireWorks
{
    public class TargetMoveBehaviour : MonoBehaviour
    {
        private Vector3 startLocation;

        public float drift;

        public GameObject Shell;

        public float moveTimeDelay;
        
        private float elapsedTime;
        
        void Start ()
        {
            startLocation = transform.position;
            elapsedTime = 0f;
        }
	
        // Update is called once per frame
        void Update ()
        {
            elapsedTime += Time.deltaTime;
		
            if (elapsedTime > moveTimeDelay)
            {
                var move = Random.insideUnitSphere * drift;
                transform.position = move + startLocation;
			
                elapsedTime = 0f;
            }
        }
    }
}
